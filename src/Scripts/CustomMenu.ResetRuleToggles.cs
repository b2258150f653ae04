/*
 * Gathers RuleToggle components from this object's grandchildren, skipping the last child. Reset
 * forces every toggled-on one off and resets each one's unpossible icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResetRuleToggles: MonoBehaviour {
	private List<RuleToggle> ruleToggles;

	private void Awake() {
		InitRuleToggles();
	}

	private void InitRuleToggles() {
		ruleToggles = new List<RuleToggle>();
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
	public void Reset() {
		for(int i=0; i<ruleToggles.Count; i++) {
			if(ruleToggles[i].IsToggledOn) {
				ruleToggles[i].ForceOff();
			}
			// Runs for every toggle, whether or not it was on.
			ruleToggles[i].ResetUnpossibleIcon();
		}
	}
}
