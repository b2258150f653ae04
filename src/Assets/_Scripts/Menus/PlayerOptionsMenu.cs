/*
 * Per-player options menu built on QuadMenu: its first option hides the menu and its second pushes
 * the controls menu. While this menu is hidden and no pushed menu covers it, Update watches the
 * player's Pause control each frame and raises OnPausePressed, leaving it to outside code to open
 * the menu. Showing grows the shared quad panel, and finishing a hide shrinks it.
 */
using UnityEngine;
using InControl;

public class PlayerOptionsMenu : QuadMenu {
    public delegate void PlayerOptionsMenuAction();
    public PlayerOptionsMenuAction OnPausePressed;

    PlayerControlsMenu controlsMenu;

    protected override void Awake() {
        base.Awake();

        // The controls menu is found by the child name ControlsMenu under the grandparent, beside
        // this menu rather than below it.
        controlsMenu = FindHelper.FindComponentInChild<PlayerControlsMenu>(transform.parent.parent, "ControlsMenu");
    }

    void OnEnable() {
        menuOptions.GetMenuOption(0).OnSelect += Hide;
        menuOptions.GetMenuOption(1).OnSelect += OpenControlsMenu;
    }

    void OnDisable() {
        menuOptions.GetMenuOption(0).OnSelect -= Hide;
        menuOptions.GetMenuOption(1).OnSelect -= OpenControlsMenu;
    }

    public override void Show() {
        if (isShown == false) {
            quadPanel.Show();

            base.Show();
        }
    }

    protected override void Update() {
        // Must run first, because the base call refreshes device for this player, and the pause
        // check below reads it.
        base.Update();

        if (device != null && pushedMenu == null) {
            if (device.DeviceClass == InputDeviceClass.Keyboard) {
                PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerId);

                //pause menu
                if (isShown == false && actionSet.Pause.WasPressed) {
                    if (OnPausePressed != null) {
                        OnPausePressed();
                    }
                }
            }
            else {
                InputControlType action2 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(playerId, C.InputActions.Pause);

                //pause menu
                if (isShown == false && device.GetControl(action2).WasPressed) {
                    if (OnPausePressed != null) {
                        OnPausePressed();
                    }
                }
            }
        }
    }

    protected override void FinishHiding() {
        base.FinishHiding();

        quadPanel.Hide();
    }

    void OpenControlsMenu() {
        controlsMenu.gameObject.SetActive(true);
        PushQuadMenu(controlsMenu);
    }
}
