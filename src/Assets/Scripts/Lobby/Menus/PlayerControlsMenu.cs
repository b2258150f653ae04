/*
 * A per-player controls menu with three option grids (modern, classic and keyboard) that shows
 * only one of them, chosen by the player's device and aim style. RefreshBasedOnAimStyle activates
 * the chosen grid, moves the divider line and points menuOptions2D at it.
 * RefreshEventSubscriptions then attaches RestoreDefaults and ToggleAimStyle to the shown grid's
 * options and detaches them from the others, so the two calls are made together. Update reruns
 * them when the device switches to or from a keyboard. Input goes through base.Update only while
 * lockMenu is clear. LockMenu sets it, QueueUnlock clears it after a short delay, and the
 * nil-control counter keeps it set while any nil control is outstanding.
 */
using UnityEngine;
using System.Collections;

public class PlayerControlsMenu : QuadMenu {
	#region Constants
	/// <summary>
	/// Indices into the GetComponentsInChildren result, so the child grids must appear in hierarchy
	/// order modern, classic, keyboard.
	/// </summary>
	private const int ModernMenuOptions = 0;
	private const int ClassicMenuOptions = 1;
	private const int KeyboardMenuOptions = 2;
	/// <summary>
	/// Local Y of the divider line: -15 for either controller grid, 75 for the keyboard grid.
	/// </summary>
	private const float DividerDefaultY = -15.0f;
	private const float DividerKeyboardY = 75.0f;
	#endregion

	#region Member Variables
	[SerializeField]
	private PlayerConfig playerConfig;
	private MenuOptionManager2D classicMenuOptions;
	private MenuOptionManager2D modernMenuOptions;
	private MenuOptionManager2D keyboardMenuOptions;

	private bool lockMenu;
	/// <summary>
	/// Count of AddNilControl calls not yet matched by RemoveNilControl; UnlockMenu does nothing
	/// while it is above zero.
	/// </summary>
	private int numNilControls = 0;

	private RemapMenuOption[] modernRemapOptions;
	private RemapMenuOption[] keyboardRemapOptions;

	private ModernAimToggleMenuOption modernAimToggle;

	private Transform topDividerLine;
	#endregion

	#region Initialization
	protected override void Awake() {
		MenuOptionManager2D[] menus = GetComponentsInChildren<MenuOptionManager2D>();
		modernMenuOptions = menus[ModernMenuOptions];
		classicMenuOptions = menus[ClassicMenuOptions];
		keyboardMenuOptions = menus[KeyboardMenuOptions];
		modernRemapOptions = FindHelper.FindComponentsInChildren<RemapMenuOption>(modernMenuOptions.transform);
		keyboardRemapOptions = FindHelper.FindComponentsInChildren<RemapMenuOption>(keyboardMenuOptions.transform);
		// The modern grid's aim toggle is the child named "MenuOption5", which RestoreDefaults
		// resets.
		modernAimToggle = FindHelper.FindComponentInChild<ModernAimToggleMenuOption>(modernMenuOptions.transform, "MenuOption5");
		topDividerLine = FindHelper.FindChild(transform, "DividerLine");

		// The grids are looked up before the base Awake runs.
		base.Awake();
	}

	private void OnEnable() {
		C.AimStyle aimStyle = Singleton<PlayerConfigManager>.Instance.GetAimStyle(playerId);

		// The grid is chosen before subscribing, so the handlers go onto the grid that is actually
		// shown.
		RefreshBasedOnAimStyle();
		RefreshEventSubscriptions();
	}

	private void OnDisable() {
		// Detaches from all three grids whatever is shown; removing a handler that is not attached
		// leaves the delegate unchanged.
		modernMenuOptions.GetMenuOption(6, 1).OnSelect -= RestoreDefaults;
		modernMenuOptions.GetMenuOption(0, 0).OnSelect -= ToggleAimStyle;
		classicMenuOptions.GetMenuOption(6, 1).OnSelect -= RestoreDefaults;
		classicMenuOptions.GetMenuOption(0, 0).OnSelect -= ToggleAimStyle;
		keyboardMenuOptions.GetMenuOption(7, 1).OnSelect -= RestoreDefaults;
	}
	#endregion

	#region Update Loop
	/// <summary>
	/// While locked, base.Update is skipped, but the device check below still runs on every frame.
	/// </summary>
	protected override void Update() {
		if(!lockMenu) {
			base.Update();
		}
		
		device = Singleton<DeviceManager>.Instance.GetDevice(playerId);
		if(device != null) {
			if(device.DeviceClass == InControl.InputDeviceClass.Keyboard) {
				// A keyboard that is found while the keyboard grid is hidden switches the menu to
				// that grid once.
				if(!keyboardMenuOptions.gameObject.activeInHierarchy) {
					RefreshBasedOnAimStyle();
					RefreshEventSubscriptions();
				}
			} else {
				if(keyboardMenuOptions.gameObject.activeInHierarchy) {
					RefreshBasedOnAimStyle();
					// When leaving the keyboard, SetAimStyle restores the stored controller style
					// and also resubscribes the handlers.
					SetAimStyle(Singleton<PlayerConfigManager>.Instance.GetAimStyle(playerId));
				}
			}
		}
	}
	#endregion

