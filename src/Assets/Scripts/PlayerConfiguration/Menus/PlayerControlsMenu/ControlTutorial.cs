/*
 * Shows a player's control layout: a modern or a classic panel, chosen by device and aim style,
 * with button icons that refresh when the player's bindings change. Awake finds children by fixed
 * names and sets every sprite and text mesh to sorting order 7. OnEnable subscribes to
 * PlayerConfig change events and applies the current aim style at once. Keyboard devices always
 * get the classic panel with the aim style labels hidden, and Update notices a change of device
 * class and restores the matching panel. thrustButton and shootButton point at the shown panel's
 * icons, so their handlers refresh only the visible ones.
 */
using UnityEngine;
using InControl;

public class ControlTutorial : MonoBehaviour {
	#region Member Variables
	private Transition transition;
	private AudioSource audioSource;
	[SerializeField]
	private PlayerConfig playerConfig;
	private Transform content;
	private GameObject modernControls;
	private GameObject classicControls;
	private GameObject aimStyleContainer;
	private tk2dTextMesh currentAimStyle;
	private tk2dTextMesh altAimStyle;

	/// <summary>
	/// Set only by ShowModernControls and ShowClassicControls to the shown panel's icons.
	/// </summary>
	private ButtonIcon thrustButton, shootButton;

	[SerializeField]
	private ButtonIcon modernAimButton;
	[SerializeField]
	private ButtonIcon turnLButton;
	[SerializeField]

	private ButtonIcon turnRButton;

	[SerializeField]
	private ButtonIcon switchAimButton;

	private ButtonIcon modernThrust;
	private ButtonIcon classicThrust;
	private ButtonIcon modernShoot;
	private ButtonIcon classicShoot;

	/// <summary>
	/// Stays -1 when no PlayerConfig is assigned, and Update then does nothing.
	/// </summary>
	private int playerId = -1;
	#endregion

	#region Initialization
	private void Awake() {
		transition = GetComponent<Transition>();
		audioSource = GetComponent<AudioSource>();
		content = transform.FindChild("Content");
		modernControls = content.FindChild("ModernControls").gameObject;
		classicControls = content.FindChild("ClassicControls").gameObject;
		aimStyleContainer = content.FindChild("AimStyle").gameObject;
		currentAimStyle = aimStyleContainer.transform.FindChild("CurrentAimStyle").GetComponent<tk2dTextMesh>();
		altAimStyle = aimStyleContainer.transform.FindChild("AltAimStyle").GetComponent<tk2dTextMesh>();
		// In both panels, child 0 holds the thrust icon and child 1 the shoot icon.
		modernThrust = FindHelper.FindComponentInChild<ButtonIcon>(modernControls.transform.GetChild(0), "ButtonImage");
		classicThrust = FindHelper.FindComponentInChild<ButtonIcon>(classicControls.transform.GetChild(0), "ButtonImage");
		modernShoot = FindHelper.FindComponentInChild<ButtonIcon>(modernControls.transform.GetChild(1), "ButtonImage");
		classicShoot = FindHelper.FindComponentInChild<ButtonIcon>(classicControls.transform.GetChild(1), "ButtonImage");

		tk2dSprite[] sprites = transform.GetComponentsInChildren<tk2dSprite>();
		for(int i = 0; i < sprites.Length; i++) {
			sprites[i].SortingOrder = 7;
		}

		tk2dTextMesh[] meshes = transform.GetComponentsInChildren<tk2dTextMesh>();
		for(int i = 0; i < meshes.Length; i++) {
			meshes[i].SortingOrder = 7;
		}

		if(playerConfig != null) {
			// The id is copied once here; changes to PlayerConfig.PlayerId later are not picked
			// up.
			playerId = playerConfig.PlayerId;
		}
	}

