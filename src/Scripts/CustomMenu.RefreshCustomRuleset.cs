/*
 * Gathers the RuleToggle components on this object's grandchildren and, on Refresh, forces each
 * toggle into the on or off state it already reports.
 */
using UnityEngine;
using System.Collections.Generic;

public class RefreshCustomRuleset: MonoBehaviour {
	private List<RuleToggle> ruleToggles;
	private RuleManager ruleManager;

	private void Awake() {
		ruleManager = Singleton<RuleManager>.Instance;
		InitRuleToggles();
	}

	private void InitRuleToggles() {
		ruleToggles = new List<RuleToggle>();
		// The bound is childCount-1, so the last child is never scanned.
		for(int i=0; i<transform.childCount-1; i++) {
			Transform child = transform.GetChild(i);
			for(int j=0; j<child.childCount; j++) {
				Transform grandChild = child.GetChild(j);
				if(grandChild != null) {
					RuleToggle grandChildRuleToggle = grandChild.GetComponent<RuleToggle>();
					if(grandChildRuleToggle != null) {
						ruleToggles.Add(grandChildRuleToggle);
					}
				}
			}
		}
	}

	/// <summary>
	/// Needs Awake to have built the list first.
	/// </summary>
	public void Refresh() {
		List<RuleData> validRuleset = new List<RuleData>();
		for(int i=0; i<ruleToggles.Count; i++) {
			RuleToggle curRuleToggle = ruleToggles[i];
			if(curRuleToggle.IsToggledOn) {
				curRuleToggle.ForceOn();
			}
			else {
				curRuleToggle.ForceOff();
			}
		}
	}
}
