/*
 * Runs the lobby quad for a single player id as a state machine. Once its entry transition
 * finishes it waits for the join button, then shows a name carousel; when a name is chosen it
 * registers the player in GameData, spawns them, fades their music in and enables the options
 * menu. Each frame it reloads the device and the button bindings, then routes input by state.
 * Keyboard devices are read through the action set and other devices through the mapped control
 * types. Back steps one state back, and from the waiting state it asks the Lobby to back out when
 * quitting is allowed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class PlayerQuad : MonoBehaviour {
	public delegate void QuadAction();
	/// <summary>
	/// Raised on a successful join, on opening the name carousel, on returning from joined to name
	/// select, on backing out of name select, and on entering and leaving options.
	/// </summary>
	public QuadAction OnPlayerJoined;
	public QuadAction OnPlayerChoosingName;
	public QuadAction OnPlayerLeftToChooseName;
	public QuadAction OnPlayerLeft;
	public QuadAction OnPlayerEnteredOptions;
	public QuadAction OnPlayerLeftOptions;

	[SerializeField]
	private int playerId = -1;
	[SerializeField]
	private AudioClip joinedMusic;
	[SerializeField]
	private AudioMixerGroup mixerGroup;
	private AudioSource musicSource;
	private FadeAudio musicFade;
	[SerializeField]
	private GenericPlayerSoundManager playerSounds;
	[SerializeField]
	private ControlTutorial controlTutorial;
	/// <summary>
	/// Cleared when the lobby timer reports that a name is being chosen, and set again when it
	/// reports the quit conditions are met; it gates TryQuit.
	/// </summary>
	private bool canQuit;

	private GameObject playerPrompt;
	private GameObject nameCarousel;
	private QuadPanel quadPanel;
	private QuadState state;
	private InControl.InputDevice device;
	private PlayerActions actionSet;

	/// <summary>
	/// These defaults are replaced in Start and again on every frame that has a device, using
	/// PlayerConfigManager.
	/// </summary>
	private InControl.InputControlType action1 = InControl.InputControlType.Action1;
	private InControl.InputControlType action2 = InControl.InputControlType.Action2;
	private InControl.InputControlType action4 = InControl.InputControlType.Action4;

	private GameObject player;
	/// <summary>
	/// Set by ShootToStart's lock-in and cleared 0.33 seconds after a back-out; while it is set,
	/// Back in the joined state does nothing.
	/// </summary>
	private bool lockedIn;
	private ShootToStart shootToStart;
	private PlayerOptionsMenu optionsMenu;
	private PlayerControlsMenu controlsMenu;
	private Transition transition;
	private LobbyTimer lobbyTimer;
	private OptionsBumper optionsBumper;

	private void Awake() {
		this.player = this.transform.FindChild("Player").gameObject;
		this.shootToStart = this.GetComponentInChildren<ShootToStart>();
		this.transition = this.GetComponent<Transition>();
		// The music starts playing from InitPlayerMusic at the end of Awake; FadeAudio fades it in
		// on join and out on leaving.
		this.musicSource = Singleton<AudioHelper>.Instance.AddAudio(this.gameObject, 1f, true, joinedMusic);
		this.musicSource.outputAudioMixerGroup = this.mixerGroup;
		this.musicFade = this.GetComponent<FadeAudio>();
		this.quadPanel = this.GetComponentInChildren<QuadPanel>();
		this.optionsBumper = this.GetComponentInChildren<OptionsBumper>();

		Transform optionsContainer = this.transform.FindChild("OptionsMenuContainer");
		if(optionsContainer != null) {
			this.optionsMenu = optionsContainer.GetComponentInChildren<PlayerOptionsMenu>();
		}

		Transform controlsContainer = this.transform.FindChild("ControlsMenuContainer");
		if(controlsContainer != null) {
			this.controlsMenu = controlsContainer.GetComponentInChildren<PlayerControlsMenu>();
		}

		// The LobbyTimer is looked up under the quad's grandparent, so the quad must sit two
		// levels below that object.
		this.lobbyTimer = FindHelper.FindComponentInChild<LobbyTimer>(this.transform.parent.parent, "LobbyTimer");

		// These must run after musicSource is created above and before OnEnable, which uses
		// nameCarousel.
		this.InitPlayerPrompt();
		this.InitNameCarousel();
		this.InitPlayerMusic();
	}

	private void Start() {
		this.canQuit = true;
		// Offscreen ignores all input until the Transition completes and AcceptInput moves to
		// WaitingToJoin.
		this.state = QuadState.Offscreen;
		this.device = Singleton<DeviceManager>.Instance.GetDevice(this.playerId);
		this.action1 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Select);
		this.action2 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Back);
		this.action4 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Menu2);

		// The options menu stays hidden until a name is chosen.
		this.optionsMenu.gameObject.SetActive(false);
		
		if(this.controlsMenu != null) {
			this.controlsMenu.gameObject.SetActive(false);
		}
	}

	private void OnEnable() {
		this.shootToStart.OnLockIn += this.HandleLockIn;
		this.shootToStart.OnBackOut += this.HandleBackOut;
		// AcceptInput removes itself, so only the first completed transition unlocks input.
		this.transition.OnComplete += this.AcceptInput;
		this.optionsBumper.OnButtonPress += this.ShowOptionsMenu;

		if(this.optionsMenu != null) {
			this.optionsMenu.OnMenuShown += this.HandleOptionsMenuShown;
			this.optionsMenu.OnMenuHidden += this.HandleOptionsMenuHidden;
			this.optionsMenu.OnPausePressed += this.ShowOptionsMenu;
		}

		if(this.controlsMenu != null) {
			this.controlsMenu.OnMenuHidden += this.HandleControlsMenuHidden;
		}

		NameCarousel carousel = this.nameCarousel.GetComponent<NameCarousel>();
		carousel.OnNameSelected += this.HandleNameSelected;

		this.lobbyTimer.OnChoosingName += this.HandleChoosingName;
		this.lobbyTimer.OnQuitConditionsMet += this.HandleQuitConditionsMet;

		this.quadPanel.GetComponent<MeshRenderer>().enabled = true;
	}

	private void OnDisable() {
		this.shootToStart.OnLockIn -= this.HandleLockIn;
		this.shootToStart.OnBackOut -= this.HandleBackOut;
		this.optionsMenu.OnMenuShown -= this.HandleOptionsMenuShown;
		this.optionsMenu.OnMenuHidden -= this.HandleOptionsMenuHidden;

		NameCarousel carousel = this.nameCarousel.GetComponent<NameCarousel>();
		carousel.OnNameSelected -= this.HandleNameSelected;

		this.lobbyTimer.OnChoosingName -= this.HandleChoosingName;
		this.lobbyTimer.OnQuitConditionsMet -= this.HandleQuitConditionsMet;
	}

	private void Update() {
		// Fetched each frame so that a device connecting or bindings changing take effect at once;
		// with no device, all input is skipped.
		this.device = Singleton<DeviceManager>.Instance.GetDevice(this.playerId);
		this.actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(this.playerId);

		if(this.device == null) {
			return;
		}

		this.action1 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Select);
		this.action2 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Back);
		this.action4 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Menu2);

		// Offscreen and Options have no input handler here; Options is left through the options
		// menu's hidden event.
		switch(this.state) {
			case QuadState.WaitingToJoin:
				this.HandleWaitingToJoinInput();
			break;
			case QuadState.SelectName:
				this.HandleSelectNameInput();
			break;
			case QuadState.Joined:
				this.HandleJoinedInput();
			break;
		}
	}

	private void AcceptInput(Transition t) {
		this.transition.OnComplete -= this.AcceptInput;
		this.state = QuadState.WaitingToJoin;
	}

	private void HandleLockIn() {
		this.lockedIn = true;
	}

	private void HandleBackOut() {
		this.StartCoroutine(this.ReleaseLock());
	}

	/// <summary>
	/// While options are open, the player object is hidden and ShootToStart ignores inputs so that
	/// menu presses do not lock in.
	/// </summary>
	private void HandleOptionsMenuShown() {
		this.player.SetActive(false);
		this.shootToStart.IgnoreInputs(true);

		if(this.OnPlayerEnteredOptions != null) {
			this.OnPlayerEnteredOptions();
		}
	}

	private void HandleOptionsMenuHidden() {
		this.player.SetActive(true);
		this.shootToStart.IgnoreInputs(false);

		if(this.OnPlayerLeftOptions != null) {
			this.OnPlayerLeftOptions();
		}

		// Closing options always returns to Joined, the only state the menu can be opened from.
		this.state = QuadState.Joined;
	}

	private void HandleControlsMenuHidden() {
		this.controlsMenu.gameObject.SetActive(false);
	}

	/// <summary>
	/// The counter only grows after the first yield, so the lock is released on the first frame at
	/// or past 0.33 seconds.
	/// </summary>
	private IEnumerator ReleaseLock() {
		float elapsed = 0f;
		float duration = 0.33f;

		while(elapsed < duration) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		this.lockedIn = false;
	}

	/// <summary>
	/// Requires a child named PlayerPrompt.
	/// </summary>
	private void InitPlayerPrompt() {
		Transform t = this.transform.FindChild("PlayerPrompt");

		if(t == null) {
			Debug.LogError("Missing PlayerPrompt");
		}

		this.playerPrompt = t.gameObject;		
	}

	private void InitNameCarousel() {
		Transform t = this.transform.FindChild("NameCarousel");

		if(t == null) {
			Debug.LogError("Missing NameCarousel");
		}

		this.nameCarousel = t.gameObject;
		NameCarousel carousel = this.nameCarousel.GetComponent<NameCarousel>();
		// Gives the carousel a reference back to this quad.
		carousel.Quad = this;
	}

	private void InitPlayerMusic() {
		this.musicSource.Play();
	}

	private void HandleWaitingToJoinInput() {
		if(this.device == null) {
			return;
		}

		// Keyboards are read through the action set; any other device class goes through the
		// control types mapped for Select and Back.
		if(this.device.DeviceClass == InControl.InputDeviceClass.Keyboard) {
			if(this.actionSet.Select.WasPressed) {
				this.StartChoosingName();
			} else if(this.actionSet.Back.WasPressed) {
				this.TryQuit();
			}
		} else if(this.device.GetControl(this.action1).WasPressed) {
			this.StartChoosingName();
		} else if(this.device.GetControl(action2).WasPressed) {
			this.TryQuit();
		}
	}

	/// <summary>
	/// Moves from WaitingToJoin to SelectName by swapping the prompt for the name carousel.
	/// </summary>
	private void StartChoosingName() {
		this.playerSounds.PlaySound(this.playerId);

		if(this.OnPlayerChoosingName != null) {
			this.OnPlayerChoosingName();
		}

		this.nameCarousel.SetActive(true);
		this.playerPrompt.SetActive(false);
		this.state = QuadState.SelectName;
	}

	/// <summary>
	/// Only plays the sound and backs the whole lobby out when the lobby timer currently allows
	/// quitting.
	/// </summary>
	private void TryQuit() {
		if(this.canQuit) {
			this.playerSounds.PlaySound(this.playerId);
			this.GetComponentInParent<Lobby>().BackOut();
		}
	}

	/// <summary>
	/// Reverses StartChoosingName and raises OnPlayerLeft.
	/// </summary>
	private void BackOutOfNameSelect() {
		this.playerSounds.PlaySound(this.playerId);
		this.nameCarousel.SetActive(false);
		this.playerPrompt.SetActive(true);
		this.state = QuadState.WaitingToJoin;

		if(this.OnPlayerLeft != null) {
			this.OnPlayerLeft();
		}
	}

	private void HandleSelectNameInput() {
		if(this.device == null) {
			return;
		}

		if(this.device.DeviceClass == InControl.InputDeviceClass.Keyboard) {
			if(this.actionSet.Back.WasPressed) {
				this.BackOutOfNameSelect();
			} 
		} else if(this.device.GetControl(action2).WasPressed) {
			this.BackOutOfNameSelect();
		}
	}

	/// <summary>
	/// Reverses HandleNameSelected: it shows the panel and carousel again, removes the player and
	/// their name from GameData, hides the player, fades the music out, and hides the tutorial and
	/// options menu.
	/// </summary>
	private void ReturnToNameSelect() {
		if(this.lockedIn) {
			return;
		}

		this.playerSounds.PlaySound(this.playerId);
		this.quadPanel.Show();
		this.nameCarousel.SetActive(true);
		this.playerPrompt.SetActive(false);

		Singleton<GameData>.Instance.RemovePlayer(this.playerId);
		Singleton<GameData>.Instance.RemovePlayerName(this.playerId);

		this.state = QuadState.SelectName;
		this.player.GetComponentInChildren<HidePlayer>().Hide();

		this.musicFade.StartFadeOut(this.name, false);
		this.controlTutorial.Hide();
		this.optionsMenu.gameObject.SetActive(false);

		if(this.OnPlayerLeftToChooseName != null) {
			this.OnPlayerLeftToChooseName();
		}
	}

	/// <summary>
	/// Input is ignored while the options menu is shown; Menu2 toggles the aim style only on
	/// devices that are not keyboards.
	/// </summary>
	private void HandleJoinedInput() {
		if(this.device == null) {
			return;
		}

		if(!this.optionsMenu.IsShown) {
			if(this.device.DeviceClass == InControl.InputDeviceClass.Keyboard) {
				if(this.actionSet.Back.WasPressed) {
					// back to select name
					this.ReturnToNameSelect();
				}
			} else if(this.device.GetControl(action2).WasPressed) {
				// back to select name
				this.ReturnToNameSelect();
			} else if(this.device.GetControl(this.action4).WasPressed) {
				PlayerConfig config = this.player.GetComponentInChildren<PlayerConfig>();
				config.ToggleAimStyle();
			}
		}
	}

	/// <summary>
	/// Called from outside when the lobby is left; it stops the player's input, shooting and thrust
	/// without changing the quad state.
	/// </summary>
	public void HandleLobbyExit() {
		this.controlTutorial.Hide();
		this.player.GetComponentInChildren<PlayerInput>().enabled = false;
		this.player.GetComponentInChildren<ShootBullet>().enabled = false;
		this.player.GetComponentInChildren<PlayerThrust>().StopThrust();
	}

	/// <summary>
	/// Raised by the carousel with the chosen name; it registers both the player and the name in
	/// GameData under playerId before spawning.
	/// </summary>
	private void HandleNameSelected(string newName) {
		this.quadPanel.Hide();
		this.nameCarousel.SetActive(false);
		this.state = QuadState.Joined;
		Singleton<GameData>.Instance.AddPlayer(this.playerId);
		Singleton<GameData>.Instance.AddPlayerName(this.playerId, newName);

		this.musicFade.StartFadeIn(this.name);
		this.player.GetComponentInChildren<PlayerSpawn>().Spawn();
		this.controlTutorial.Show();
		this.optionsMenu.gameObject.SetActive(true);

		if(this.OnPlayerJoined != null) {
			this.OnPlayerJoined();
		}
	}

	/// <summary>
	/// Options open only from Joined; in any other state, including when pause is pressed while
	/// options are already open, the bumper is untriggered instead.
	/// </summary>
	private void ShowOptionsMenu() {
		if(this.state == QuadState.Joined) {
			this.optionsMenu.Show();
			this.state = QuadState.Options;
		} else {
			this.optionsBumper.Untrigger();
		}
	}

	private void HandleChoosingName() {
		this.canQuit = false;
	}

	private void HandleQuitConditionsMet() {
		this.canQuit = true;
	}

	public int PlayerId {
		get { return this.playerId; }
	}

	/// <summary>
	/// Normal flow is Offscreen, WaitingToJoin, SelectName, Joined, and Options from Joined; Back
	/// moves from Joined to SelectName and from SelectName to WaitingToJoin.
	/// </summary>
	private enum QuadState {
		Offscreen,
		WaitingToJoin,
		SelectName,
		Joined,
		Options
	};
}
