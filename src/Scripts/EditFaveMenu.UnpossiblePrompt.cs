/*
 * Shows a prompt while the rule manager reports no valid custom ruleset and hides it otherwise,
 * animating through a child TransitionManager. While enabled, it refreshes when the parent Menu
 * finishes transitioning in and hides when that Menu transitions out. Refresh raises OnPromptShown
 * or OnPromptHidden on every call, even when visibility did not change.
 */
using UnityEngine;

public class UnpossiblePrompt: MonoBehaviour {
	public delegate void UnpossibleAction();

	public UnpossibleAction OnPromptShown;
	public UnpossibleAction OnPromptHidden;
	
	private RuleManager ruleManager;
	/// <summary>
	/// Tracks visibility so the enter and exit animations are not restarted needlessly.
	/// </summary>
	private bool promptShown;
	private TransitionManager transition;

	public UnpossiblePrompt() {}

	private void Awake() {
		ruleManager = Singleton<RuleManager>.Instance;
		transition = GetComponentInChildren<TransitionManager>();
	}
	
	private void Start () {
		HidePrompt();
		Refresh();
	}

	private void OnEnable() {
		Menu parentMenu = transform.parent.GetComponent<Menu>();
		if(parentMenu != null) {
			parentMenu.OnTransitionInFinished += Refresh;
			parentMenu.OnTransitionOut += HidePrompt;
		}
	}

	private void OnDisable() {
		Menu parentMenu = transform.parent.GetComponent<Menu>();
		if(parentMenu != null) {
			parentMenu.OnTransitionInFinished -= Refresh;
			parentMenu.OnTransitionOut -= HidePrompt;
		}
	}

	public void Refresh() {
		if(!ruleManager.HasValidCustomRuleset()) {
			if(!promptShown) {
				ShowPrompt();
			}
			if(OnPromptShown!=null) {
				OnPromptShown();
			}
		}
		else {
			if(promptShown) {
				HidePrompt();
			}
			if(OnPromptHidden!=null) {
				OnPromptHidden();
			}
		}
	}

	private void ShowPrompt() {
		promptShown = true;
		transition.StartEnter();
	}

	private void HidePrompt() {
		promptShown = false;
		transition.StartExit();
	}
}
