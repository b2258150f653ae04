/*
 * Turns this player's controller or keyboard state into events on each unpaused frame. The
 * controller assigned to the player's ID is read first, and only when none is assigned or its name
 * contains Keyboard is the keyboard action set read instead. Classic aim raises left/right pressed
 * and released events, and modern aim raises OnModernAimChanged when the stick vector changes.
 * Thrust raises a held event every frame plus a release event, and shoot raises one event per
 * press while ShootingEnabled is set. A pause press builds a pause popup owned by this player.
 */
using UnityEngine;
using InControl;

/// <summary>
/// This class becomes the interpreter between specific input devices/styles and players. When a player makes a move, an outside class needs to know how the input "translates" as an PlayerInput event,
/// but most controllers have functions that work for more than one player
/// - handling the controller reference, for example, is different between Xbox controllers an playstation controllers,
/// but reading/soring the buttons pressed is all basically the same
/// 
/// Between consoles, we use same-context buttons/cross-platform positions,
/// for example interpretting Xbox's A button as Playstation's X button, and Xbox's leftBumper as PS leftTriggerButton3) 
/// </summary>
[RequireComponent(typeof(PlayerData))]
public class PlayerInput : MonoBehaviour 
{
    /// <summary>
    /// Judging by the handlers below, Action1 is thrust and Action3 is shoot; the classic aim
    /// events fire on every frame their condition holds, not once per change.
    /// </summary>
    public delegate void InputAction();
    public InputAction OnAction1IsPressed;
    public InputAction OnAction1Released;
    public InputAction OnAction3Pressed;
    public InputAction HandleClassicAimLPressed;
    public InputAction HandleClassicAimLReleased;
    public InputAction HandleClassicAimRPressed;
    public InputAction HandleClassicAimRReleased;

    public delegate void InputVectorAction(Vector2 v);
    public InputVectorAction OnModernAimChanged;


    ////CLASS VARIABLES

    [SerializeField]
    private GenericPlayerSoundManager playerSounds;
    
    private PlayerData playerData;
    private InputDevice device;
    private PlayerConfig playerConfig;			//Player config attached to *our* object
    private PauseManager pauseManager;
    private GameData gameData;
    private PopupManager popupManager;

    [SerializeField] private bool canPause = true;
    private bool inputEnabled = true;

    private Vector2 modernAim = Vector2.zero;   //last reported aim stick value; changes are raised through OnModernAimChanged

    ////Keep track of input for online services
    private long inputCounter = -1;


    void Awake()
    {
        playerData = GetComponent<PlayerData>();
        playerConfig = GetComponent<PlayerConfig>();
        pauseManager = Singleton<PauseManager>.Instance;
        gameData = Singleton<GameData>.Instance;
        popupManager = Singleton<PopupManager>.Instance;
        inputCounter = 0;
    }

    void Start()
    {
        // Shooting starts enabled; PlayerGhost turns it off while the player is a ghost and back
        // on at revival.
        ShootingEnabled = true;
    }

    // Update is called once per frame
    void Update () 
    {
        // Nothing is read while paused, including the pause button, and one-frame events such as a
        // thrust release that happen then are not seen.
        if (pauseManager.Paused) return;

        // HandleDeviceInput returns false only when no controller is assigned or it is a keyboard,
        // so the keyboard set is read in that case alone.
        if (!HandleDeviceInput())
        {
            HandleKeyboardInput();
        }
    }

