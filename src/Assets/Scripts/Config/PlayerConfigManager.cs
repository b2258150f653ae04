/*
 * Keeps one binding cache for each of four player slots and keeps PlayerConfig objects in step
 * with those caches. Each PlayerConfigCache holds controller control types and keyboard keys in
 * arrays indexed by C.InputActions, plus per-player default keys and an InControl action set
 * limited to keyboard listening. The manager builds the caches in Awake, then adjusts the pause
 * and back buttons to the connected device's style on enable and after device changes. It serves
 * values to PlayerConfig.OnEnable through its getters. PlayerConfig setters write back through
 * RefreshPlayerConfig, and RestoreDefaults pushes defaults into a PlayerConfig.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InControl;


/// <summary>
/// Live bindings for one player slot, together with the private default values that RestoreDefaults
/// copies back into them.
/// </summary>
public class PlayerConfigCache
{
    public InputDevice device;
    public C.AimStyle aimStyle;
    /// <summary>
    /// Left classic aim starts at (-1, 0) and right at (1, 0), the same values RestoreDefaults
    /// copies back.
    /// </summary>
    public Vector2 classicAimVectorL = new Vector2(-1, 0);
    public Vector2 classicAimVectorR = new Vector2(1, 0);

    private C.AimStyle defaultAimStyle;
    private InputControlType defaultThrust = InputControlType.Action1;
    private InputControlType defaultShoot = InputControlType.Action3;
    private InputControlType defaultModernAim = InputControlType.LeftStickX;
    private InputControlType defaultClassicAimL = InputControlType.LeftStickX;
    private InputControlType defaultClassicAimR = InputControlType.LeftStickX;
    private Vector2 defaultClassicAimVectorL = new Vector2(-1, 0);
    private Vector2 defaultClassicAimVectorR = new Vector2(1, 0);
    private InputControlType defaultSelect = InputControlType.Action1;
    private InputControlType defaultBack = InputControlType.Action2;
    private InputControlType defaultMenu1 = InputControlType.Action3;
    private InputControlType defaultMenu2 = InputControlType.Action4;
    private InputControlType defaultPause = InputControlType.Start;
    /// <summary>
    /// Ten slots in this order: Thrust, Shoot, ModernAim, ClassicAimL, ClassicAimR, Select, Back,
    /// Menu1, Menu2, Pause. Lookups cast the action to int while RestoreDefaults writes literal
    /// positions, so this order must match the integer values of C.InputActions.
    /// </summary>
    public InputControlType[] inputControlTypes;
    private KeyCode defaultKeyboardThrust;
    private KeyCode defaultKeyboardShoot;
    private KeyCode defaultKeyboardClassicAimL;
    private KeyCode defaultKeyboardClassicAimR;
    private KeyCode defaultKeyboardSelect;
    private KeyCode defaultKeyboardBack;
    private KeyCode defaultKeyboardMenu1;
    private KeyCode defaultKeyboardMenu2;
    private KeyCode defaultKeyboardPause;
    /// <summary>
    /// Same ten-slot layout as inputControlTypes. Slot 2, ModernAim, is set to KeyCode.None at
    /// construction and on restore, because no key is assigned for it.
    /// </summary>
    public KeyCode[] keyCodes;
    public PlayerActions actionSet;

    /// <summary>
    /// InitKeyboardDefaults must run before keyCodes is built, because the array copies the default
    /// key fields at that moment. KeyCode is an enum value type, so later changes to those fields
    /// do not reach the array.
    /// </summary>
    public PlayerConfigCache(int playerId)
    {
        inputControlTypes = new InputControlType[]
        {
            defaultThrust,
            defaultShoot,
            defaultModernAim,
            defaultClassicAimL,
            defaultClassicAimR,
            defaultSelect,
            defaultBack,
            defaultMenu1,
            defaultMenu2,
            defaultPause
        };

        InitKeyboardDefaults(playerId);

        keyCodes = new KeyCode[]
        {
            defaultKeyboardThrust,
            defaultKeyboardShoot,
            KeyCode.None,
            defaultKeyboardClassicAimL,
            defaultKeyboardClassicAimR,
            defaultKeyboardSelect,
            defaultKeyboardBack,
            defaultKeyboardMenu1,
            defaultKeyboardMenu2,
            defaultKeyboardPause
        };

        // Slots 0 to 3 each get their own action set class.
        switch (playerId)
        {
            case 0:
                {
                    actionSet = new Player0Actions();
                    break;
                }
            case 1:
                {
                    actionSet = new Player1Actions();
                    break;
                }
            case 2:
                {
                    actionSet = new Player2Actions();
                    break;
                }
            case 3:
                {
                    actionSet = new Player3Actions();
                    break;
                }
            default:
                break;
        }
        // Rebinding listens for keyboard keys only and keeps one binding per action. It allows the
        // same key on two actions of this set and lets modifier keys be bound on their own.
        actionSet.ListenOptions.MaxAllowedBindings = 1;
        actionSet.ListenOptions.IncludeKeys = true;
        actionSet.ListenOptions.IncludeControllers = false;
        actionSet.ListenOptions.IncludeMouseButtons = false;
        actionSet.ListenOptions.AllowDuplicateBindingsPerSet = true;
        actionSet.ListenOptions.IncludeModifiersAsFirstClassKeys = true;
    }

    /// <summary>
    /// Player 0 uses W/A/D with E, player 1 T/F/H with Y, player 2 I/J/L with O, and player 3 the
    /// arrow keys with Slash. No key is shared between players, but within each player Select
    /// reuses the Shoot key. Any other id leaves every field at KeyCode.None.
    /// </summary>
    public void InitKeyboardDefaults(int playerId)
    {
        switch (playerId)
        {
            case 0:
                {
                    defaultKeyboardThrust = KeyCode.W;
                    defaultKeyboardShoot = KeyCode.E;
                    defaultKeyboardClassicAimL = KeyCode.A;
                    defaultKeyboardClassicAimR = KeyCode.D;
                    defaultKeyboardSelect = KeyCode.E;
                    defaultKeyboardBack = KeyCode.Q;
                    defaultKeyboardMenu1 = KeyCode.Z;
                    defaultKeyboardMenu2 = KeyCode.X;
                    defaultKeyboardPause = KeyCode.Escape;
                    break;
                }
            case 1:
                {
                    defaultKeyboardThrust = KeyCode.T;
                    defaultKeyboardShoot = KeyCode.Y;
                    defaultKeyboardClassicAimL = KeyCode.F;
                    defaultKeyboardClassicAimR = KeyCode.H;
                    defaultKeyboardSelect = KeyCode.Y;
                    defaultKeyboardBack = KeyCode.R;
                    defaultKeyboardMenu1 = KeyCode.C;
                    defaultKeyboardMenu2 = KeyCode.V;
                    defaultKeyboardPause = KeyCode.Alpha5;
                    break;
                }
            case 2:
                {
                    defaultKeyboardThrust = KeyCode.I;
                    defaultKeyboardShoot = KeyCode.O;
                    defaultKeyboardClassicAimL = KeyCode.J;
                    defaultKeyboardClassicAimR = KeyCode.L;
                    defaultKeyboardSelect = KeyCode.O;
                    defaultKeyboardBack = KeyCode.U;
                    defaultKeyboardMenu1 = KeyCode.N;
                    defaultKeyboardMenu2 = KeyCode.M;
                    defaultKeyboardPause = KeyCode.Alpha8;
                    break;
                }
            case 3:
                {
                    defaultKeyboardThrust = KeyCode.UpArrow;
                    defaultKeyboardShoot = KeyCode.Slash;
                    defaultKeyboardClassicAimL = KeyCode.LeftArrow;
                    defaultKeyboardClassicAimR = KeyCode.RightArrow;
                    defaultKeyboardSelect = KeyCode.Slash;
                    defaultKeyboardBack = KeyCode.Backspace;
                    defaultKeyboardMenu1 = KeyCode.Period;
                    defaultKeyboardMenu2 = KeyCode.Comma;
                    defaultKeyboardPause = KeyCode.Return;
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Rewrites aim style, aim vectors and both arrays in place, so any reference held to the
    /// arrays sees the defaults. The action set is left untouched.
    /// </summary>
    public void RestoreDefaults()
    {
        aimStyle = defaultAimStyle;
        classicAimVectorL = defaultClassicAimVectorL;
        classicAimVectorR = defaultClassicAimVectorR;

        inputControlTypes[0] = defaultThrust;
        inputControlTypes[1] = defaultShoot;
        inputControlTypes[2] = defaultModernAim;
        inputControlTypes[3] = defaultClassicAimL;
        inputControlTypes[4] = defaultClassicAimR;
        inputControlTypes[5] = defaultSelect;
        inputControlTypes[6] = defaultBack;
        inputControlTypes[7] = defaultMenu1;
        inputControlTypes[8] = defaultMenu2;
        inputControlTypes[9] = defaultPause;

        keyCodes[0] = defaultKeyboardThrust;
        keyCodes[1] = defaultKeyboardShoot;
        keyCodes[2] = KeyCode.None;
        keyCodes[3] = defaultKeyboardClassicAimL;
        keyCodes[4] = defaultKeyboardClassicAimR;
        keyCodes[5] = defaultKeyboardSelect;
        keyCodes[6] = defaultKeyboardBack;
        keyCodes[7] = defaultKeyboardMenu1;
        keyCodes[8] = defaultKeyboardMenu2;
        keyCodes[9] = defaultKeyboardPause;
    }
}

/// <summary>
/// Player ids are used directly as array indexes in every method, so callers must pass 0 to 3.
/// </summary>
public class PlayerConfigManager : Singleton<PlayerConfigManager>
{
    private PlayerConfigCache[] configCaches;

    private void Awake()
    {
        // Caches are built in Awake so OnEnable, which Unity runs after Awake, can remap them
        // straight away.
        configCaches = new PlayerConfigCache[4];
        for (int i = 0; i < configCaches.Length; ++i)
        {
            PlayerConfigCache config = new PlayerConfigCache(i);
            configCaches[i] = config;
        }
    }

    private void OnEnable()
    {
        DeviceManager.OnDeviceAdded += HandleDeviceChange;
        DeviceManager.OnDeviceRemoved += HandleDeviceChange;

        // Adjusts slots whose device is already connected. Slots with no device are skipped inside
        // the call.
        for (int i = 0; i < configCaches.Length; ++i)
        {
            MapConfigCacheAcrossDeviceStyles(i);
        }
    }

    private void OnDisable()
    {
        DeviceManager.OnDeviceAdded -= HandleDeviceChange;
        DeviceManager.OnDeviceRemoved -= HandleDeviceChange;
    }

    /// <summary>
    /// Events for index 4 or above are ignored because only four caches exist. The remap runs after
    /// a 0.066 second wait rather than immediately.
    /// </summary>
    private void HandleDeviceChange(int index)
    {
        if (index < configCaches.Length)
        {
            StartCoroutine(RefreshConfigAfterDelay(index, 0.066f));
        }
    }

    /// <summary>
    /// After the remap, pushes Pause and Back into every PlayerConfig found for that slot. Each
    /// setter writes the whole config back to the cache, so after config.Pause the cache briefly
    /// holds the config's old Back. The following config.Back assignment puts the remapped value
    /// back.
    /// </summary>
    private IEnumerator RefreshConfigAfterDelay(int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        MapConfigCacheAcrossDeviceStyles(index);

        // an enabled PlayerConfig took its controls from the cache before the device changed
        InputControlType[] mapped = configCaches[index].inputControlTypes;
        InputControlType pause = mapped[(int)C.InputActions.Pause], back = mapped[(int)C.InputActions.Back];
        foreach (PlayerConfig config in FindObjectsOfType<PlayerConfig>())
        {
            if (config.PlayerId == index)
            {
                config.Pause = pause;
                config.Back = back;
            }
        }
    }

    /// <summary>
    /// Swaps the generic and PlayStation 4 names for pause and back to suit the slot's device. For
    /// example, a default Start pause becomes Options when a PlayStation 4 style pad is present,
    /// and returns to Start for any other style. Only those exact bindings are swapped, so other
    /// choices are kept. Back changes only when it is Select or Share, which the default Action2 is
    /// not. A null device leaves the cache unchanged.
    /// </summary>
    private void MapConfigCacheAcrossDeviceStyles(int index)
    {
        InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(index);
        PlayerConfigCache cache = configCaches[index];
        if (device == null)
        {
            return;
        }

        InputDeviceStyle deviceStyle = device.DeviceStyle;
        switch (deviceStyle)
        {
            case InputDeviceStyle.PlayStation4:
                {
                    if (cache.inputControlTypes[(int)C.InputActions.Pause] == InputControlType.Start)
                    {
                        cache.inputControlTypes[(int)C.InputActions.Pause] = InputControlType.Options;
                    }
                    if (cache.inputControlTypes[(int)C.InputActions.Back] == InputControlType.Select)
                    {
                        cache.inputControlTypes[(int)C.InputActions.Back] = InputControlType.Share;
                    }
                    break;
                }
            default:
                {
                    if (cache.inputControlTypes[(int)C.InputActions.Pause] == InputControlType.Options)
                    {
                        cache.inputControlTypes[(int)C.InputActions.Pause] = InputControlType.Start;
                    }
                    if (cache.inputControlTypes[(int)C.InputActions.Back] == InputControlType.Share)
                    {
                        cache.inputControlTypes[(int)C.InputActions.Back] = InputControlType.Select;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Does nothing when the slot has no device. A keyboard slot resets its action set and keeps
    /// the cache's controller bindings and aim style, while any other device resets the cache
    /// itself. The remap then runs, so a PlayStation 4 pad gets Options for pause before values are
    /// pushed into config. Call this through PlayerConfig.RestoreDefaults, whose flag stops each
    /// setter from writing config's older values back mid-copy.
    /// </summary>
    public void RestoreDefaults(PlayerConfig config)
    {
        PlayerConfigCache cache = configCaches[config.PlayerId];
        InputDevice configDevice = Singleton<DeviceManager>.Instance.GetDevice(config.PlayerId);
        if (configDevice != null)
        {
            if (configDevice.DeviceClass == InputDeviceClass.Keyboard)
            {
                cache.actionSet.Reset();
            }
            else
            {
                cache.RestoreDefaults();
            }

            MapConfigCacheAcrossDeviceStyles(config.PlayerId);
            config.AimStyle = cache.aimStyle;
            config.ClassicAimLVector = cache.classicAimVectorL;
            config.ClassicAimRVector = cache.classicAimVectorR;
            config.Thrust = cache.inputControlTypes[(int)C.InputActions.Thrust];
            config.Shoot = cache.inputControlTypes[(int)C.InputActions.Shoot];
            config.ModernAim = cache.inputControlTypes[(int)C.InputActions.ModernAim];
            config.ClassicAimL = cache.inputControlTypes[(int)C.InputActions.ClassicAimL];
            config.ClassicAimR = cache.inputControlTypes[(int)C.InputActions.ClassicAimR];
            config.Select = cache.inputControlTypes[(int)C.InputActions.Select];
            config.Back = cache.inputControlTypes[(int)C.InputActions.Back];
            config.Menu1 = cache.inputControlTypes[(int)C.InputActions.Menu1];
            config.Menu2 = cache.inputControlTypes[(int)C.InputActions.Menu2];
            config.Pause = cache.inputControlTypes[(int)C.InputActions.Pause];
        }
    }

    /// <summary>
    /// Copies aim style, both aim vectors and the ten controller control types from config into its
    /// slot's cache. Key codes and the action set are left as they are.
    /// </summary>
    public void RefreshPlayerConfig(PlayerConfig config)
    {
        PlayerConfigCache cache = configCaches[config.PlayerId];
        cache.aimStyle = config.AimStyle;
        cache.classicAimVectorL = config.ClassicAimLVector;
        cache.classicAimVectorR = config.ClassicAimRVector;
        cache.inputControlTypes[(int)C.InputActions.Thrust] = config.Thrust;
        cache.inputControlTypes[(int)C.InputActions.Shoot] = config.Shoot;
        cache.inputControlTypes[(int)C.InputActions.ModernAim] = config.ModernAim;
        cache.inputControlTypes[(int)C.InputActions.ClassicAimL] = config.ClassicAimL;
        cache.inputControlTypes[(int)C.InputActions.ClassicAimR] = config.ClassicAimR;
        cache.inputControlTypes[(int)C.InputActions.Select] = config.Select;
        cache.inputControlTypes[(int)C.InputActions.Back] = config.Back;
        cache.inputControlTypes[(int)C.InputActions.Menu1] = config.Menu1;
        cache.inputControlTypes[(int)C.InputActions.Menu2] = config.Menu2;
        cache.inputControlTypes[(int)C.InputActions.Pause] = config.Pause;
    }

    /// <summary>
    /// Sets aim style to Modern in all four caches. PlayerConfig objects that are already enabled
    /// keep their own copy until they are enabled again.
    /// </summary>
    public void ResetPlayerConfigs()
    {
        for (int i = 0; i < 4; ++i)
        {
            configCaches[i].aimStyle = C.AimStyle.Modern;
        }
    }

    public C.AimStyle GetAimStyle(int playerId)
    {
        return configCaches[playerId].aimStyle;
    }

    public Vector2 GetClassicAimVectorL(int playerId)
    {
        return configCaches[playerId].classicAimVectorL;
    }

    public Vector2 GetClassicAimVectorR(int playerId)
    {
        return configCaches[playerId].classicAimVectorR;
    }

    /// <summary>
    /// The action is cast to its integer value to index the array, so it must be one of the ten
    /// actions in cache order.
    /// </summary>
    public InputControlType GetInputControlType(int playerId, C.InputActions action)
    {
        return configCaches[playerId].inputControlTypes[(int)action];
    }

    public PlayerActions GetActionSet(int playerId)
    {
        return configCaches[playerId].actionSet;
    }

    /// <summary>
    /// Maps an action to the matching member of the slot's action set. ModernAim and any unlisted
    /// value return null, so callers must check the result.
    /// </summary>
    public PlayerAction GetPlayerAction(int playerId, C.InputActions action)
    {
        PlayerActions actionSet = configCaches[playerId].actionSet;
        switch (action)
        {
            case C.InputActions.Thrust:
                {
                    return actionSet.Thrust;
                }
            case C.InputActions.Shoot:
                {
                    return actionSet.Shoot;
                }
            case C.InputActions.ClassicAimL:
                {
                    return actionSet.ClassicAimLeft;
                }
            case C.InputActions.ClassicAimR:
                {
                    return actionSet.ClassicAimRight;
                }
            case C.InputActions.Select:
                {
                    return actionSet.Select;
                }
            case C.InputActions.Back:
                {
                    return actionSet.Back;
                }
            case C.InputActions.Menu1:
                {
                    return actionSet.Menu1;
                }
            case C.InputActions.Menu2:
                {
                    return actionSet.Menu2;
                }
            case C.InputActions.Pause:
                {
                    return actionSet.Pause;
                }
            default:
                break;
        }

        return null;
    }

    /// <summary>
    /// Returns KeyCode.None for ModernAim unless that slot has been assigned another key.
    /// </summary>
    public KeyCode GetKeyCode(int playerId, C.InputActions action)
    {
        return configCaches[playerId].keyCodes[(int)action];
    }
}
