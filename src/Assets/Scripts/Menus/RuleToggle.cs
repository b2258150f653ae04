/*
 * A menu toggle bound to one rule by its signal, adding the rule to the RuleManager's custom
 * ruleset when on and removing it when off. An optional default rule acts as a fallback: turning
 * this rule on removes the default and turning it off adds it back. When the UnpossiblePrompt
 * reports an impossible ruleset, the toggle shows a solution icon if the exceptions name this rule
 * while it is off, or its default while it is on, and fades that icon with focus. A locked rule
 * that is not unlocked deactivates its toggle on enable.
 */
using UnityEngine;

public class RuleToggle : ToggleMenuOption
{
	public delegate void RuleToggleAction (RuleData rule);
	
	public RuleToggleAction OnInfoChange;
	
	[SerializeField]
	private RuleInfo ruleInfo;
	[SerializeField]
	private UnpossiblePrompt unpossiblePrompt;
	
	private RuleManager ruleManager;
	private RuleData rule;
	private GameObject unpossibleSolutionIcon;
	private bool unpossibleIconShown;
	
	[SerializeField]
	private string ruleSignal = string.Empty;
	[SerializeField]
	private string defaultRuleSignal = string.Empty;
	
	protected override void Awake ()
	{
		ruleManager = Singleton<RuleManager>.Instance;
		// Sprite names come from the rule's icon, set before base.Awake runs: an icon named x
		// gives x when on and x_inverted when off.
		rule = ruleManager.GetRuleBySignal(ruleSignal);
		toggledOnSpriteName = rule.Icon;
		toggledOffSpriteName = rule.Icon + "_inverted";
		unpossibleSolutionIcon = transform.FindChild("UnpossibleSolutionIcon").gameObject;
		unpossibleSolutionIcon.SetActive(false);

		base.Awake ();
	}
	
	protected override void OnStart ()
	{
		// Puts the fallback rule into the ruleset when this rule is not in it.
		if (defaultRuleSignal != string.Empty && !ruleManager.IsInCustomRuleset(ruleSignal))
		{
			ruleManager.AddRuleToCustomRuleset(defaultRuleSignal);
		}
		base.OnStart ();
	}
	
	protected override void OnEnable ()
	{
		OnFocus += NotifyInfoChange;
		unpossiblePrompt.OnPromptShown += HandleUnpossiblePromptShown;
		unpossiblePrompt.OnPromptHidden += HandleUnpossiblePromptHidden;
		if (rule.Locked && !Singleton<UnlockManager>.Instance.IsRuleUnlocked(ruleSignal))
		{
			this.gameObject.SetActive(false);
		}
		base.OnEnable ();
	}
	
	protected override void OnDisable ()
	{
		OnFocus -= NotifyInfoChange;
		unpossiblePrompt.OnPromptShown -= HandleUnpossiblePromptShown;
		unpossiblePrompt.OnPromptHidden -= HandleUnpossiblePromptHidden;
		base.OnDisable ();
	}
	
	public override void Focus ()
	{
		base.Focus ();
		// The live alpha changes only once the icon has been shown; the on-screen alpha stored on
		// each Transition is updated either way.
		if (unpossibleSolutionIcon != null && unpossibleSolutionIcon.activeInHierarchy)
		{
			if (unpossibleIconShown)
			{
				SetUnpossibleSolutionIconAlpha(focusAlpha);
			}
			SetUnpossibleSolutionIconOnscreenAlpha(focusAlpha);
		}
	}
	
	public override void Unfocus ()
	{
		base.Unfocus ();
		if (unpossibleSolutionIcon != null && unpossibleSolutionIcon.activeInHierarchy)
		{
			if (unpossibleIconShown)
			{
				SetUnpossibleSolutionIconAlpha(unfocusAlpha);
			}
			SetUnpossibleSolutionIconOnscreenAlpha(unfocusAlpha);
		}
	}
	
	public override void Toggle ()
	{
		base.Toggle ();
		// toggledOn already holds the new state after base.Toggle.
		if (toggledOn)
		{
			AddToRuleset();
		}
		else
		{
			RemoveFromRuleset();
		}
		NotifyRulesetChange();
	}
	
	/// <summary>
	/// Sets the state directly, skipping base.Toggle and the prompt refresh that Toggle performs.
	/// </summary>
	public void ForceOn()
	{
		toggledOn = true;
		RefreshSprite();
		AddToRuleset();
	}
	
	public void ForceOff()
	{
		toggledOn = false;
		RefreshSprite();
		RemoveFromRuleset();
	}
	