    private void HandleKeyboardInput()
    {
        PlayerActions keyboardAction = playerConfig.ActionSet;
        // The pause check sits outside the inputEnabled test; canPause is a per-object inspector
        // switch.
        if (!pauseManager.Paused && canPause && keyboardAction.Pause.WasPressed)
        {
            Pause();
        }
        if (inputEnabled)
        {
            C.AimStyle aimStyle = playerConfig.KeyboardAimStyle;

            // A side's release event fires only when neither side is held. Holding only left
            // raises LPressed and nothing for R; holding neither raises LReleased and RReleased in
            // the same frame; holding both raises both pressed events.
            bool lIsPressed = keyboardAction.ClassicAimLeft.IsPressed;
            bool rIsPressed = keyboardAction.ClassicAimRight.IsPressed;

            // Check presses...
            if (lIsPressed)
            {
                if (HandleClassicAimLPressed != null) HandleClassicAimLPressed();
            }
            else if (!rIsPressed)
            {
                if (HandleClassicAimLReleased != null) HandleClassicAimLReleased();
            }
            if (rIsPressed)
            {
                if (HandleClassicAimRPressed != null) HandleClassicAimRPressed();
            }
            else if (!lIsPressed)
            {
                if (HandleClassicAimRReleased != null) HandleClassicAimRReleased();
            }

            //Now handle thruster and shooting...
            if (keyboardAction.Thrust.IsPressed)
            {
                // This is raised on every frame the thrust key is held, while shooting uses
                // WasPressed and fires once per press.
                if (OnAction1IsPressed != null) OnAction1IsPressed();
            }

            if (ShootingEnabled && keyboardAction.Shoot.WasPressed)
            {
                if (OnAction3Pressed != null) OnAction3Pressed();
            }
        }

        // This check is outside the inputEnabled test, so a thrust release still reaches listeners
        // after input is disabled and a held thrust can still end.
        if (keyboardAction.Thrust.WasReleased)
        {
            if (OnAction1Released != null) OnAction1Released();
        }
    }

