/*
 * Shows one rule's icon, name and description in the children named Icon, RuleName and
 * Description. The children are looked up once in Awake, and Refresh assumes all three were found.
 */
using UnityEngine;

public class RuleInfo: MonoBehaviour {
	private tk2dSprite icon;
	private tk2dTextMesh ruleName;
	private tk2dTextMesh ruleDescription;

	private void Awake() {
		Transform f = transform.FindChild("Icon");
		if(f != null) {
			icon = f.GetComponent<tk2dSprite>();
		}

		f = transform.FindChild("RuleName");
		if(f != null) {
			ruleName = f.GetComponent<tk2dTextMesh>();
		}

		f = transform.FindChild("Description");
		if(f != null) {
			ruleDescription = f.GetComponent<tk2dTextMesh>();
		}
	}

	public void Refresh(RuleData rule) {
		icon.SetSprite(rule.Icon);
		ruleName.text = rule.Name;
		ruleDescription.text = rule.Description;
	}
}
