/*
 * One rebindable control row in the controls menu. Selecting it locks the cursor and the menu,
 * shows an add-new prompt and waits for the player's next input, which it writes into PlayerConfig
 * for its buttonAction. Keyboard players are rebound through the InControl action set's binding
 * listener, while other devices are polled in HandleInput for buttons and, when enabled, stick
 * directions. A row listens to the events of every row in its dependentInputs. If one of them
 * takes the same control, the row clears its own action and becomes nil. A nil row either shows a
 * nil prompt or, with forceReassign, starts remapping at once.
 */
using UnityEngine;
using InControl;

public class RemapMenuOption : BasicMenuOption {
    public delegate void RemapAction(InputControlType oldType, InputControlType newType);
    public delegate void RemapJoystickAction(InputControlType oldType, InputControlType newType, Vector2 joystickVector);
    public delegate void StartRemapAction();
    public RemapAction OnMappingUpdated;
    public RemapJoystickAction OnMappingWithJoystickUpdated;
    public StartRemapAction OnMappingStarted;

    /// <summary>
    /// Chooses which PlayerConfig field or keyboard action is rebound. UpdateMapping handles nine
    /// actions, and the keyboard path also covers the four menu directions.
    /// </summary>
    [SerializeField]
    C.InputActions buttonAction = C.InputActions.None;
    [SerializeField]
    ButtonIcon buttonIcon;
    [SerializeField]
    PlayerConfig playerConfig;
    /// <summary>
    /// Rows this row watches; when one of them maps a control this row holds, this row's binding is
    /// cleared.
    /// </summary>
    [SerializeField]
    RemapMenuOption[] dependentInputs;
    /// <summary>
    /// When set, HandleInput also accepts stick directions; only the two classic aim actions store
    /// them.
    /// </summary>
    [SerializeField]
    bool readJoystickInput;
    /// <summary>
    /// When set, losing the control to a dependent row restarts mapping here instead of showing the
    /// nil prompt.
    /// </summary>
    [SerializeField]
    bool forceReassign;
    
    tk2dTextMesh[] braces;
    tk2dSprite buttonSprite;

    GameObject addNewText;
    GameObject nilText;

    /// <summary>
    /// True from Select until a new control is stored; while it is set, HandleInput bypasses the
    /// base menu input.
    /// </summary>
    bool isMapping;
    /// <summary>
    /// Set when a stick direction is mapped; Update then keeps the cursor and menu locked until
    /// every stick axis is back at zero.
    /// </summary>
    bool joystickUsed;

    MenuOptionManager2D menuOptions;
    PlayerControlsMenu parentMenu;

    /// <summary>
    /// Set when a dependent row cleared this row's action; the next successful mapping calls
    /// RemoveNilControl instead of UnlockMenu.
    /// </summary>
    bool isNil;

    protected override void Awake() {
        buttonIcon = GetComponentInChildren<ButtonIcon>();
        addNewText = transform.FindChild("AddNewPrompt").gameObject;
        addNewText.SetActive(false);
        nilText = transform.FindChild("NilPrompt").gameObject;
        nilText.SetActive(false);
        braces = FindHelper.FindComponentsInChildren<tk2dTextMesh>(transform.FindChild("Braces"));
        buttonSprite = buttonIcon.GetComponent<tk2dSprite>();
        // Searches for the option manager under ModernMenuOptions first, then ClassicMenuOptions.
        // The controls menu is looked up only when one of them is found.
        menuOptions = FindHelper.FindComponentInParent<MenuOptionManager2D>(transform.parent, "ModernMenuOptions");
        if (menuOptions == null) {
            menuOptions = FindHelper.FindComponentInParent<MenuOptionManager2D>(transform.parent, "ClassicMenuOptions");
        }
        if (menuOptions != null)
            parentMenu = FindHelper.FindComponentInParent<PlayerControlsMenu>(menuOptions.transform, "ControlsMenu");

        base.Awake();
    }

