/*
 * Main menu that picks one of four preset option sets according to the highest unlocked menu. It
 * rebuilds that set when a menu is unlocked or save data is cleared. Awake touches the achievement
 * and unique fave managers and caches the unlock manager before the base Awake; OnEnable relies on
 * that cache.
 */
using UnityEngine;
using System;

public class MainMenu : Menu {
	private UnlockManager unlockManager;

	/// <summary>
	/// Needs at least four entries: index 0 when no extra menu is unlocked, 1 for CustomMenu, 2 for
	/// PartyMenu and 3 for ChaosMenu.
	/// </summary>
	[SerializeField]
	private GameObject[] possibleMenuOptions;
	[SerializeField]
	private UnityEngine.Audio.AudioMixerGroup masterMixerGroup;
	private UnityEngine.Audio.AudioMixer mixer;

	public MainMenu() {}

	protected override void Awake() {
		Singleton<AchievementManager>.Instance.Touch();
		unlockManager = Singleton<UnlockManager>.Instance;
		Singleton<UniqueFaveManager>.Instance.Touch();
		if(masterMixerGroup != null) {
			mixer = masterMixerGroup.audioMixer;
		}
		base.Awake();
	}

	protected override void OnEnable() {
		base.OnEnable();
		unlockManager.OnUnlock += HandleUnlock;
		unlockManager.OnClearData += HandleClearData;
	}

	protected override void OnDisable() {
		base.OnDisable();
		unlockManager.OnUnlock -= HandleUnlock;
		unlockManager.OnClearData -= HandleClearData;
	}

	private void HandleUnlock(UnlockCriteriaData unlockData) {
		if(unlockData.Type == "menu") {
			RefreshMenuOptions();
			if(menuState == MenuState.Active) {
				menuOptions.GetComponent<TransitionManager>().StartEnter();
				if(menuOptions != null) {
					menuOptions.SetActive(true);
					menuOptions.SendMessage("Activate");
				}
			}
		}
	}

	private void HandleClearData() {
		RefreshMenuOptions();
		// If the menu is on screen, the new set is animated in and activated at once.
		if(menuState == MenuState.Active) {
			menuOptions.GetComponent<TransitionManager>().StartEnter();
			if(menuOptions != null) {
				menuOptions.SetActive(true);
				menuOptions.SendMessage("Activate");
			}
		}
	}

	protected override void RefreshMenuOptions() {
		if(menuOptions != null) {
			if(menuOptions.activeInHierarchy) {
				menuOptions.SendMessage("Deactivate");
				menuOptions.SendMessage("UnfocusAll");
			}
			menuOptions.GetComponent<TransitionManager>().ForceOffScreen();
			menuOptions.SetActive(false);
		}
		// Checked from highest to lowest, so with both CustomMenu and PartyMenu unlocked, index 2
		// is chosen.
		if(unlockManager.IsMenuUnlocked("ChaosMenu")) {
			menuOptions = possibleMenuOptions[3];
		}
		else if(unlockManager.IsMenuUnlocked("PartyMenu")) {
			menuOptions = possibleMenuOptions[2];
		}
		else if(unlockManager.IsMenuUnlocked("CustomMenu")) {
			menuOptions = possibleMenuOptions[1];
		}
		else {
			menuOptions = possibleMenuOptions[0];
		}
		menuOptions.SetActive(true);
	}
}