    private bool HandleDeviceInput()
    {
        // The device is looked up every frame, so a reassignment takes effect on the next frame;
        // Pause also reads this field to choose its options.
        device = Singleton<DeviceManager>.Instance.GetDevice(playerData.PlayerID);    //grab the device the game assigned to us
        // A device whose name contains Keyboard is treated like no device, and the keyboard action
        // set is used.
        if (device == null || device.Name.Contains("Keyboard"))
        {
            return false;
        }
        else
        {
            if (!pauseManager.Paused && canPause && device.GetControl(playerConfig.Pause).WasPressed)
            {
                Pause();
            }
            if (inputEnabled)
            {
                //Any aiming is about the lefty guy ok
                Vector2 lStick = Vector2.zero;
                // lStick stays zero under classic aim, so switching from modern to classic reports
                // a single change back to zero.
                C.AimStyle aimStyle = playerConfig.AimStyle;

                //Apply modern aim if player settings are modern...
                if (aimStyle == C.AimStyle.Modern)
                {
                    // Any ModernAim setting other than LeftStickX selects the right stick.
                    if (playerConfig.ModernAim == InputControlType.LeftStickX)
                    {
                        lStick = new Vector2(device.LeftStick.X, device.LeftStick.Y);
                    }
                    else
                    {
                        lStick = new Vector2(device.RightStick.X, device.RightStick.Y);
                    }
                }
                //...otherwise, default to classic
                else
                {
                    Vector2 lVector = playerConfig.ClassicAimLVector;
                    Vector2 rVector = playerConfig.ClassicAimRVector;

                    Vector2 lAnalog = Vector2.zero;
                    Vector2 rAnalog = Vector2.zero;

                    bool lManualInput = false, rManualInput = false;
                    bool lPressed = false, rPressed = false;

                    // Binding a side to either axis of a stick makes that side analog: the whole
                    // stick is sampled and tested against the side's turn vector below; any other
                    // control counts as pressed while it is held.
                    switch (playerConfig.ClassicAimL)
                    {
                        case InputControlType.LeftStickX:
                        case InputControlType.LeftStickY:
                            lAnalog = new Vector2(device.LeftStick.X, device.LeftStick.Y);
                            lManualInput = true;
                            break;
                        case InputControlType.RightStickX:
                        case InputControlType.RightStickY:
                            lAnalog = new Vector2(device.RightStick.X, device.RightStick.Y);
                            lManualInput = true;
                            break;
                        default:
                            // lPressed already starts false, so the WasReleased branch changes
                            // nothing; a button side is pressed exactly while IsPressed holds.
                            if (device.GetControl(playerConfig.ClassicAimL).IsPressed)
                            {
                                lPressed = true;
                            }
                            else if (device.GetControl(playerConfig.ClassicAimL).WasReleased)
                            {
                                lPressed = false;
                            }
                            break;
                    }

                    switch (playerConfig.ClassicAimR)
                    {
                        case InputControlType.LeftStickX:
                        case InputControlType.LeftStickY:
                            rAnalog = new Vector2(device.LeftStick.X, device.LeftStick.Y);
                            rManualInput = true;
                            break;
                        case InputControlType.RightStickX:
                        case InputControlType.RightStickY:
                            rAnalog = new Vector2(device.RightStick.X, device.RightStick.Y);
                            rManualInput = true;
                            break;
                        default:
                            if (device.GetControl(playerConfig.ClassicAimR).IsPressed)
                            {
                                rPressed = true;
                            }
                            else if (device.GetControl(playerConfig.ClassicAimR).WasReleased)
                            {
                                rPressed = false;
                            }
                            break;
                    }

                    // For example, with ClassicAimLVector (-1, 0) bound to the left stick, a
                    // reading of (-0.3, 0.8) counts as left pressed because both x values are
                    // negative.
                    if (lManualInput)
                    {
                        lPressed = IsTurnVectorPressed(lVector, lAnalog);
                    }

                    if (rManualInput)
                    {
                        rPressed = IsTurnVectorPressed(rVector, rAnalog);
                    }

                    // Check presses...
                    if (lPressed)
                    {
                        if (HandleClassicAimLPressed != null) HandleClassicAimLPressed();
                    }
                    else if (!rPressed)
                    {
                        // This uses the same rule as the keyboard path: a side's release event
                        // fires only while neither side is pressed.
                        if (HandleClassicAimLReleased != null) HandleClassicAimLReleased();
                    }
                    if (rPressed)
                    {
                        if (HandleClassicAimRPressed != null) HandleClassicAimRPressed();
                    }
                    else if (!lPressed)
                    {
                        if (HandleClassicAimRReleased != null) HandleClassicAimRReleased();
                    }
                }

                //event action goes up if the modern stick has changed, either from [0, 0] to anything else, or vice-versa
                if(modernAim != lStick)
                {
                    // The whole vector is compared, so any stick movement raises the event, not
                    // only moves to or from zero; modernAim is updated even when nothing is
                    // listening.
                    if (OnModernAimChanged != null)
                    {
                        OnModernAimChanged(lStick);
                    }
                    modernAim = lStick;
                }
                
                //Now handle thruster...
                if(device.GetControl(playerConfig.Thrust).IsPressed)
                {
                    if(OnAction1IsPressed != null) OnAction1IsPressed();
                }
                //...and shooting.
                if(ShootingEnabled && device.GetControl(playerConfig.Shoot).WasPressed)
                {
                    if(OnAction3Pressed != null) OnAction3Pressed();
                }
            }

            //Thrusting OFF...
            if(device.GetControl(playerConfig.Thrust).WasReleased)
            {
                // This check is outside the inputEnabled test, so a held thrust can still end
                // after input is disabled.
                if(OnAction1Released != null) OnAction1Released();
            }
        }

        // Returns true for any real controller even when inputEnabled is false, so the keyboard is
        // never read as a second source for that player.
        return true;
    }

