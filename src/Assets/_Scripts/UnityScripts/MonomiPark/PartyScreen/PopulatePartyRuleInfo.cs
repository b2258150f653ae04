/*
 * Whenever the object is enabled, fills a row of child slots with the icon and title of each
 * non-default rule in the current ruleset.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopulatePartyRuleInfo : MonoBehaviour {

	private tk2dSprite[] ruleIcons;
	private tk2dTextMesh[] ruleNames;
	private GameData gameData;

	void Awake() {
		ruleIcons = new tk2dSprite[transform.childCount];
		ruleNames = new tk2dTextMesh[transform.childCount];
		gameData = GameData.Instance;
		// Slot i is child i, and each child must contain Icon/Foreground with a tk2dSprite and
		// Title with a tk2dTextMesh.
		for(int i = 0; i < transform.childCount; ++i) {
			Transform child = transform.GetChild(i);
			ruleIcons[i] = child.FindChild("Icon").FindChild("Foreground").GetComponent<tk2dSprite>();
			ruleNames[i] = child.FindChild("Title").GetComponent<tk2dTextMesh>();
		}
	}

	void OnEnable() {
		RefreshRuleInfo();
	}

	private void RefreshRuleInfo() {
		// Copying lets default rules be removed without changing GameData's list. Stepping i back
		// after a removal rechecks the element that shifted into that index.
		List<RuleData> ruleset = new List<RuleData>(gameData.Ruleset);
		for(int i = 0; i < ruleset.Count; ++i) {
			RuleData ruleData = ruleset[i];
			if(RuleManager.Instance.IsRuleDefault(ruleData)) {
				ruleset.Remove(ruleData);
				--i;
			}
		}
		for(int i = 0; i < ruleset.Count; ++i) {
			// Each space becomes a line break, so a two-word name shows on two lines. Slots past
			// the last rule keep their earlier contents.
			string name = ruleset[i].Name.Replace(" ", "\n");
			ruleIcons[i].SetSprite(ruleset[i].Icon);
			ruleNames[i].text = name;
		}
	}
}
