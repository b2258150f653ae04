/*
 * Turns on the rule toggles whose on-sprite matches an icon in the selected panel's fave ruleset,
 * so editing a fave starts from its saved rules. Toggles are taken from the grandchildren of every
 * child except the last.
 */
using UnityEngine;
using System.Collections.Generic;

public class PretoggleRuleIcons: MonoBehaviour {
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

	public void Refresh() {
		// A negative panel index, or a call made before Awake built the list, does nothing.
		if(Singleton<GameData>.Instance.PanelSelected < 0 || ruleToggles == null) return;
		List<RuleData> rules = Singleton<RuleManager>.Instance.GetFave(Singleton<GameData>.Instance.PanelSelected);
		// Toggles already on are left alone, and no toggle is ever turned off here, which is why
		// EditFaveMenu resets them first.
		for(int i = ruleToggles.Count-1; i>=0; i--) {
			RuleToggle ruleToggle = ruleToggles[i];
			for(int j=0; j<rules.Count; j++) {
				// Found a match
				if(ruleToggle.ToggledOnSprite == rules[j].Icon && !ruleToggle.IsToggledOn) {
					ruleToggle.ForceOn();
				}
			}
		}
	}
}