    /// <summary>
    /// Each axis is tested separately, and a matching sign on either x or y counts. A turn vector
    /// of (0, 1) with input (0.9, 0.2) is pressed through y, a zero component in the turn vector
    /// never matches, and any nonzero input counts because no dead zone is applied.
    /// </summary>
    private bool IsTurnVectorPressed(Vector2 turnVector, Vector2 inputVector)
    {
        bool lPressed = false;

        if (turnVector.x < 0 && inputVector.x < 0)
        {
            lPressed = true;
        }
        else if (turnVector.x > 0 && inputVector.x > 0)
        {
            lPressed = true;
        }
        if (turnVector.y < 0 && inputVector.y < 0)
        {
            lPressed = true;
        }
        else if (turnVector.y > 0 && inputVector.y > 0)
        {
            lPressed = true;
        }

        return lPressed;
    }

    
    /// <summary>
    /// Builds the pause menu and hands control of it to this player
    /// </summary>
    private void Pause()
    {
        // Without an object named Game, a pause press does nothing.
        GameObject game = GameObject.Find("Game");
        if (game != null)
        {
            ManageGameState gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();

            // Both submenus are built up front and pushed only when their option is chosen.
            Popup changeGameMode = Singleton<PopupManager>.Instance.CreateRadialPopup("ChangeGame", playerData.PlayerID, "GameChangePopup");
            Popup changeSector = Singleton<PopupManager>.Instance.CreateRadialPopup("ChangeSector", playerData.PlayerID, "SectorSelectPopup");


            OptionArg option1 = new OptionArg();
            option1.Name = "Option0";
            option1.MessageName = string.Empty;
            option1.MessageValue = string.Empty;
            option1.OnOptionSelect += popupManager.PopPopup;
            option1.Text = "resume";

            OptionArg option2 = new OptionArg();
            option2.Name = "Option1";
            // The aim toggle gets this player's config as an extra argument; it is left out of the
            // menu for keyboard players below.
            option2.Type = OptionArg.PopupOptionType.AimToggle;
            option2.MessageName = string.Empty;
            option2.MessageValue = string.Empty;
            option2.Text = "aim:";
            option2.additionalArgs = new object[] { playerConfig };

            OptionArg option3 = new OptionArg();
            option3.Name = "Option2";
            option3.MessageName = string.Empty;
            option3.MessageValue = string.Empty;
            option3.ChildPopup = changeGameMode;
            option3.OnPopupPushOptionSelect += popupManager.PushPopup;
            option3.Text = "change game";

            OptionArg option4 = new OptionArg();
            option4.Name = "Option3";
            option4.MessageName = string.Empty;
            option4.MessageValue = string.Empty;
            option4.ChildPopup = changeSector;
            option4.OnPopupPushOptionSelect += popupManager.PushPopup;
            option4.Text = "change sector";

            OptionArg option5 = new OptionArg();
            option5.Name = "Option4";
            option5.MessageName = "QuitToMenu";
            option5.MessageValue = string.Empty;
            option5.OnOptionSelect += popupManager.PopPopup;
            // Main menu pops the pause popup first and then quits through the game state, since
            // handlers run in the order they were added.
            option5.OnOptionSelect += gameState.QuitGame;
            option5.Text = "main menu";

            OptionArg[] options = null;
            // With sector unlocks and a controller the menu is resume, aim, change game, change
            // sector and main menu. Without unlocks, change sector is dropped, and with a keyboard
            // or no device, aim is dropped. For example, a keyboard player with no unlocks sees
            // resume, change game and main menu.
            if (Singleton<UnlockManager>.Instance.GetNumberOfSectorUnlocks() > 0)
            {
                if (device == null || device.DeviceClass == InputDeviceClass.Keyboard)
                {
                    options = new OptionArg[] { option1, option3, option4, option5 };
                }
                else
                {
                    options = new OptionArg[] { option1, option2, option3, option4, option5 };
                }
            }
            else
            {
                if (device == null || device.DeviceClass == InputDeviceClass.Keyboard)
                {
                    options = new OptionArg[] { option1, option3, option5 };
                }
                else
                {
                    options = new OptionArg[] { option1, option2, option3, option5 };
                }
            }

            //Create the default pause menu
            Popup pausePopup = popupManager.CreateBasicPopup("PausePopup", playerData.PlayerID, gameData.GetPlayerName(playerData.PlayerID) + " paused the game",
                options);

            pausePopup.PlayerSounds = playerSounds;

            //Tell the pause manager to listen to our input first
            pauseManager.RefreshControllingPlayer(playerData.PlayerID);
            popupManager.PushPopup(pausePopup);
        }
    }

    #region interface implementation
    
    /// <summary>
    /// Used so players can't shoot at the wincre
    /// </summary>
    public bool ShootingEnabled { get; set; }

    /// <summary>
    /// Player can no longer move. USE FOR TESTING ONLY!
    /// </summary>
    public bool Enabled 
    {
        set 
        {
            // Turning input off stops aim, thrust and shoot events, but not pause presses or
            // thrust releases.
            inputEnabled = value;
        }
    }
    #endregion
}
