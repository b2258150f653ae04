/*
 * Menu for editing the selected panel's fave ruleset. On transition in, it shows that panel's
 * title and swaps in the option set for the current rule unlock count. It then clears every
 * toggle, turns on the saved fave's rules and re-syncs them. Menu1 or a FinishFaveSave message
 * stores the custom ruleset as that panel's fave and pops the menu, while Menu2 clears the
 * toggles. While enabled, unlock events rebuild the options and clearing save data pops the menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using InControl;

public class EditFaveMenu : Menu {
	private Transform[] titles;
	private ResetRuleToggles ruleToggleReset;
	private PretoggleRuleIcons rulePretoggle;
	private RefreshCustomRuleset rulesetRefresher;
	private UnpossiblePrompt unpossiblePrompt;
	private UnlockManager unlockManager;

	public EditFaveMenu() {}

	protected override void Awake() {
		// There are exactly four titles, Title0 to Title3; a panel index outside 0 to 3 leaves
		// every title hidden.
		titles = new Transform[4];
		for(int i=0; i<titles.Length; i++) {
			titles[i] = transform.FindChild("Title"+i);
		}
		unpossiblePrompt = GetComponentInChildren<UnpossiblePrompt>();
		unlockManager = Singleton<UnlockManager>.Instance;
		base.Awake();
	}

	protected override void OnEnable() {
		// Re-checks the prompt once the transition in has finished.
		OnTransitionInFinished += RefreshUnpossiblePrompt;
		unlockManager.OnUnlock += HandleUnlock;
		unlockManager.OnClearData += HandleClearData;
		base.OnEnable();
	}

	protected override void OnDisable() {
		OnTransitionInFinished -= RefreshUnpossiblePrompt;
		unlockManager.OnUnlock -= HandleUnlock;
		unlockManager.OnClearData -= HandleClearData;
		base.OnDisable();
	}

	protected override void AddListeners() {
		listeners.Add(new Listener("FinishFaveSave", gameObject, "HandleMessage"));
	}

	private void HandleUnlock(UnlockCriteriaData data) {
		if(data.Type == "rule") {
			RefreshMenuOptions();
			if(menuState == MenuState.Active) {
				menuOptions.GetComponent<TransitionManager>().StartEnter();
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
		menuOptions = FindHelper.FindChildAsGameObject(transform, "MenuOptions" + Singleton<UnlockManager>.Instance.GetNumberOfRuleUnlocks());
		rulesetRefresher = menuOptions.GetComponent<RefreshCustomRuleset>();
		ruleToggleReset = menuOptions.GetComponent<ResetRuleToggles>();
		rulePretoggle = menuOptions.GetComponent<PretoggleRuleIcons>();
		menuOptions.SetActive(true);
		// Order matters: Reset clears every toggle, Pretoggle turns on the fave's rules, and the
		// refresher re-applies the resulting states. Pretoggle never turns toggles off, so
		// skipping Reset would keep stale choices.
		ruleToggleReset.Reset();
		rulePretoggle.Refresh();
		rulesetRefresher.Refresh();
	}

	private void HandleClearData() {
		Messenger.SendToListeners(new Message(gameObject, "PopMenu", string.Empty));
	}

	protected override void Update() {
		switch(menuState) {
			case MenuState.Active:
				int numDevices = Singleton<DeviceManager>.Instance.NumDevices;
				// Menu1 saves and Menu2 resets; the first press handled ends the device scan for
				// this frame.
				for(int i=0; i<numDevices; i++) {
					InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);
					if(device == null) continue;
					if(device.DeviceClass==InputDeviceClass.Keyboard) {
						PlayerActions actions = Singleton<PlayerConfigManager>.Instance.GetActionSet(i);
						if(actions.Menu1.WasPressed) {
							TriggerSave(i);
							break;
						}
						if(actions.Menu2.WasPressed) {
							Reset(i);
							break;
						}
					}
					else {
						InputControlType button = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Menu1);
						InputControlType button2 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Menu2);
						if(device.GetControl(button).WasPressed) {
							TriggerSave(i);
							break;
						}
						else if(device.GetControl(button2).WasPressed) {
							Reset(i);
							break;
						}
					}
				}
				break;
			default:
				break;
		}
		base.Update();
	}

	public override void TransitionIn() {
		ActivateCorrectTitle();
		RefreshMenuOptions();
		menuOptions.SetActive(true);
		base.TransitionIn();
	}

	private void ActivateCorrectTitle() {
		for(int i=0; i<titles.Length; i++) {
			if(i==Singleton<GameData>.Instance.PanelSelected) {
				titles[i].gameObject.SetActive(true);
			}
			else {
				titles[i].gameObject.SetActive(false);
			}
		}
	}

	private void RefreshUnpossiblePrompt() {
		unpossiblePrompt.Refresh();
	}

	public void HandleMessage(Message m) {
		// Messages are ignored while this menu is not active.
		if(!isActive) return;
		switch(m.MessageName) {
			case "FinishFaveSave":
				SaveFave();
				break;
			default:
				break;
		}
	}

	private void TriggerSave(int playerIndex) {
		PlaySound(playerIndex);
		SaveFave();
	}

	private void Reset(int playerIndex) {
		PlaySound(playerIndex);
		ruleToggleReset.Reset();
		// The prompt is re-checked because clearing the toggles may change whether the custom
		// ruleset is valid.
		unpossiblePrompt.Refresh();
	}

	private void PlaySound(int playerIndex) {
		if(playerSounds != null) {
			playerSounds.PlaySound(playerIndex);
		}
	}

	private void SaveFave() {
		int panelNumber = Singleton<GameData>.Instance.PanelSelected;
		List<RuleData> rules = Singleton<RuleManager>.Instance.GetFave(panelNumber);
		// Stores the current custom ruleset as the selected panel's fave, then pops this menu.
		Singleton<RuleManager>.Instance.AssignCustomAsFave(panelNumber);
		Messenger.SendToListeners(new Message(gameObject, "PopMenu", string.Empty));
	}
}