	#region Public Functions
	public override void Show() {
		// The grid is picked before the base Show, so the right options are the ones shown.
		RefreshBasedOnAimStyle();
		base.Show();
	}
	#endregion

	#region Event Handling
	private void RestoreDefaults() {
		// Locks input, then detaches every handler so that no option can trigger these actions
		// while the menu is rebuilt.
		LockMenu();
		modernMenuOptions.GetMenuOption(6, 1).OnSelect -= RestoreDefaults;
		modernMenuOptions.GetMenuOption(0, 0).OnSelect -= ToggleAimStyle;
		classicMenuOptions.GetMenuOption(6, 1).OnSelect -= RestoreDefaults;
		classicMenuOptions.GetMenuOption(0, 0).OnSelect -= ToggleAimStyle;
		keyboardMenuOptions.GetMenuOption(7, 1).OnSelect -= RestoreDefaults;
		playerConfig.RestoreDefaults();
		RefreshBasedOnAimStyle();

		// Tested after the refresh, so a keyboard player takes the else branch, and only the remap
		// options are refreshed.
		if(!keyboardMenuOptions.gameObject.activeInHierarchy) {
			modernMenuOptions.GetComponent<TransitionManager>().ForceOnScreen();
			modernMenuOptions.Activate();
			// Puts the cursor back on the option at (6, 1), the one RefreshEventSubscriptions
			// wires to RestoreDefaults on the controller grids.
			modernMenuOptions.SnapCursorToOptions(modernMenuOptions.GetMenuOption(6, 1));
			RefreshEventSubscriptions();
			for(int i = 0; i < modernRemapOptions.Length; i++) {
				modernRemapOptions[i].ForceRefresh();
			}
			modernAimToggle.Reset();
		} else {
			RefreshEventSubscriptions();
			for(int i = 0; i < keyboardRemapOptions.Length; i++) {
				keyboardRemapOptions[i].ForceRefresh();
			}
		}

		// Starts QueueUnlock directly instead of UnlockMenu, so the nil-control count is not
		// checked here.
		StartCoroutine("QueueUnlock");
	}

	private void ToggleAimStyle() {
		// Reads the stored style. Modern becomes Classic, and any other value becomes Modern.
		C.AimStyle currAimStyle = Singleton<PlayerConfigManager>.Instance.GetAimStyle(playerId);

		if(currAimStyle == C.AimStyle.Modern) {
			currAimStyle = C.AimStyle.Classic;
		} else {
			currAimStyle = C.AimStyle.Modern;
		}

		SetAimStyle(currAimStyle);
	}

	private void SetAimStyle(C.AimStyle aimStyle) {
		// The style is written to playerConfig before the refresh; RefreshBasedOnAimStyle itself
		// reads the style from PlayerConfigManager.
		playerConfig.AimStyle = aimStyle;
		switch(aimStyle) {
			case C.AimStyle.Modern:
			RefreshBasedOnAimStyle();
			modernMenuOptions.GetComponent<TransitionManager>().ForceOnScreen();
			modernMenuOptions.Activate();
			break;
			case C.AimStyle.Classic:
			RefreshBasedOnAimStyle();
			classicMenuOptions.GetComponent<TransitionManager>().ForceOnScreen();
			classicMenuOptions.Activate();
			break;
		}

		// Runs for every value, including ones the switch does not handle.
		RefreshEventSubscriptions();
	}

	private void RefreshBasedOnAimStyle() {
		// Defaults to Classic, so a keyboard always takes the Classic case and then the keyboard
		// branch. A null device counts as a controller.
		C.AimStyle aimStyle = C.AimStyle.Classic;
		device = Singleton<DeviceManager>.Instance.GetDevice(playerId);
		bool isKeyboard = false;
		if(device != null && device.DeviceClass == InControl.InputDeviceClass.Keyboard) {
			isKeyboard = true;
		}

		if(!isKeyboard) {
			aimStyle = Singleton<PlayerConfigManager>.Instance.GetAimStyle(playerId);
		}

		// Example: a keyboard shows the keyboard grid with the divider at Y 75, and a gamepad set
		// to Modern shows the modern grid with the divider at Y -15.
		switch(aimStyle) {
			case C.AimStyle.Modern:
			modernMenuOptions.gameObject.SetActive(true);
			classicMenuOptions.gameObject.SetActive(false);
			keyboardMenuOptions.gameObject.SetActive(false);
			topDividerLine.localPosition = new Vector3(topDividerLine.localPosition.x, DividerDefaultY, topDividerLine.localPosition.z);
			menuOptions2D = modernMenuOptions;
			break;
			case C.AimStyle.Classic:
			if(isKeyboard) {
				modernMenuOptions.gameObject.SetActive(false);
				classicMenuOptions.gameObject.SetActive(false);
				keyboardMenuOptions.gameObject.SetActive(true);
				topDividerLine.localPosition = new Vector3(topDividerLine.localPosition.x, DividerKeyboardY, topDividerLine.localPosition.z);
				menuOptions2D = keyboardMenuOptions;
			} else {
				modernMenuOptions.gameObject.SetActive(false);
				classicMenuOptions.gameObject.SetActive(true);
				keyboardMenuOptions.gameObject.SetActive(false);
				topDividerLine.localPosition = new Vector3(topDividerLine.localPosition.x, DividerDefaultY, topDividerLine.localPosition.z);
				menuOptions2D = classicMenuOptions;
			}
			break;
		}
	}

