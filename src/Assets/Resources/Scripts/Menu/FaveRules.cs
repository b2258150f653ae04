/*
 * Shows icons for the non-default rules saved in this panel's fave slot. Awake gathers sprites
 * from grandchildren, and Refresh repacks them from RuleManager. The panel's focus events and the
 * menus' save and erase events drive a TransitionManager that slides the icon group in or out; an
 * erase reloads the icons only once the exit transition has finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class FaveRules : MonoBehaviour
{
	[SerializeField] private FavesMenu favesMenu;
	[SerializeField] private SavesMenu savesMenu;

	private List<tk2dSprite> ruleIcons;
	private PanelData panelData;
	private List<RuleData> fave;
	private Panel panel;
	private TransitionManager transition;

	private void Awake()
	{
		ruleIcons = new List<tk2dSprite>();
		InitRuleIcons();
		panelData = GetComponentInParent<PanelData>();
		panel = transform.parent.GetComponentInParent<Panel>();
		transition = GetComponent<TransitionManager>();
	}

	private void OnEnable()
	{
		Refresh();

		if (panel != null)
		{
			panel.OnPanelFocused += ShowRuleIcons;
			panel.OnPanelUnfocus += HideRuleIcons;
		}
		if (favesMenu != null) favesMenu.OnFaveErase += HideAndRefresh;
		if (savesMenu != null) savesMenu.OnFaveSaved += RefreshAndShow;
	}

	private void OnDisable()
	{
		if (panel != null)
		{
			panel.OnPanelFocused -= ShowRuleIcons;
			panel.OnPanelUnfocus -= HideRuleIcons;
		}
		if (favesMenu != null) favesMenu.OnFaveErase -= HideAndRefresh;
		if (savesMenu != null) savesMenu.OnFaveSaved -= RefreshAndShow;
	}

	/// <summary>
	/// Icons are collected two levels deep in child order, and that order decides which slot each
	/// rule fills.
	/// </summary>
	private void InitRuleIcons()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform iconHolder = transform.GetChild(i);

			for (int j = 0; j < iconHolder.childCount; j++)
			{
				ruleIcons.Add(iconHolder.GetChild(j).GetComponent<tk2dSprite>());
			}
		}
	}

	private void Refresh()
	{
		// Drops the one-shot subscription added by HideAndRefresh. Removing a handler that was
		// never added does nothing, so direct calls are unaffected.
		transition.OnComplete -= Refresh;

		fave = Singleton<RuleManager>.Instance.GetFave(panelData.panelIndex);
		DeactivateRuleIcons();

		int index = 0;
		if (fave != null)
		{
			// Default rules are skipped and the rest fill slots with no gaps. For example, a fave
			// of [default, A, B] shows A and B on icons 0 and 1. The number of non-default rules
			// must not exceed the number of collected icons.
			for (int i = 0; i < fave.Count; i++)
			{
				if (Singleton<RuleManager>.Instance.IsRuleDefault(fave[i])) continue;

				ruleIcons[index].gameObject.SetActive(true);
				ruleIcons[index].SetSprite(fave[i].Icon);
				index++;
			}
		}
	}

	private void RefreshAndShow()
	{
		// Save events carry no panel index, so only the selected panel reacts.
		if (panelData.panelIndex == Singleton<GameData>.Instance.PanelSelected)
		{
			Refresh();
			ShowRuleIcons();
		}
	}

	private void HideAndRefresh()
	{
		// The old icons stay visible while sliding out and are reloaded when the exit completes.
		transition.StartExit();
		transition.OnComplete += Refresh;
	}

	private void DeactivateRuleIcons()
	{
		for (int i = 0; i < ruleIcons.Count; i++)
		{
			ruleIcons[i].gameObject.SetActive(false);
		}
	}

	private void ShowRuleIcons()
	{
		transition.StartEnter();
	}

	private void HideRuleIcons()
	{
		transition.ForceOffScreen();
	}
}
