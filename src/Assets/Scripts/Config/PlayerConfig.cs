/*
 * Holds one player's editable input bindings as a per-object copy of the shared
 * PlayerConfigManager cache. OnEnable pulls every value for playerId from the manager. After that,
 * each property setter stores the new value, writes the whole config back into the cache through
 * RefreshPlayerConfig, and raises the matching change event. RestoreDefaults hands the object to
 * the manager, which pushes defaults back in through the same setters while the restoringDefaults
 * flag holds back the write-back. The controller and keyboard bindings of one action share a
 * single event.
 */
using InControl;
using UnityEngine;


public class PlayerConfig : MonoBehaviour
{
    /// <summary>
    /// Carries no value, so a listener must read the property itself to learn the new binding.
    /// </summary>
    public delegate void PlayerConfigAction();
    /// <summary>
    /// Raised by the AimStyle setter and by RefreshAll. It is null when nothing is subscribed, and
    /// every caller checks for that before invoking.
    /// </summary>
    public PlayerConfigAction OnAimStyleChanged;
    /// <summary>
    /// Raised by both Thrust and KeyboardThrust, so a listener cannot tell from the event alone
    /// which of the two changed.
    /// </summary>
    public PlayerConfigAction OnThrustChanged;
    public PlayerConfigAction OnShootChanged;
    public PlayerConfigAction OnModernAimChanged;
    public PlayerConfigAction OnClassicAimLChanged;
    /// <summary>
    /// Raised only by the ClassicAimLVector setter, never by RefreshAll.
    /// </summary>
    public PlayerConfigAction OnClassicAimVectorLChanged;
    public PlayerConfigAction OnClassicAimRChanged;
    public PlayerConfigAction OnClassicAimVectorRChanged;
    public PlayerConfigAction OnSelectChanged;
    public PlayerConfigAction OnBackChanged;
    public PlayerConfigAction OnMenu1Changed;
    public PlayerConfigAction OnMenu2Changed;
    public PlayerConfigAction OnPauseChanged;

    /// <summary>
    /// Must be set to 0 through 3 before the object is enabled, because it indexes the manager's
    /// four-element cache array. The -1 default is not a valid index.
    /// </summary>
    [SerializeField]
    private int playerId = -1;
    private InputDevice device;
    private C.AimStyle aimStyle;
    /// <summary>
    /// Has only a getter, so it stays Classic for the object's lifetime.
    /// </summary>
    private C.AimStyle keyboardAimStyle = C.AimStyle.Classic;
    /// <summary>
    /// These initial values are overwritten by OnEnable and only matter before the first enable.
    /// </summary>
    private InputControlType thrust = InputControlType.Action1;
    private InputControlType shoot = InputControlType.Action3;
    private InputControlType modernAim = InputControlType.LeftStickX;
    private InputControlType classicAimL = InputControlType.LeftStickX;
    private InputControlType classicAimR = InputControlType.LeftStickX;
    private Vector2 classicAimLVector = Vector2.zero;
    private Vector2 classicAimRVector = Vector2.zero;
    private InputControlType select = InputControlType.Action1;
    private InputControlType back = InputControlType.Action2;
    private InputControlType menu1 = InputControlType.Action3;
    private InputControlType menu2 = InputControlType.Action4;
    private InputControlType pause = InputControlType.Start;
    /// <summary>
    /// Keyboard keys hold KeyCode.None until OnEnable copies them from the cache.
    /// </summary>
    private KeyCode keyboardThrust;
    private KeyCode keyboardShoot;
    private KeyCode keyboardClassicAimL;
    private KeyCode keyboardClassicAimR;
    private KeyCode keyboardSelect;
    private KeyCode keyboardBack;
    private KeyCode keyboardMenu1;
    private KeyCode keyboardMenu2;
    private KeyCode keyboardPause;
    private PlayerActions actionSet;
    private PlayerConfigManager configManager;

    /// <summary>
    /// True only while RestoreDefaults runs. While it is set, setters skip the write-back to the
    /// manager but still raise their events.
    /// </summary>
    private bool restoringDefaults;

    /// <summary>
    /// The manager is fetched here so it is ready when OnEnable runs, which Unity calls after Awake
    /// on the same object.
    /// </summary>
    private void Awake()
    {
        configManager = Singleton<PlayerConfigManager>.Instance;
    }