    protected override void OnEnable() {
        // Subscribes to every dependent row so their new mappings can clear a duplicate here; the
        // icon's nil events drive the nil prompt.
        for (int i = 0; i < dependentInputs.Length; i++) {
            dependentInputs[i].OnMappingUpdated += HandleDependentInputUpdated;
            dependentInputs[i].OnMappingWithJoystickUpdated += HandleDependentInputWithJoystickUpdated;
        }

        buttonIcon.OnNilShown += ShowNilText;
        buttonIcon.OnNilHidden += HideNilText;

        base.OnEnable();
    }

    protected override void OnDisable() {
        for (int i = 0; i < dependentInputs.Length; i++) {
            dependentInputs[i].OnMappingUpdated -= HandleDependentInputUpdated;
            dependentInputs[i].OnMappingWithJoystickUpdated -= HandleDependentInputWithJoystickUpdated;
        }
        
        base.OnDisable();
    }

    protected override void OnStart() {
        base.OnStart();

        buttonIcon.PlayerId = playerId;
    }

    protected override void Update() {
        base.Update();
        // After a stick mapping, waits until all four stick axes read exactly zero, then unlocks
        // the cursor and the menu, which the stick UpdateMapping leaves locked.
        if (readJoystickInput && joystickUsed) {
            InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(playerConfig.PlayerId);
            if (device == null) {
                return;
            }

            if (device.LeftStickX == 0 && device.LeftStickY == 0 && device.RightStickX == 0 && device.RightStickY == 0) {
                joystickUsed = false;
                menuOptions.UnlockCursor();
                parentMenu.UnlockMenu();
            }
        }
    }

    /// <summary>
    /// Redraws the icon from the current binding; RefreshButtonIcon does nothing when no icon
    /// exists.
    /// </summary>
    public void ForceRefresh() {
        RefreshButtonIcon();
    }

    void RefreshButtonIcon() {
        if (buttonIcon != null) {
            buttonIcon.RefreshIcon();
        }
    }
    
