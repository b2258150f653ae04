/*
 * Menu for building a custom ruleset. It swaps in the option set that matches the number of rule
 * unlocks and re-syncs its rule toggles. Of its two menu buttons, the first pushes the saves menu
 * and the second turns all toggles off. It listens to unlock manager events only while enabled: a
 * rule unlock rebuilds the options, and clearing save data pops the menu. Awake caches the
 * managers before the base Awake, and OnEnable relies on that cache.
 */
using UnityEngine;
using System;
using InControl;

public class CustomMenu : Menu {
	private ResetRuleToggles ruleToggleReset;
	private RefreshCustomRuleset rulesetRefresher;
	private RuleManager ruleManager;
	private UnlockManager unlockManager;

	public CustomMenu() {}

	protected override void Awake() {
		ruleManager = Singleton<RuleManager>.Instance;
		unlockManager = Singleton<UnlockManager>.Instance;
		base.Awake();
	}

	protected override void OnEnable() {
		unlockManager.OnUnlock += HandleUnlock;
		unlockManager.OnClearData += HandleClearData;
		base.OnEnable();
	}

	protected override void OnDisable() {
		unlockManager.OnUnlock -= HandleUnlock;
		unlockManager.OnClearData -= HandleClearData;
		base.OnDisable();
	}

	public override void TransitionIn() {
		RefreshMenuOptions();
		base.TransitionIn();
	}

	private void HandleUnlock(UnlockCriteriaData data) {
		if(data.Type == "rule") {
			RefreshMenuOptions();
			// When the menu is already on screen, the swapped-in set is animated in and activated
			// here; otherwise TransitionIn refreshes it later.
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
			}
			menuOptions.GetComponent<TransitionManager>().ForceOffScreen();
			menuOptions.SetActive(false);
		}
		// The child name is "MenuOptions" plus the unlock count, so 3 rule unlocks selects
		// MenuOptions3. The previous set is deactivated and forced off screen first, so only one
		// set shows.
		menuOptions = FindHelper.FindChildAsGameObject(transform, "MenuOptions" + Singleton<UnlockManager>.Instance.GetNumberOfRuleUnlocks());
		menuOptions.SetActive(true);
		rulesetRefresher = menuOptions.GetComponent<RefreshCustomRuleset>();
		ruleToggleReset = menuOptions.GetComponent<ResetRuleToggles>();
		rulesetRefresher.Refresh();
	}

	private void HandleClearData() {
		Messenger.SendToListeners(new Message(gameObject, "PopMenu", string.Empty));
	}

	protected override void Update() {
		switch(menuState) {
			case MenuState.Active:
				int numDevices = Singleton<DeviceManager>.Instance.NumDevices;
				for(int i=0; i<numDevices; i++) {
					InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);
					if(device == null) continue;
					// Keyboards are read through the player's action set; other devices look up
					// the controls bound to Menu1 and Menu2 for that index.
					if(device.DeviceClass==InputDeviceClass.Keyboard) {
						PlayerActions actions = Singleton<PlayerConfigManager>.Instance.GetActionSet(i);
						if(actions.Menu1.WasPressed) {
							GoToSavesMenu(i);
							// Breaking after the first press handles only one action per frame,
							// even if several devices press at once.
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
							GoToSavesMenu(i);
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

	private void GoToSavesMenu(int playerIndex) {
		if(playerSounds != null) {
			playerSounds.PlaySound(playerIndex);
		}
		Messenger.SendToListeners(new IntMessage(gameObject, "PushMenu", "SavesMenu", playerIndex));
	}

	private void Reset(int playerIndex) {
		if(playerSounds != null) {
			playerSounds.PlaySound(playerIndex);
		}
		ruleToggleReset.Reset();
		// The prompt is re-checked once every toggle is off.
		GetComponentInChildren<UnpossiblePrompt>().Refresh();
	}
}
