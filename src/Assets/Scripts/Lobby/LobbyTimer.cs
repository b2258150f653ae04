/*
 * Counts players who have joined the lobby, who have locked in and who are in an options menu, and
 * runs a countdown Timer and a drumroll sound from those counts. Player quad and shoot-to-start
 * events change the counters, and each change calls RefreshTimerStatus. That method starts the
 * countdown only when at least two players are present, all have locked in and none is in options.
 * Starting fades the timer displays in, plays the drumroll and starts the Timer 1.16 s later; any
 * other state fades them out, stops the Timer and resets it once the fade has run.
 */
using UnityEngine;
using System.Collections;

public class LobbyTimer : MonoBehaviour {
	#region Actions
	public delegate void LobbyTimerAction();
	#endregion

	#region Events
	/// <summary>
	/// Raised each time a player starts choosing a name, after the timer has been stopped.
	/// </summary>
	public LobbyTimerAction OnChoosingName;
	public LobbyTimerAction OnQuitConditionsMet;
	#endregion

	#region Member Variables
	private int numPlayersLocked;
	private int numPlayers;
	/// <summary>
	/// Never set in Start, so it begins at the field default of 0.
	/// </summary>
	private int numPlayersInOptions;
	private Timer timer;
	[SerializeField]
	private Fade[] fadeScripts;

	private Transform quadContainer;
	private ShootToStart[] shootToStarts;
	private AudioSource audioSource;
	[SerializeField]
	private AudioClip drumrollClip;
	private FadeAudio audioFade;
	private PlayerQuad[] playerQuads;
	#endregion

	#region Initialization
	private void Awake() {
		timer = GetComponent<Timer>();
		// The scene must contain an object named "PlayerQuads"; if Find returns null, reading
		// transform throws before any events are wired.
		quadContainer = GameObject.Find("PlayerQuads").transform;
		shootToStarts = quadContainer.GetComponentsInChildren<ShootToStart>();
		audioSource = GetComponent<AudioSource>();
		// The drumroll is assigned once here, so every later Play plays it.
		audioSource.clip = drumrollClip;
		audioFade = GetComponent<FadeAudio>();
		playerQuads = FindHelper.FindComponentsInChildren<PlayerQuad>(quadContainer);
	}

	private void Start() {
		numPlayersLocked = 0;
		numPlayers = 0;
	}

	/// <summary>
	/// The arrays are filled in Awake, which Unity runs before the first OnEnable.
	/// </summary>
	private void OnEnable() {
		for(int i = 0; i < shootToStarts.Length; i++) {
			shootToStarts[i].OnLockIn += HandleLockIn;
			shootToStarts[i].OnBackOut += HandleBackOut;
		}

		for(int i = 0; i < playerQuads.Length; i++) {
			playerQuads[i].OnPlayerChoosingName += HandlePlayerChoosingName;
			playerQuads[i].OnPlayerLeftToChooseName += HandlePlayerLeftToChooseName;
			playerQuads[i].OnPlayerLeft += HandlePlayerLeft;
			playerQuads[i].OnPlayerEnteredOptions += HandleOptions;
			playerQuads[i].OnPlayerLeftOptions += HandleOptionsComplete;
		}
	}

	private void OnDisable() {
		for(int i = 0; i < shootToStarts.Length; i++) {
			shootToStarts[i].OnLockIn -= HandleLockIn;
			shootToStarts[i].OnBackOut -= HandleBackOut;
		}

		for(int i = 0; i < playerQuads.Length; i++) {
			playerQuads[i].OnPlayerChoosingName -= HandlePlayerChoosingName;
			playerQuads[i].OnPlayerLeftToChooseName -= HandlePlayerLeftToChooseName;
			playerQuads[i].OnPlayerLeft -= HandlePlayerLeft;
			playerQuads[i].OnPlayerEnteredOptions -= HandleOptions;
			playerQuads[i].OnPlayerLeftOptions -= HandleOptionsComplete;
		}


	}
	#endregion