    /// <summary>
    /// Takes a fresh snapshot on each enable, so changes made to the cache while this object was
    /// disabled are picked up. Fields are assigned directly, bypassing the setters, so no events
    /// fire and nothing is written back.
    /// </summary>
    private void OnEnable()
    {
        aimStyle = configManager.GetAimStyle(playerId);
        thrust = configManager.GetInputControlType(playerId, C.InputActions.Thrust);
        shoot = configManager.GetInputControlType(playerId, C.InputActions.Shoot);
        modernAim = configManager.GetInputControlType(playerId, C.InputActions.ModernAim);
        classicAimL = configManager.GetInputControlType(playerId, C.InputActions.ClassicAimL);
        classicAimR = configManager.GetInputControlType(playerId, C.InputActions.ClassicAimR);
        classicAimLVector = configManager.GetClassicAimVectorL(playerId);
        classicAimRVector = configManager.GetClassicAimVectorR(playerId);
        select = configManager.GetInputControlType(playerId, C.InputActions.Select);
        back = configManager.GetInputControlType(playerId, C.InputActions.Back);
        menu1 = configManager.GetInputControlType(playerId, C.InputActions.Menu1);
        menu2 = configManager.GetInputControlType(playerId, C.InputActions.Menu2);
        pause = configManager.GetInputControlType(playerId, C.InputActions.Pause);
        // Keyboard keys come from a parallel array in the same cache, indexed by the same action
        // as the controller types above.
        keyboardThrust = configManager.GetKeyCode(playerId, C.InputActions.Thrust);
        keyboardShoot = configManager.GetKeyCode(playerId, C.InputActions.Shoot);
        keyboardClassicAimL = configManager.GetKeyCode(playerId, C.InputActions.ClassicAimL);
        keyboardClassicAimR = configManager.GetKeyCode(playerId, C.InputActions.ClassicAimR);
        keyboardSelect = configManager.GetKeyCode(playerId, C.InputActions.Select);
        keyboardBack = configManager.GetKeyCode(playerId, C.InputActions.Back);
        keyboardMenu1 = configManager.GetKeyCode(playerId, C.InputActions.Menu1);
        keyboardMenu2 = configManager.GetKeyCode(playerId, C.InputActions.Menu2);
        keyboardPause = configManager.GetKeyCode(playerId, C.InputActions.Pause);
        actionSet = configManager.GetActionSet(playerId);
    }

    /// <summary>
    /// Goes through the AimStyle property so the cache and listeners are updated. Any value other
    /// than Classic becomes Classic.
    /// </summary>
    public void ToggleAimStyle()
    {
        if (AimStyle == C.AimStyle.Classic)
        {
            AimStyle = C.AimStyle.Modern;
        }
        else
        {
            AimStyle = C.AimStyle.Classic;
        }
    }

    /// <summary>
    /// The flag stops each setter from calling RefreshPlayerConfig while the manager assigns
    /// defaults one by one. Without it, the first assignment (AimStyle) would copy this object's
    /// old Thrust, Shoot and other bindings back into the cache before the manager read them, and
    /// those defaults would be lost.
    /// </summary>
    public void RestoreDefaults()
    {
        restoringDefaults = true;
        configManager.RestoreDefaults(this);
        restoringDefaults = false;
    }

    /// <summary>
    /// Raises only the aim style, thrust, shoot and two classic-aim events. The modern aim, aim
    /// vector, select, back, menu and pause events are not raised here.
    /// </summary>
    public void RefreshAll()
    {
        if (OnAimStyleChanged != null)
        {
            OnAimStyleChanged();
        }
        if (OnThrustChanged != null)
        {
            OnThrustChanged();
        }
        if (OnShootChanged != null)
        {
            OnShootChanged();
        }
        if (OnClassicAimLChanged != null)
        {
            OnClassicAimLChanged();
        }
        if (OnClassicAimRChanged != null)
        {
            OnClassicAimRChanged();
        }
    }

    /// <summary>
    /// Read-only, so the object keeps its player slot, which the manager uses as a cache index.
    /// </summary>
    public int PlayerId
    {
        get { return playerId; }
    }

    /// <summary>
    /// Every writable binding property below follows the same order: store the value, write the
    /// whole config back to the cache unless defaults are being restored, then raise the event. The
    /// event fires even when the new value equals the old one.
    /// </summary>
    public C.AimStyle AimStyle
    {
        get { return aimStyle; }
        set
        {
            aimStyle = value;

            if (!restoringDefaults)
            {
                // Copies this object's bindings as a whole, not just the aim style, into the
                // manager's cache for playerId.
                configManager.RefreshPlayerConfig(this);
            }

            // Listeners run after the cache has been updated, so anything they read through the
            // manager already sees the new value.
            if (OnAimStyleChanged != null)
            {
                OnAimStyleChanged();
            }
        }
    }