	private void RefreshEventSubscriptions() {
		// Uses the same device and style rule as RefreshBasedOnAimStyle, so the handlers follow
		// the grid it shows.
		C.AimStyle aimStyle = C.AimStyle.Classic;
		device = Singleton<DeviceManager>.Instance.GetDevice(playerId);
		bool isKeyboard = false;
		if(device != null && device.DeviceClass == InControl.InputDeviceClass.Keyboard) {
			isKeyboard = true;
		}

		if(!isKeyboard) {
			aimStyle = Singleton<PlayerConfigManager>.Instance.GetAimStyle(playerId);
		}

		switch(aimStyle) {
			case C.AimStyle.Classic:
			if(isKeyboard) {
				modernMenuOptions.GetMenuOption(6, 1).OnSelect -= RestoreDefaults;
				modernMenuOptions.GetMenuOption(0, 0).OnSelect -= ToggleAimStyle;
				classicMenuOptions.GetMenuOption(6, 1).OnSelect -= RestoreDefaults;
				classicMenuOptions.GetMenuOption(0, 0).OnSelect -= ToggleAimStyle;
				keyboardMenuOptions.GetMenuOption(7, 1).OnSelect += RestoreDefaults;
			} else {
				modernMenuOptions.GetMenuOption(6, 1).OnSelect -= RestoreDefaults;
				modernMenuOptions.GetMenuOption(0, 0).OnSelect -= ToggleAimStyle;
				classicMenuOptions.GetMenuOption(6, 1).OnSelect += RestoreDefaults;
				classicMenuOptions.GetMenuOption(0, 0).OnSelect += ToggleAimStyle;
				keyboardMenuOptions.GetMenuOption(7, 1).OnSelect -= RestoreDefaults;
			}
			break;
			// Covers Modern: the modern grid's restore and toggle options are attached, and all
			// others are detached.
			default:
			modernMenuOptions.GetMenuOption(6, 1).OnSelect += RestoreDefaults;
			modernMenuOptions.GetMenuOption(0, 0).OnSelect += ToggleAimStyle;
			classicMenuOptions.GetMenuOption(6, 1).OnSelect -= RestoreDefaults;
			classicMenuOptions.GetMenuOption(0, 0).OnSelect -= ToggleAimStyle;
			keyboardMenuOptions.GetMenuOption(7, 1).OnSelect -= RestoreDefaults;
			break;
		}
	}
	#endregion

	#region Locks
	public void LockMenu() {
		// Cancels any pending unlock so it cannot clear the lock set here.
		StopCoroutine("QueueUnlock");
		lockMenu = true;
	}

	public void UnlockMenu() {
		if(numNilControls == 0) {
			StartCoroutine("QueueUnlock");
		}
	}

	/// <summary>
	/// Yields first and adds deltaTime after each frame, so base.Update resumes only after at least
	/// one frame and 0.016 s.
	/// </summary>
	private IEnumerator QueueUnlock() {
		float elapsed = 0.0f;
		while(elapsed < 0.016f) {
			yield return 0;
			elapsed += Time.deltaTime;
		}
		lockMenu = false;
	}

	public void AddNilControl() {
		// The post-increment compares the old count, so only the 0 to 1 step locks: two calls
		// leave the count at 2 with one LockMenu.
		if(numNilControls++ == 0) {
			LockMenu();
		}
	}

	public void RemoveNilControl() {
		// The pre-decrement with clamp unlocks only on reaching zero: 2 to 1 keeps the lock, 1 to
		// 0 queues the unlock, and extra calls stay at 0.
		if(--numNilControls <= 0) {
			numNilControls = 0;
			UnlockMenu();
		}
	}
	#endregion

	#region Public Functions
	/// <summary>
	/// Forwards to whichever grid RefreshBasedOnAimStyle last chose, if one has been chosen.
	/// </summary>
	public void MoveCursorToOption(MenuOption menuOption) {
		if(menuOptions2D != null) {
			menuOptions2D.MoveCursorToOption(menuOption);
		}
	}
	#endregion
}