	private void AddToRuleset()
	{
		// The default is removed only when AddRuleToCustomRuleset reports the rule as added.
		if (ruleSignal != string.Empty && ruleManager.AddRuleToCustomRuleset(ruleSignal))
		{
			if (defaultRuleSignal != string.Empty)
			{
				ruleManager.RemoveRuleFromCustomRuleset(defaultRuleSignal);
			}
		}
	}
	
	private void RemoveFromRuleset()
	{
		// Removal goes ahead without checking a result, and the default is added back whenever one
		// is set.
		if (ruleSignal != string.Empty)
		{
			ruleManager.RemoveRuleFromCustomRuleset(ruleSignal);
			if (defaultRuleSignal != string.Empty)
			{
				ruleManager.AddRuleToCustomRuleset(defaultRuleSignal);
			}
		}
	}
	
	private void NotifyInfoChange()
	{
		if (ruleInfo != null)
		{
			ruleInfo.Refresh(rule);
		}
	}
	
	private void NotifyRulesetChange()
	{
		if (unpossiblePrompt != null)
		{
			unpossiblePrompt.Refresh();
		}
	}
	
	private void HandleUnpossiblePromptShown()
	{
		// Scans every exception of the last impossible ruleset: while off, a match on this rule's
		// signal shows the icon; while on, a match on the default signal does.
		ImpossibleRulesetData irs = Singleton<RuleManager>.Instance.LastImpossibleRuleset;
		System.Collections.Generic.List<RuleRef> exceptions = irs.exceptions;
		for (int i = 0; i < exceptions.Count; i++)
		{
			if (!toggledOn)
			{
				if (exceptions[i].Name == ruleSignal)
				{
					ShowUnpossibleSolutionIcon();
				}
			}
			else
			{
				if (defaultRuleSignal != string.Empty && exceptions[i].Name == defaultRuleSignal)
				{
					ShowUnpossibleSolutionIcon();
				}
			}
		}
	}
	
	private void HandleUnpossiblePromptHidden()
	{
		// Plays the exit transition and deactivates the icon when it completes;
		// DisableUnpossibleIcon unsubscribes itself so it fires once.
		if (unpossibleSolutionIcon.activeInHierarchy)
		{
			unpossibleSolutionIcon.GetComponent<TransitionManager>().StartExit();
			unpossibleSolutionIcon.GetComponent<TransitionManager>().OnComplete += DisableUnpossibleIcon;
		}
		unpossibleIconShown = false;
	}
	
	private void ShowUnpossibleSolutionIcon()
	{
		unpossibleSolutionIcon.SetActive(true);
		if (focused)
		{
			SetUnpossibleSolutionIconOnscreenAlpha(focusAlpha);
		}
		else
		{
			SetUnpossibleSolutionIconOnscreenAlpha(unfocusAlpha);
		}
		TransitionManager transition = unpossibleSolutionIcon.GetComponent<TransitionManager>();
		if (transition != null)
		{
			transition.StartEnter();
		}
		unpossibleIconShown = true;
	}
	
	/// <summary>
	/// Changes only the alpha of each child sprite's color, keeping its RGB.
	/// </summary>
	private void SetUnpossibleSolutionIconAlpha(float alpha)
	{
		tk2dSprite[] sprites = unpossibleSolutionIcon.GetComponentsInChildren<tk2dSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			Color color = sprites[i].color;
			color.a = alpha;
			sprites[i].color = color;
		}
	}
	
	private void DisableUnpossibleIcon()
	{
		unpossibleSolutionIcon.GetComponent<TransitionManager>().OnComplete -= DisableUnpossibleIcon;
		unpossibleSolutionIcon.SetActive(false);
	}
	
	private void SetUnpossibleSolutionIconOnscreenAlpha(float alpha)
	{
		// Each child sprite needs a Transition component.
		tk2dSprite[] sprites = unpossibleSolutionIcon.GetComponentsInChildren<tk2dSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{	
			sprites[i].GetComponent<Transition>().OnScreenAlpha = alpha;
		}
	}
	
	/// <summary>
	/// Hides the icon at once, with no transition.
	/// </summary>
	public void ResetUnpossibleIcon()
	{
		unpossibleSolutionIcon.SetActive(false);
		unpossibleIconShown = false;
	}
	
	public string DefaultRuleSignal
	{
		get { return defaultRuleSignal; }
	}
	
	public string RuleSignal
	{
		get { return ruleSignal; }
	}
}