    public InputControlType Thrust
    {
        get { return thrust; }
        set
        {
            thrust = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnThrustChanged != null)
            {
                OnThrustChanged();
            }
        }
    }

    public InputControlType Shoot
    {
        get { return shoot; }
        set
        {
            shoot = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnShootChanged != null)
            {
                OnShootChanged();
            }
        }
    }

    public InputControlType ModernAim
    {
        get { return modernAim; }
        set
        {
            modernAim = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnModernAimChanged != null)
            {
                OnModernAimChanged();
            }
        }
    }

    public InputControlType ClassicAimL
    {
        get { return classicAimL; }
        set
        {
            classicAimL = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnClassicAimLChanged != null)
            {
                OnClassicAimLChanged();
            }
        }
    }

    public InputControlType ClassicAimR
    {
        get { return classicAimR; }
        set
        {
            classicAimR = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnClassicAimRChanged != null)
            {
                OnClassicAimRChanged();
            }
        }
    }

    public Vector2 ClassicAimLVector
    {
        get { return classicAimLVector; }
        set
        {
            classicAimLVector = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnClassicAimVectorLChanged != null)
            {
                OnClassicAimVectorLChanged();
            }
        }
    }

    public Vector2 ClassicAimRVector
    {
        get { return classicAimRVector; }
        set
        {
            classicAimRVector = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnClassicAimVectorRChanged != null)
            {
                OnClassicAimVectorRChanged();
            }
        }
    }

    public InputControlType Select
    {
        get { return select; }
        set
        {
            select = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnSelectChanged != null)
            {
                OnSelectChanged();
            }
        }
    }

    public InputControlType Back
    {
        get { return back; }
        set
        {
            back = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnBackChanged != null)
            {
                OnBackChanged();
            }
        }
    }

    public InputControlType Menu1
    {
        get { return menu1; }
        set
        {
            menu1 = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnMenu1Changed != null)
            {
                OnMenu1Changed();
            }
        }
    }

    public InputControlType Menu2
    {
        get { return menu2; }
        set
        {
            menu2 = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnMenu2Changed != null)
            {
                OnMenu2Changed();
            }
        }
    }

    public InputControlType Pause
    {
        get { return pause; }
        set
        {
            pause = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnPauseChanged != null)
            {
                OnPauseChanged();
            }
        }
    }

    public C.AimStyle KeyboardAimStyle
    {
        get { return keyboardAimStyle; }
    }

    /// <summary>
    /// Keyboard bindings raise the same event as the controller binding of the same action and make
    /// the same RefreshPlayerConfig call.
    /// </summary>
    public KeyCode KeyboardThrust
    {
        get { return keyboardThrust; }
        set
        {
            keyboardThrust = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnThrustChanged != null)
            {
                OnThrustChanged();
            }
        }
    }

    public KeyCode KeyboardShoot
    {
        get { return keyboardShoot; }
        set
        {
            keyboardShoot = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnShootChanged != null)
            {
                OnShootChanged();
            }
        }
    }

    public KeyCode KeyboardClassicAimL
    {
        get { return keyboardClassicAimL; }
        set
        {
            keyboardClassicAimL = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnClassicAimLChanged != null)
            {
                OnClassicAimLChanged();
            }
        }
    }

    public KeyCode KeyboardClassicAimR
    {
        get { return keyboardClassicAimR; }
        set
        {
            keyboardClassicAimR = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnClassicAimRChanged != null)
            {
                OnClassicAimRChanged();
            }
        }
    }

    public KeyCode KeyboardSelect
    {
        get { return keyboardSelect; }
        set
        {
            keyboardSelect = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnSelectChanged != null)
            {
                OnSelectChanged();
            }
        }
    }

    public KeyCode KeyboardBack
    {
        get { return keyboardBack; }
        set
        {
            keyboardBack = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnBackChanged != null)
            {
                OnBackChanged();
            }
        }
    }

    public KeyCode KeyboardMenu1
    {
        get { return keyboardMenu1; }
        set
        {
            keyboardMenu1 = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnMenu1Changed != null)
            {
                OnMenu1Changed();
            }
        }
    }

    public KeyCode KeyboardMenu2
    {
        get { return keyboardMenu2; }
        set
        {
            keyboardMenu2 = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnMenu2Changed != null)
            {
                OnMenu2Changed();
            }
        }
    }

    public KeyCode KeyboardPause
    {
        get { return keyboardPause; }
        set
        {
            keyboardPause = value;

            if (!restoringDefaults)
            {
                configManager.RefreshPlayerConfig(this);
            }

            if (OnPauseChanged != null)
            {
                OnPauseChanged();
            }
        }
    }

    /// <summary>
    /// Plain accessor: assigning it neither writes to the manager nor raises any event.
    /// </summary>
    public PlayerActions ActionSet
    {
        get { return actionSet; }
        set { actionSet = value; }
    }
}
