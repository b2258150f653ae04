/*
 * Menu for building a favourite ruleset: it shows the MenuOptions child that matches the current
 * number of unlocked rules and resets that set's rule toggles and custom ruleset. Menu1 from any
 * player, or a FinishFaveSave message while active, assigns the custom ruleset as the favourite
 * for the selected panel and pops the menu. Menu2 resets the toggles. While enabled it listens to
 * UnlockManager, so a newly unlocked rule swaps in the matching options set, and clearing save
 * data pops the menu.
 */
using UnityEngine;
using InControl;

public class CreateFaveMenu : Menu {

    ResetRuleToggles	 ruleToggleReset;
    RefreshCustomRuleset rulesetRefresher;

    UnlockManager		 unlockManager;

    public CreateFaveMenu() : base() {}

	protected override void Awake () { 
        unlockManager = Singleton<UnlockManager>.Instance;

        base.Awake();
	}

    protected override void OnEnable() {
        unlockManager.OnUnlock    += HandleUnlock;
        unlockManager.OnClearData += HandleClearData;

        base.OnEnable();
    }

    protected override void OnDisable() {
        unlockManager.OnUnlock    -= HandleUnlock;
        unlockManager.OnClearData -= HandleClearData;

        base.OnDisable();
    }

    /// <summary>
    /// Registers for FinishFaveSave messages, which are delivered to HandleMessage by name.
    /// </summary>
    protected override void AddListeners() {
        listeners.Add(
            new Listener(
                "FinishFaveSave",
                this.gameObject,
                "HandleMessage"
            )
        );
    }

    public override void TransitionIn() {
        RefreshMenuOptions();

        base.TransitionIn();
    }

    void HandleUnlock(UnlockCriteriaData data) {
        // Only rule unlocks change which options set applies; if the menu is already active, the
        // new set is entered and activated straight away.
        if(data.Type == "rule") {
            RefreshMenuOptions();

            if(menuState == MenuState.Active) {
                menuOptions.GetComponent<TransitionManager>().StartEnter();
                menuOptions.SendMessage("Activate");
            }
        }
    }

    protected override void RefreshMenuOptions() {
        // The previous set is sent Deactivate only if it is active in the hierarchy, then forced
        // off screen and disabled, so only one set is shown. The replacement is found by name,
        // e.g. MenuOptions2 for two rule unlocks, so a child must exist for every possible count.
        if(menuOptions != null) {
            if(menuOptions.activeInHierarchy) {
                menuOptions.SendMessage("Deactivate");
            }

            menuOptions.GetComponent<TransitionManager>().ForceOffScreen();
            menuOptions.SetActive(false);
        }

        menuOptions = FindHelper.FindChildAsGameObject(
            this.transform,
            "MenuOptions" + Singleton<UnlockManager>.Instance.GetNumberOfRuleUnlocks()
        );

        rulesetRefresher = menuOptions.GetComponent<RefreshCustomRuleset>();
        ruleToggleReset  = menuOptions.GetComponent<ResetRuleToggles>();
        menuOptions.SetActive(true);

        // Clear each rule option
        ruleToggleReset.Reset();

        // Refresh custom ruleset
        rulesetRefresher.Refresh();

        // Refresh here to clear the ruleset once when we create the fave menu
        // and again at start to reset the data before creating a fave
        rulesetRefresher.Refresh();
    }

    void HandleClearData() {
        Messenger.SendToListeners(new Message(this.gameObject, "PopMenu", string.Empty));
    }

	protected override void Update() {
        switch(menuState) {
            case Menu.MenuState.Active:
                // The first device found with a save or reset press wins; break leaves the device
                // loop, so one press is handled per frame, and base.Update still runs afterwards.
                for(int i = 0; i < Singleton<DeviceManager>.Instance.NumDevices; i++) {
                    InputDevice d = Singleton<DeviceManager>.Instance.GetDevice(i);

                    if(d == null) {
                        continue;
                    }

                    if(d.DeviceClass == InputDeviceClass.Keyboard) {
                        PlayerActions a = Singleton<PlayerConfigManager>.Instance.GetActionSet(i);

                        if(a.Menu1.WasPressed) {
                            TriggerSave(i);
                            break;
                        }
                        else if(a.Menu2.WasPressed) {
                            Reset(i);
                            break;
                        }
                    }
                    else {
                        InputControlType menu1 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Menu1);
                        InputControlType menu2 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Menu2);

                        if(d.GetControl(menu1).WasPressed) {
                            TriggerSave(i);
                            break;
                        }
                        else if(d.GetControl(menu2).WasPressed) {
                            Reset(i);
                            break;
                        }
                    }
                }

                break;
        }

        base.Update();
	}

	public void HandleMessage(Message m) {
        // Messages that arrive while the menu is not active are ignored.
        if(!isActive) {
            return;
        }

        if(m.MessageName == "FinishFaveSave") {
            SaveFave();
        }
    }

    void PlaySound(int playerIndex) {
        if(playerSounds != null) {
            playerSounds.PlaySound(playerIndex);
        }
    }

    void TriggerSave(int playerIndex) {
        PlaySound(playerIndex);
        SaveFave();
    }

    void SaveFave() {
        int panelSelected = Singleton<GameData>.Instance.PanelSelected;
        System.Collections.Generic.List<RuleData> oldRules = Singleton<RuleManager>.Instance.GetFave(panelSelected);

        // Assigns the current custom ruleset to the favourite slot of the panel recorded in
        // GameData, then pops the menu.
        Singleton<RuleManager>.Instance.AssignCustomAsFave(panelSelected);
        Messenger.SendToListeners(new Message(this.gameObject, "PopMenu", string.Empty));
    }

    void Reset(int playerIndex) {
        PlaySound(playerIndex);
        // Clears the toggles without refreshing the custom ruleset, then refreshes the
        // UnpossiblePrompt child to match.
        ruleToggleReset.Reset();
        GetComponentInChildren<UnpossiblePrompt>().Refresh();
    }
}