    protected override void Select(int playerId) {
        // A repeat select while mapping is ignored. The cursor and the parent menu are locked
        // before the device lookup. For non-keyboard devices the new control is captured later, in
        // HandleInput.
        if (isMapping == false) {
            isMapping = true;
            ShowAddNewText();
            if (OnMappingStarted != null) {
                OnMappingStarted();
            }
            menuOptions.LockCursor();
            parentMenu.LockMenu();

            InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(playerConfig.PlayerId);
            if (device == null) {
                return;
            }

            if (device.DeviceClass == InputDeviceClass.Keyboard) {
                PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerConfig.PlayerId);
                // InControl calls this for each candidate binding, and returning false rejects it.
                // A key equal to the action's first existing binding ends mapping and stops
                // listening without adding anything; any other key is accepted.
                actionSet.ListenOptions.OnBindingFound = (action, binding) => {
                    if (action.Bindings[0] == binding) {
                        isMapping = false;
                        HideAddNewText();
                        menuOptions.UnlockCursor();
                        if (isNil) {
                            parentMenu.RemoveNilControl();
                            isNil = false;
                        }
                        else {
                            parentMenu.UnlockMenu();
                        }

                        action.StopListeningForBinding();

                        return false;
                    }
                    
                    return true;
                };

                // Runs once the new key is bound: it restores the icon and the prompt, unlocks the
                // cursor and the menu (or clears the nil mark), and then calls
                // playerConfig.RefreshAll.
                actionSet.ListenOptions.OnBindingAdded = (action, binding) => {
                    isMapping = false;
                    buttonIcon.RefreshIcon();
                    HideAddNewText();
                    menuOptions.UnlockCursor();
                    if (isNil) {
                        parentMenu.RemoveNilControl();
                        isNil = false;
                    }
                    else {
                        parentMenu.UnlockMenu();
                    }

                    
                    playerConfig.RefreshAll();
                };
                
                // ListenOptions belongs to the whole action set, so the handlers set above replace
                // those of any row selected earlier. Only the action named by buttonAction starts
                // listening.
                switch(buttonAction) {
                    case C.InputActions.Select:
                        actionSet.Select.ListenForBinding();
                        break;
                    case C.InputActions.Back:
                        actionSet.Back.ListenForBinding();
                        break;
                    case C.InputActions.Menu1:
                        actionSet.Menu1.ListenForBinding();
                        break;
                    case C.InputActions.Menu2:
                        actionSet.Menu2.ListenForBinding();
                        break;
                    case C.InputActions.Thrust:
                        actionSet.Thrust.ListenForBinding();
                        break;
                    case C.InputActions.Shoot:
                        actionSet.Shoot.ListenForBinding();
                        break;
                    case C.InputActions.ClassicAimL:
                        actionSet.ClassicAimLeft.ListenForBinding();
                        break;
                    case C.InputActions.ClassicAimR:
                        actionSet.ClassicAimRight.ListenForBinding();
                        break;
                    case C.InputActions.MenuUp:
                        actionSet.MenuUp.ListenForBinding();
                        break;
                    case C.InputActions.MenuDown:
                        actionSet.MenuDown.ListenForBinding();
                        break;
                    case C.InputActions.MenuLeft:
                        actionSet.MenuLeft.ListenForBinding();
                        break;
                    case C.InputActions.MenuRight:
                        actionSet.MenuRight.ListenForBinding();
                        break;
                    case C.InputActions.Pause:
                        actionSet.Pause.ListenForBinding();
                        break;
                }
            }
        }     
    }

    protected override void HandleInput() {
        // While mapping, the base menu input is skipped, so a pressed control is captured instead
        // of moving through the menu.
        if (isMapping) {
            InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(playerConfig.PlayerId);
            if (device == null) {
                return;
            }

            if (device.DeviceClass == InputDeviceClass.Keyboard) {

            }
            else {
                // Buttons are checked in a fixed order, and only the first one pressed this frame
                // is mapped; for example, Action1 and Start pressed together map Action1.
                if (device.Action1.WasPressed) {
                    UpdateMapping(InputControlType.Action1);
                }
                else if (device.Action2.WasPressed) {
                    UpdateMapping(InputControlType.Action2);
                }
                else if (device.Action3.WasPressed) {
                    UpdateMapping(InputControlType.Action3);
                }
                else if (device.Action4.WasPressed) {
                    UpdateMapping(InputControlType.Action4);
                }
                else if (device.LeftTrigger.WasPressed) {
                    UpdateMapping(InputControlType.LeftTrigger);
                }
                else if (device.RightTrigger.WasPressed) {
                    UpdateMapping(InputControlType.RightTrigger);
                }
                else if (device.LeftBumper.WasPressed) {
                    UpdateMapping(InputControlType.LeftBumper);
                }
                else if (device.RightBumper.WasPressed) {
                    UpdateMapping(InputControlType.RightBumper);
                }
                else if (device.GetControl(InputControlType.Start).WasPressed) {
                    UpdateMapping(InputControlType.Start);
                }
                else if (device.GetControl(InputControlType.Options).WasPressed) {
                    UpdateMapping(InputControlType.Options);
                }
                else if (device.GetControl(InputControlType.Back).WasPressed) {
                    UpdateMapping(InputControlType.Back);
                }
                else if (device.GetControl(InputControlType.Share).WasPressed) {
                    UpdateMapping(InputControlType.Share);
                }
                else if (device.DPadUp.WasPressed) {
                    UpdateMapping(InputControlType.DPadUp);
                }
                else if (device.DPadRight.WasPressed) {
                    UpdateMapping(InputControlType.DPadRight);
                }
                else if (device.DPadDown.WasPressed) {
                    UpdateMapping(InputControlType.DPadDown);
                }
                else if (device.DPadLeft.WasPressed) {
                    UpdateMapping(InputControlType.DPadLeft);
                }
                else if (device.LeftStickButton.WasPressed) {
                    UpdateMapping(InputControlType.LeftStickButton);
                }
                else if (device.RightStickButton.WasPressed) {
                    UpdateMapping(InputControlType.RightStickButton);
                }

                // A stick counts when an axis reaches 0.5 in magnitude, and the stored vector is a
                // unit direction. The right stick is checked after the left, so it wins: left X
                // 0.6 with right Y -0.8 maps RightStickY with (0, -1).
                if (readJoystickInput) {
                    float leftX = device.LeftStickX;
                    float leftY = device.LeftStickY;
                    float rightX = device.RightStickX;
                    float rightY = device.RightStickY;

                    // Count stands for no stick held.
                    InputControlType joystickHeld = InputControlType.Count;
                    Vector2 joystickVector = Vector2.zero;

                    if (Mathf.Abs(leftX) >= 0.5f) {
                        joystickHeld = InputControlType.LeftStickX;

                        if (leftX < 0) {
                            joystickVector = new Vector2(-1, 0);
                        }
                        else {
                            joystickVector = new Vector2(1, 0);
                        }
                    }
                    else if (Mathf.Abs(leftY) >= 0.5f) {
                        joystickHeld = InputControlType.LeftStickY;
                        if (leftY < 0) {
                            joystickVector = new Vector2(0, -1);
                        }
                        else {
                            joystickVector = new Vector2(-0, 1);
                        }
                    }

                    if (Mathf.Abs(rightX) >= 0.5f) {
                        joystickHeld = InputControlType.RightStickX;
                        if (rightX < 0) {
                            joystickVector = new Vector2(-1, 0);
                        }
                        else {
                            joystickVector = new Vector2(1, 0);
                        }
                    }
                    else if (Mathf.Abs(rightY) >= 0.5f) {
                        joystickHeld = InputControlType.RightStickY;
                        if (rightY < 0) {
                            joystickVector = new Vector2(0, -1);
                        }
                        else {
                            joystickVector = new Vector2(-0, 1);
                        }
                    }

                    // Only a stick past the threshold updates the mapping, and joystickUsed is set
                    // before the call.
                    if (joystickHeld != InputControlType.Count) {
                        joystickUsed = true;
                        UpdateMapping(joystickHeld, joystickVector);
                    }
                }
            }
        }
        else {
            base.HandleInput();
        }
    }

    /// <summary>
    /// Stores the control in playerConfig's field for buttonAction and keeps the old value. For
    /// actions outside the nine cases nothing changes and mapping continues. On success it ends
    /// mapping, restores the icon, unlocks the cursor and the menu (or clears the nil mark), and
    /// passes old and new controls to the rows watching this one.
    /// </summary>
    void UpdateMapping(InputControlType controlType) {
        InputControlType oldType = InputControlType.Count;
        bool updated = false;
        
        switch (buttonAction) {
            case C.InputActions.Select:
                oldType = playerConfig.Select;
                playerConfig.Select = controlType;
                updated = true;
                break;
            case C.InputActions.Back:
                oldType = playerConfig.Back;
                playerConfig.Back = controlType;
                updated = true;
                break;
            case C.InputActions.Menu1:
                oldType = playerConfig.Menu1;
                playerConfig.Menu1 = controlType;
                updated = true;
                break;
            case C.InputActions.Menu2:
                oldType = playerConfig.Menu2;
                playerConfig.Menu2 = controlType;
                updated = true;
                break;
            case C.InputActions.Thrust:
                oldType = playerConfig.Thrust;
                playerConfig.Thrust = controlType;
                updated = true;
                break;
            case C.InputActions.Shoot:
                oldType = playerConfig.Shoot;
                playerConfig.Shoot = controlType;
                updated = true;
                break;
            case C.InputActions.ClassicAimL:
                oldType = playerConfig.ClassicAimL;
                playerConfig.ClassicAimL = controlType;
                updated = true;
                break;
            case C.InputActions.ClassicAimR:
                oldType = playerConfig.ClassicAimR;
                playerConfig.ClassicAimR = controlType;
                updated = true;
                break;
            case C.InputActions.Pause:
                oldType = playerConfig.Pause;
                playerConfig.Pause = controlType;
                updated = true;
                break;
        }

        if (updated) {
            isMapping = false;
            buttonIcon.RefreshIcon();
            HideAddNewText();
            menuOptions.UnlockCursor();
            if (isNil) {
                parentMenu.RemoveNilControl();
                isNil = false;
            }
            else {
                parentMenu.UnlockMenu();
            }

            if (OnMappingUpdated != null) {
                OnMappingUpdated(oldType, controlType);
            }
        }
    }

    /// <summary>
    /// Stick variant: only ClassicAimL and ClassicAimR take it, storing both the axis and the
    /// direction vector. The cursor is not unlocked here; Update does that once joystickUsed is set
    /// and the stick is released.
    /// </summary>
    void UpdateMapping(InputControlType controlType, Vector2 joystickVector) {
        InputControlType oldType = InputControlType.Count;
        bool updated = false;
        Vector2 oldVector = Vector2.zero;
        switch (buttonAction) {
            case C.InputActions.ClassicAimL:
                oldType = playerConfig.ClassicAimL;
                oldVector = playerConfig.ClassicAimLVector;
                playerConfig.ClassicAimLVector = joystickVector;
                playerConfig.ClassicAimL = controlType;
                updated = true;
                break;
            case C.InputActions.ClassicAimR:
                oldType = playerConfig.ClassicAimR;
                oldVector = playerConfig.ClassicAimRVector;
                playerConfig.ClassicAimRVector = joystickVector;
                playerConfig.ClassicAimR = controlType;
                updated = true;
                break;
        }

        if (updated) {
            isMapping = false;
            buttonIcon.RefreshIcon();
            if (isNil) {
                parentMenu.RemoveNilControl();
                isNil = false;
            }
            else {
                parentMenu.UnlockMenu();
            }
            HideAddNewText();
            joystickUsed = true;
            if (OnMappingWithJoystickUpdated != null) {
                OnMappingWithJoystickUpdated(oldType, controlType, joystickVector);
            }
        }
    }

    /// <summary>
    /// Focus and unfocus also apply the base class's focus alpha to the braces and the button icon.
    /// </summary>
    public override void Focus() {
        base.Focus();

        SetRemapAlpha(focusAlpha);
    }

    public override void Unfocus() {
        base.Unfocus();

        SetRemapAlpha(unfocusAlpha);
    }

    /// <summary>
    /// Without a Transition component nothing changes. On screen, the alpha is written straight
    /// into the braces, the button sprite and the icon. Off screen, it is stored instead as each
    /// child Transition's OnScreenAlpha.
    /// </summary>
    void SetRemapAlpha(float alpha) {
        Color color = Color.white;

        Transition t = GetComponent<Transition>();
        if (t != null) {
            if (t.IsOnScreen) {
                for (int i = 0; i < braces.Length; i++) {
                    color = braces[i].color;
                    color.a = alpha;
                    braces[i].color = color;
                }

                color = buttonSprite.color;
                color.a = alpha;
                buttonSprite.color = color;

                buttonIcon.SetAlpha(alpha);
            }
            else {
                for (int i = 0; i < braces.Length; i++) {
                    braces[i].GetComponent<Transition>().OnScreenAlpha = alpha;
                }

                buttonSprite.GetComponent<Transition>().OnScreenAlpha = alpha;
            }
        }
    }

    /// <summary>
    /// Called when a watched row maps newType. If this row's action holds the same control, it is
    /// set to Count, the unbound marker here, and the row goes nil and calls AddNilControl.
    /// Example: if Shoot is Action3 and a dependent Thrust row maps Action3, Shoot becomes Count.
    /// </summary>
    void HandleDependentInputUpdated(InputControlType oldType, InputControlType newType) {
        bool cleared = false;

        switch (buttonAction) {
            case C.InputActions.Select:
                if (newType == playerConfig.Select) {
                    playerConfig.Select = InputControlType.Count;
                    cleared = true;
                }
                break;
            case C.InputActions.Back:
                if (newType == playerConfig.Back) {
                    playerConfig.Back = InputControlType.Count;
                    cleared = true;
                }
                break;
            case C.InputActions.Menu1:
                if (newType == playerConfig.Menu1) {
                    playerConfig.Menu1 = InputControlType.Count;
                    cleared = true;
                }
                break;
            case C.InputActions.Menu2:
                if (newType == playerConfig.Menu2) {
                    playerConfig.Menu2 = InputControlType.Count;
                    cleared = true;
                }
                break;
            case C.InputActions.Thrust:
                if (newType == playerConfig.Thrust) {
                    playerConfig.Thrust = InputControlType.Count;
                    cleared = true;
                }
                break;
            case C.InputActions.Shoot:
                if (newType == playerConfig.Shoot) {
                    playerConfig.Shoot = InputControlType.Count;
                    cleared = true;
                }
                break;
            case C.InputActions.ClassicAimL:
                if (newType == playerConfig.ClassicAimL) {
                    playerConfig.ClassicAimL = InputControlType.Count;
                    cleared = true;
                }
                break;
            case C.InputActions.ClassicAimR:
                if (newType == playerConfig.ClassicAimR) {
                    playerConfig.ClassicAimR = InputControlType.Count;
                    cleared = true;
                }
                break;
            case C.InputActions.Pause:
                if (newType == playerConfig.Pause) {
                    playerConfig.Pause = InputControlType.Count;
                    cleared = true;
                }
                break;
        }

        if (cleared) {
            ShowNilText();
            parentMenu.AddNilControl();
        }
    }

    /// <summary>
    /// Stick variant: a clash needs both the same axis and the same direction vector. So LeftStickX
    /// at (-1, 0) and LeftStickX at (1, 0) can sit on the two aim rows at once.
    /// </summary>
    void HandleDependentInputWithJoystickUpdated(InputControlType oldType, InputControlType newType, Vector2 joystickVector) {
        bool cleared = false;

        switch (buttonAction) {
            case C.InputActions.ClassicAimL:
                if (newType == playerConfig.ClassicAimL && joystickVector == playerConfig.ClassicAimLVector) {
                    playerConfig.ClassicAimL = InputControlType.Count;
                    cleared = true;
                }
                break;
            case C.InputActions.ClassicAimR:
                if (newType == playerConfig.ClassicAimR && joystickVector == playerConfig.ClassicAimRVector) {
                    playerConfig.ClassicAimR = InputControlType.Count;
                    cleared = true;
                }
                break;

        }

        if (cleared) {
            ShowNilText();
            parentMenu.AddNilControl();
        }
    }

    /// <summary>
    /// Hides the icon and its direction icons, and swaps the nil prompt for the add-new prompt
    /// while input is awaited.
    /// </summary>
    void ShowAddNewText() {
        buttonIcon.Hide();
        buttonIcon.HideDirectionIcons();

        nilText.SetActive(false);
        addNewText.SetActive(true);
    }

    /// <summary>
    /// Shows the icon again at alpha 1.
    /// </summary>
    void HideAddNewText() {
        buttonIcon.Show();
        buttonIcon.SetAlpha(1);
        addNewText.SetActive(false);
        
    }

    /// <summary>
    /// With forceReassign, the cursor is moved here and Select starts mapping at once; otherwise
    /// the icon is hidden and the nil prompt shown. Either way isNil is set, so the next mapping
    /// calls RemoveNilControl.
    /// </summary>
    void ShowNilText() {
        if (forceReassign) {
            parentMenu.MoveCursorToOption(this);
            Select(playerConfig.PlayerId);
        }
        else {
            buttonIcon.Hide();
            buttonIcon.HideDirectionIcons();
            addNewText.SetActive(false);
            nilText.SetActive(true);
        }
        
        isNil = true;
    }

    /// <summary>
    /// Handler for the icon's OnNilHidden; it acts only while this row is marked nil.
    /// </summary>
    void HideNilText() {
        if (isNil) {
            buttonIcon.Hide();
            nilText.SetActive(false);
        }
    }
}
