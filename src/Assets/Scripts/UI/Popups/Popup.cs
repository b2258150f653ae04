/*
 * Provides the base for popups that slide between an offscreen and an onscreen position with a
 * Move component and then take input from one player. Enter and Exit start the slide and play the
 * popup sound. HandleMoveFinished advances the state from Entering to OnScreen or from Exiting to
 * OffScreen, while the one-shot FinishEnter activates the popup and FinishExit hands it to
 * PopupManager for destruction. Subclasses implement HandleInput, which runs only while the popup
 * is active and on screen. Setting PlayerId looks up that player's device and Select and Back
 * controls, and colors the background and icon.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using InControl;

public abstract class Popup : ListenerBehaviour {

	public delegate void PopupAction();
	public PopupAction OnPopupEntered;

	public string prefab = string.Empty;

	/// <summary>
	/// Indexed by player id, so ids 0 through 3 each map to one icon animation.
	/// </summary>
	protected readonly string[] PlayerIcons = new string[4]
	{
		"PlayerIcon_Circle",
		"PlayerIcon_Triangle",
		"PlayerIcon_Diamond",
		"PlayerIcon_Star"
	};

	protected enum PopupState {
		OffScreen,
		Entering,
		OnScreen,
		Exiting
	}

	[SerializeField]
	private Vector2 offscreenPosition = new Vector2();
	[SerializeField]
	private Vector2 onscreenPosition = new Vector2();
	[SerializeField]
	private float transitionTime = 0.33f;

	protected int playerId = -1;

	protected InputDevice device;
	protected InputControlType action1 = InputControlType.Action1;
	protected InputControlType action2 = InputControlType.Action2;

	[SerializeField]
	protected tk2dSpriteAnimator icon;
	protected tk2dSprite background;

	/// <summary>
	/// Enter replaces this with Entering before any slide starts, while Awake already places the
	/// popup at offscreenPosition.
	/// </summary>
	protected PopupState state = PopupState.OnScreen;

	protected bool isActive;

	private Move moveScript;

	[SerializeField]
	private Interpolate.EaseType enterEaseType;
	[SerializeField]
	private Interpolate.EaseType exitEaseType;

	[SerializeField]
	private AudioMixerGroup mixerGroup;
	private AudioSource audioSource;

	protected GenericPlayerSoundManager playerSounds;

	protected virtual void Awake() {
		this.background = this.transform.FindChild("Background").gameObject.GetComponent<tk2dSprite>();
		this.moveScript = this.GetComponent<Move>();
		this.transform.localPosition = new Vector3(this.offscreenPosition.x, this.offscreenPosition.y, this.transform.localPosition.z);
		this.moveScript.duration = this.transitionTime;
		this.moveScript.PauseImmune = true;
		this.audioSource = this.GetComponent<AudioSource>();
		this.audioSource.outputAudioMixerGroup = this.mixerGroup;
	}

	protected virtual void OnEnable() {
		this.moveScript.OnMoveFinish += this.HandleMoveFinished;
	}

	protected virtual void OnDisable() {
		this.moveScript.OnMoveFinish -= this.HandleMoveFinished;
	}

	/// <summary>
	/// Registers no listeners; HandleMessage returns at once when the popup is inactive and
	/// otherwise does nothing.
	/// </summary>
	protected override void AddListeners() {
		
	}

	protected virtual void Update() {
		if (!this.isActive) {
			return;
		}

		switch (this.state) {
		case PopupState.OnScreen:
			this.HandleInput();
			break;
		default:
			break;
		}
	}

	protected abstract void HandleInput();

	/// <summary>
	/// Handler for any messages sent while this popup is active.
	/// </summary>
	/// <param name="m">The Message.</param>
	public void HandleMessage(Message m) {
		if (!this.isActive) {
			return;
		}
	}

	private void HandleMoveFinished() {
		switch (this.state) {
		case PopupState.Entering:
			this.state = PopupState.OnScreen;
			break;
		case PopupState.Exiting:
			this.state = PopupState.OffScreen;
			break;
		default:
			break;
		}
	}

	public virtual void Enter() {
		this.state = PopupState.Entering;
		this.moveScript.TargetPos = this.onscreenPosition;
		this.moveScript.EaseType = this.enterEaseType;
		this.moveScript.Activate();
		// Subscribed on each call and removed in FinishEnter, so only the finish of the enter
		// slide activates the popup.
		this.moveScript.OnMoveFinish += this.FinishEnter;
		this.audioSource.pitch = 1.1f;
		this.audioSource.Play();
	}

	protected virtual void FinishEnter() {
		this.moveScript.OnMoveFinish -= this.FinishEnter;
		this.Activate();
		if (this.OnPopupEntered != null) {
			this.OnPopupEntered();
		}
	}

	public virtual void Exit() {
		// Repeated calls during or after an exit are ignored, so the exit sound and the FinishExit
		// subscription happen once.
		if (this.state == PopupState.Exiting || this.state == PopupState.OffScreen) {
			return;
		}
		this.state = PopupState.Exiting;
		this.moveScript.TargetPos = this.offscreenPosition;
		this.moveScript.EaseType = this.exitEaseType;
		this.moveScript.Activate();
		this.moveScript.OnMoveFinish += this.FinishExit;
		this.audioSource.pitch = 1.0f;
		this.audioSource.PlayDelayed(0.16f);
	}

	protected virtual void FinishExit() {
		this.moveScript.OnMoveFinish -= this.FinishExit;
		// PopupManager destroys the popup there and activates the next one on its stack, or
		// unpauses when none is left.
		Singleton<PopupManager>.Instance.HandlePopupExit(this);
	}

	private void RefreshInputDevice() {
		this.device = Singleton<DeviceManager>.Instance.GetDevice(this.playerId);
		this.action1 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Select);
		this.action2 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Back);
	}

	protected virtual void RefreshBackgroundColor() {
		// Ids outside 0 to 3, such as the default -1, leave the background color unchanged.
		if (this.playerId < 0 || this.playerId >= 4) {
			return;
		}
		this.background.color = C.PlayerColors[this.playerId];
	}

	private void RefreshIcon() {
		if (this.playerId < 0 || this.playerId >= 4) {
			return;
		}
		this.icon.Play(this.PlayerIcons[this.playerId]);
	}

	/// <summary>
	/// Sets the player id.
	/// </summary>
	/// <value>The player id.</value>
	public virtual int PlayerId {
		get {
			return this.playerId;
		}
		// Each assignment rereads the device and the Select and Back controls, so set it again if
		// a player's device or mapping changes.
		set {
			this.playerId = value;
			this.RefreshInputDevice();
			this.RefreshBackgroundColor();
			this.RefreshIcon();
		}
	}

	public GenericPlayerSoundManager PlayerSounds {
		set {
			this.playerSounds = value;
		}
	}

	public virtual void Activate() {
		this.isActive = true;
	}

	public virtual void Deactivate() {
		this.isActive = false;
	}

	// Gets the InputDevice
	public InputDevice Device {
		// Null until PlayerId has been set.
		get {
			return this.device;
		}
	}

	// Gets the input control type for the second action
	public InputControlType Action2 {
		get {
			return this.action2;
		}
	}
}
