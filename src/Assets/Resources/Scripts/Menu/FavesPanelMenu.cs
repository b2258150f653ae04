/*
 * Panel menu that swaps between two option sets depending on whether this panel's fave slot holds
 * rules. RefreshMenuOptions points the inherited menuOptions at the matching MenuOptionManager and
 * disables the other set. It reruns on enable, after a save, and after either menu finishes
 * transitioning in. It also reruns after an erase, and in that case the selected panel's options
 * are activated as well.
 */
using UnityEngine;
using System.Collections.Generic;

public class FavesPanelMenu : PanelMenu
{
	[SerializeField] private SavesMenu savesMenu;
	[SerializeField] private FavesMenu favesMenu;

	private PanelData panelData;
	private MenuOptionManager emptyMenuOptions;
	private MenuOptionManager fullMenuOptions;

	protected override void Awake()
	{
		panelData = GetComponentInParent<PanelData>();

		emptyMenuOptions = transform.FindChild("EmptyMenuOptionManager").GetComponent<MenuOptionManager>();
		fullMenuOptions = transform.FindChild("MenuOptionManager").GetComponent<MenuOptionManager>();

		// Both managers are located before base.Awake, which sets menuOptions to the first
		// MenuOptionManager found among the children; RefreshMenuOptions later replaces that
		// choice.
		base.Awake();
	}

	protected override void OnEnable()
	{
		RefreshMenuOptions();

		if (savesMenu != null) 
		{
			savesMenu.OnFaveSaved += RefreshMenuOptions;
			savesMenu.OnTransitionInFinished += RefreshMenuOptions; //hack to refresh menu options after transition.
		}
		if (favesMenu != null) 
		{
			favesMenu.OnFaveErase += RefreshAndActivate;
			favesMenu.OnTransitionInFinished += RefreshMenuOptions; //hack to refresh menu options after transition.
		}

		base.OnEnable(); //must come after savesMenu and favesMenu assignments
	}

	protected override void OnDisable()
	{
		if (savesMenu != null)
		{
			savesMenu.OnFaveSaved -= RefreshMenuOptions;
			savesMenu.OnTransitionInFinished -= RefreshMenuOptions;
		}
		if (favesMenu != null) 
		{
			favesMenu.OnFaveErase -= RefreshAndActivate;
			favesMenu.OnTransitionInFinished -= RefreshMenuOptions;
		}

		base.OnDisable();
	}

	public void RefreshMenuOptions()
	{
		List<RuleData> fave = Singleton<RuleManager>.Instance.GetFave(panelData.panelIndex);

		//activate empty menu options if fave is empty. Deactivate empty menu options otherwise, and activate full menu options.
		if (fave.Count == 0)
		{
			emptyMenuOptions.gameObject.SetActive(true);
			fullMenuOptions.Deactivate();
			// The unused set is deactivated before its object is disabled. Only the chosen set
			// stays in menuOptions for Show, Activate and Deactivate.
			fullMenuOptions.gameObject.SetActive(false);
			menuOptions = emptyMenuOptions;
		}
		else
		{
			fullMenuOptions.gameObject.SetActive(true);
			emptyMenuOptions.Deactivate();
			emptyMenuOptions.gameObject.SetActive(false);
			menuOptions = fullMenuOptions;
		}
	}

	private void RefreshAndActivate()
	{
		if (panelData.panelIndex == Singleton<GameData>.Instance.PanelSelected)
		{
			// Erase events carry no panel index, so only the selected panel refreshes and
			// re-activates its options for continued input.
			RefreshMenuOptions();
			menuOptions.Activate();
		}
	}
}