	private void OnEnable() {
		if(playerConfig != null) {
			playerConfig.OnAimStyleChanged += HandleAimStyleChanged;
			playerConfig.OnThrustChanged += HandleThrustChanged;
			playerConfig.OnShootChanged += HandleShootChanged;
			playerConfig.OnMenu2Changed += HandleMisc2Changed;
			playerConfig.OnModernAimChanged += HandleModernAimChanged;
			playerConfig.OnClassicAimLChanged += HandleClassicAimLChanged;
			// The button and vector versions of each classic aim binding refresh the same icon.
			playerConfig.OnClassicAimVectorLChanged += HandleClassicAimLChanged;
			playerConfig.OnClassicAimRChanged += HandleClassicAimRChanged;
			playerConfig.OnClassicAimVectorRChanged += HandleClassicAimRChanged;
			// Applies the current style at once instead of waiting for the first change event.
			HandleAimStyleChanged();
		}
	}

	private void OnDisable() {
		if(playerConfig != null) {
			playerConfig.OnAimStyleChanged -= HandleAimStyleChanged;
			playerConfig.OnThrustChanged -= HandleThrustChanged;
			playerConfig.OnShootChanged -= HandleShootChanged;
			playerConfig.OnMenu2Changed -= HandleMisc2Changed;
			playerConfig.OnModernAimChanged -= HandleModernAimChanged;
			playerConfig.OnClassicAimLChanged -= HandleClassicAimLChanged;
			playerConfig.OnClassicAimVectorLChanged -= HandleClassicAimLChanged;
			playerConfig.OnClassicAimRChanged -= HandleClassicAimRChanged;
			playerConfig.OnClassicAimVectorRChanged -= HandleClassicAimRChanged;
		}
	}
	#endregion

	#region Update Loop
	private void Update() {
		// Acts only when the device class changes, using the labels' active state as the marker. A
		// pad that becomes a keyboard hides the labels and shows the classic panel once.
		if(playerId != -1) {
			InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(playerId);
			if(device == null) { return; }
			if(device.DeviceClass == InputDeviceClass.Keyboard) {
				if(aimStyleContainer.activeInHierarchy) {
					aimStyleContainer.SetActive(false);
					ShowClassicControls();
				}
			} else {
				if(!aimStyleContainer.activeInHierarchy) {
					aimStyleContainer.SetActive(true);
					HandleAimStyleChanged();
				}
			}
		}
	}

	private void HandleAimStyleChanged() {
		InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(playerId);
		// With no device, the panels stay as they are; aim style values other than Modern and
		// Classic also leave them unchanged.
		if(device != null) {
			if(device.DeviceClass == InputDeviceClass.Keyboard) {
				ShowClassicControls();
			} else {
				switch(playerConfig.AimStyle) {
					case C.AimStyle.Modern:
					ShowModernControls();
					break;
					case C.AimStyle.Classic:
					ShowClassicControls();
					break;
				}
			}
		}
		
	}

	private void HandleThrustChanged() {
		// Refreshes whichever panel's thrust icon was assigned last.
		thrustButton.RefreshIcon();
	}

	private void HandleShootChanged() {
		shootButton.RefreshIcon();
	}

	private void HandleMisc2Changed() {
		switchAimButton.RefreshIcon();
	}

	private void HandleModernAimChanged() {
		modernAimButton.RefreshIcon();
	}

	private void HandleClassicAimLChanged() {
		turnLButton.RefreshIcon();
	}

	private void HandleClassicAimRChanged() {
		turnRButton.RefreshIcon();
	}
	#endregion

	#region Public Functions
	private void ShowModernControls() {
		classicControls.SetActive(false);
		modernControls.SetActive(true);
		currentAimStyle.text = "modern";
		altAimStyle.text = "classic";
		thrustButton = modernThrust;
		shootButton = modernShoot;
	}

	private void ShowClassicControls() {
		classicControls.SetActive(true);
		modernControls.SetActive(false);
		currentAimStyle.text = "classic";
		altAimStyle.text = "modern";
		thrustButton = classicThrust;
		shootButton = classicShoot;
	}

	public void Show() {
		// The panel is chosen before the enter transition, so it animates in with the right
		// content.
		HandleAimStyleChanged();
		transition.StartEnter();
	}

	public void Hide() {
		transition.StartExit();
	}
	#endregion
}
