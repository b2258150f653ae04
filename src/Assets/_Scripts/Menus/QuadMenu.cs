/*
 * Base for stacked per-player menus that animate through a TransitionManager and hand input to an
 * option manager. Show, Hide, push and pop each start a transition and subscribe a Finish handler
 * to OnComplete. That handler unsubscribes itself, then activates or deactivates options and
 * updates the state. Pushing exits this menu and then shows the child, which keeps this menu as
 * prevMenu. The child's Back press pops it and brings this menu back without raising OnMenuShown.
 * Back is polled only while the menu is fully shown and no pushed menu covers it.
 */
using UnityEngine;
using InControl;

public class QuadMenu : MonoBehaviour {
    public delegate void PlayerOptionsAction();
    public PlayerOptionsAction OnMenuShown;
    public PlayerOptionsAction OnMenuHidden;

    [SerializeField] protected int playerId = -1;

    protected QuadPanel quadPanel;
    protected MenuOptionManager menuOptions;
    protected MenuOptionManager2D menuOptions2D;
    protected TransitionManager transition;
    protected bool isShown = false;
    protected InputDevice device;
    protected InputControlType action2 = InputControlType.Action2;

    protected QuadMenu prevMenu = null;
    protected QuadMenu pushedMenu = null;

    enum QuadMenuState {
        Hidden,
        Showing,
        Shown,
        Hiding
    }
    QuadMenuState state;

    protected virtual void Awake() {
        quadPanel = transform.parent.parent.GetComponentInChildren<QuadPanel>();
        // Only one option manager is kept: the 2D one when a child has it, otherwise the list one.
        // That is why the else branches use menuOptions without a null check. Both kinds start
        // deactivated until FinishShowing.
        menuOptions2D = transform.GetComponentInChildren<MenuOptionManager2D>();
        if (menuOptions2D != null) {
            menuOptions2D.Deactivate();
        }
        else {
            menuOptions = transform.GetComponentInChildren<MenuOptionManager>();
            menuOptions.Deactivate();
        }
        transition = GetComponent<TransitionManager>();
    }

    protected virtual void Update() {
        // Refreshed every frame, also before derived Update code reads it; a null device means no
        // input is read this frame.
        device = Singleton<DeviceManager>.Instance.GetDevice(playerId);

        if (state == QuadMenuState.Shown) {
            if (isShown == true && pushedMenu == null && device != null) {
                if (device.DeviceClass == InputDeviceClass.Keyboard) {
                    PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerId);

                    //back button
                    if (actionSet.Back.WasPressed) {
                        PopQuadMenu();
                    }
                }
                else {
                    // Non-keyboard devices look up the control this player bound to Back, and the
                    // action2 field is reused to hold it.
                    action2 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(playerId, C.InputActions.Back);

                    //back button
                    if (device.GetControl(action2).WasPressed) {
                        PopQuadMenu();
                    }
                }
            }
        }
    }

    public virtual void Show() {
        ShowSilent();

        if (OnMenuShown != null) {
            OnMenuShown();
        }
    }

    /// <summary>
    /// Resets the option selection and starts the enter transition without raising OnMenuShown,
    /// which is how a pop restores the previous menu. Clearing pushedMenu lets the restored menu
    /// read Back again.
    /// </summary>
    void ShowSilent() {
        pushedMenu = null;

        if (menuOptions != null) {
            menuOptions.Reset();
        }
        if (menuOptions2D != null) {
            menuOptions2D.Reset();
        }

        transition.StartEnter();
        transition.OnComplete += FinishShowing;
    }

    /// <summary>
    /// True if either flag holds; after PushQuadMenu the state is Shown while isShown is false, so
    /// this still reads true.
    /// </summary>
    public bool IsShown {
        get {
            if (state == QuadMenuState.Shown || isShown == true) {
                return true;
            }
            else {
                return false;
            }
        }
    }

    public virtual void Hide() {
        state = QuadMenuState.Hiding;

        transition.OnComplete += FinishHiding;
        transition.StartExit();

        if (menuOptions2D != null) {
            menuOptions2D.Deactivate();
        }
        else {
            menuOptions.Deactivate();
        }
    }

    /// <summary>
    /// Gives the child this menu as prevMenu so its pop returns here; the child is shown only when
    /// this menu's exit ends, in FinishMenuPush.
    /// </summary>
    public virtual void PushQuadMenu(QuadMenu menu) {
        menu.PrevMenu = this;
        pushedMenu = menu;
        
        if (menuOptions != null) {
            menuOptions.Deactivate();
        }
        if (menuOptions2D != null) {
            menuOptions2D.Deactivate();
        }

        transition.StartExit();
        transition.OnComplete += FinishMenuPush;
        isShown = false;

        state = QuadMenuState.Shown;
    }

    public virtual void PopQuadMenu() {
        Hide();

        // With a previous menu, FinishMenuPop replaces FinishHiding, so the quad panel stays
        // visible. In that case FinishMenuPop raises OnMenuHidden after it restarts the previous
        // menu.
        if (prevMenu != null) {
            transition.OnComplete -= FinishHiding;
            transition.OnComplete += FinishMenuPop;
        }
    }

    protected virtual void FinishShowing() {
        transition.OnComplete -= FinishShowing;

        if (menuOptions2D != null) {
            menuOptions2D.Activate();
        }
        else {
            menuOptions.Activate();
        }

        state = QuadMenuState.Shown;
        isShown = true;
    }

    protected virtual void FinishHiding() {
        transition.OnComplete -= FinishHiding;

        quadPanel.Hide();

        if (OnMenuHidden != null) {
            OnMenuHidden();
        }

        isShown = false;
        state = QuadMenuState.Hidden;
    }

    protected void FinishMenuPush() {
        transition.OnComplete -= FinishMenuPush;

        pushedMenu.Show();

        if (menuOptions2D != null) {
            menuOptions2D.Deactivate();
        }
        else {
            menuOptions.Deactivate();
        }
    }

    protected void FinishMenuPop() {
        transition.OnComplete -= FinishMenuPop;

        prevMenu.ShowSilent();
        prevMenu = null;
        if (menuOptions2D != null) {
            menuOptions2D.Deactivate();
        }
        else {
            menuOptions.Deactivate();
        }
        isShown = false;

        if (OnMenuHidden != null) {
            OnMenuHidden();
        }
    }

    public QuadMenu PrevMenu {
        set { prevMenu = value; }
    }
}
