/*
 * Credits screen menu: on wake it builds all credit pages and hides the content. On TransitionIn
 * it points the back-button icon at the controlling player and starts the first page, and it pops
 * itself once the content finishes. In Update, any player pressing Back cancels out, read from the
 * keyboard action set or from that player's mapped controller control. During the sequence that
 * finishes the content early; after the sequence it pops the menu directly. cancellingOut then
 * ignores further input until the next enable or TransitionIn.
 */
using UnityEngine;
using InControl;

public class CreditsMenu : Menu {
    CreditsContent content;
    ButtonIcon backButton;
    bool cancellingOut = false;

    protected override void Awake() {
        content = FindHelper.FindComponentInChild<CreditsContent>(this.transform, "Content");
        // The pages are built once per menu instance, and deactivating the content afterwards
        // keeps the credits hidden until TransitionIn.
        content.PopulateContent();
        content.gameObject.SetActive(false);

        backButton = FindHelper.FindComponentInChild<ButtonIcon>(this.transform, "ButtonImage");

        base.Awake();
    }

    protected override void OnEnable() {
        content.OnContentFinished += HandleContentFinished;
        cancellingOut = false;

        base.OnEnable();
    }

    protected override void OnDisable() {
        content.OnContentFinished -= HandleContentFinished;

        base.OnDisable();
    }

    protected override void Update() {
        if(cancellingOut) {
            return;
        }

        switch(menuState) {
            case Menu.MenuState.Active:
                for(int i = 0; i < Singleton<DeviceManager>.Instance.NumDevices; i++) {
                    InputDevice d = Singleton<DeviceManager>.Instance.GetDevice(i);
                    InputControlType back = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Back);

                    if(d != null) {
                        if(d.DeviceClass == InputDeviceClass.Keyboard) {
                            PlayerActions a = Singleton<PlayerConfigManager>.Instance.GetActionSet(i);

                            if(a.Back.WasPressed) {
                                CancelOut(i);
                                return;
                            }
                        }
                        else if(d.GetControl(back).WasPressed) {
                            CancelOut(i);
                            return;
                        }
                    }
                }

                break;
        }
    }

    void CancelOut(int playerIndex) {
        if(playerSounds != null) {
            playerSounds.PlaySound(playerIndex);
        }

        // An early finish still ends in HandleContentFinished, which pops the menu, so both
        // branches leave the credits screen.
        if(!content.IsFinished) {
            content.FinishEarly();
        }
        else {
            Messenger.SendToListeners(new Message(this.gameObject, "PopMenu", string.Empty));
        }

        cancellingOut = true;
    }

    public override void TransitionIn() {
        backButton.PlayerId = controllingPlayer;
        backButton.RefreshIcon();

        content.gameObject.SetActive(true);
        content.ShowCurrentPage();

        cancellingOut = false;
        base.TransitionIn();
    }

    void HandleContentFinished() {
        content.gameObject.SetActive(false);
        Messenger.SendToListeners(new Message(this.gameObject, "PopMenu", string.Empty));
    }
}