	#region Update Loop
	/// <summary>
	/// Checked every frame in addition to RefreshTimerStatus: with 3 players and 2 locked, the
	/// Timer and drumroll are stopped on each frame.
	/// </summary>
	private void Update() {
		if(numPlayersLocked != numPlayers || numPlayersInOptions > 0) {
			timer.StopTimer();
			audioSource.Stop();
		}
	}
	#endregion

	#region Events
	private void HandleLockIn() {
		numPlayersLocked++;
		RefreshTimerStatus();
	}

	private void HandleBackOut() {
		numPlayersLocked--;
		RefreshTimerStatus();
	}

	private void HandleOptions() {
		numPlayersInOptions++;
		RefreshTimerStatus();
	}

	private void HandleOptionsComplete() {
		// The result is clamped so it cannot go below 0: a leave event at 0 gives -1, and Max
		// turns it back into 0.
		numPlayersInOptions = Mathf.Max(numPlayersInOptions -= 1, 0);
		RefreshTimerStatus();
	}
	#endregion

	#region Private Functions
	/// <summary>
	/// Example: 2 players, 2 locked, 0 in options starts the countdown; 1 player with 1 locked
	/// takes the else branch, because a single player cannot start. The IsRunning check keeps a
	/// countdown that is already running from being restarted.
	/// </summary>
	private void RefreshTimerStatus() {
		if(numPlayers > 1 && numPlayersLocked == numPlayers && numPlayersInOptions == 0) {
			if(!timer.IsRunning) {
				ShowTimers();
				audioSource.Play();
				audioFade.StartFadeIn("Drumroll");
				// Started by name so the StopCoroutine("StartTimer") below can cancel a delayed
				// start that is still pending.
				StartCoroutine("StartTimer");
			}
		} else {
			StopCoroutine("StartTimer");
			HideTimers();
			timer.StopTimer();
			StartCoroutine("ResetTimer");
		}
	}

	private IEnumerator StartTimer() {
		float elapsed = 0.0f;
		// Adds up frame deltaTime until at least 1.16 s have passed, then hands over to the Timer.
		while(elapsed < 1.16f) {
			yield return 0;
			elapsed += Time.deltaTime;
		}

		timer.StartTimer();
	}

	private void ShowTimers() {
		for(int i = 0; i < fadeScripts.Length; i++) {
			fadeScripts[i].easeType = Interpolate.EaseType.EaseInQuart;
			fadeScripts[i].TargetAlpha = 1.0f;
			fadeScripts[i].Activate();
		}
	}

	private void HideTimers() {
		for(int i = 0; i < fadeScripts.Length; i++) {
			fadeScripts[i].easeType = Interpolate.EaseType.EaseOutQuart;
			fadeScripts[i].TargetAlpha = 0.0f;
			fadeScripts[i].Activate();
		}
	}

	private IEnumerator ResetTimer() {
		float elapsed = 0.0f;
		// Waits for the hide fade, so the Timer is reset only after the displays have faded out;
		// fadeScripts must hold at least one entry.
		while(elapsed < fadeScripts[0].duration) {
			yield return 0;
			elapsed += Time.deltaTime;
		}

		timer.Reset();
	}

	private void HandlePlayerChoosingName() {
		// The player is counted before the refresh, so a newcomer who has not locked in stops an
		// armed countdown.
		numPlayers++;
		RefreshTimerStatus();
		timer.StopTimer();
		if(OnChoosingName != null) {
			OnChoosingName();
		}
	}

	private void HandlePlayerLeftToChooseName() {
		RefreshTimerStatus();
	}

	private void HandlePlayerLeft() {
		numPlayers--;
		RefreshTimerStatus();

		// Quit fires only once nobody is left and nobody is locked in.
		if(numPlayersLocked == 0 && numPlayers == 0 && OnQuitConditionsMet != null) {
			OnQuitConditionsMet();
		}
	}
	#endregion
}
