using UnityEngine;
using InControl;

/// <summary>
/// A menu shown over the game ("InGameMenus/..." under Game: MatchIntro, MatchStart, MatchResults, MatchRecap,
/// PartyPrep, Unlock). Show activates it and brings its TransitionManager in (when it has one); FinishShowing
/// then raises OnMenuShown. While shown it waits for a playing player to press Select (waitForInput) and/or
/// for showDuration seconds, then hides: the transition goes out, FinishHiding deactivates it and raises OnMenuHidden.
/// </summary>
public class InGameMenu : MonoBehaviour {
	public delegate void InGameMenuAction();
	public InGameMenuAction OnMenuShown;
	public InGameMenuAction OnMenuHidden;

	private enum InGameMenuState { Hidden, Showing, Shown, Hiding }

	// Hide when a playing player presses Select
	[SerializeField]
	private bool waitForInput = true;
	// Presses are ignored for this long once shown, so a button pressed in play doesn't skip the menu
	[SerializeField]
	private float inputDelay = 0.5f;
	// Hide by itself this long after being shown (0: stay until input or Hide)
	[SerializeField]
	private float showDuration = 0f;
	// Left active in the scene so its contents wake with it, then hidden at Start until shown
	[SerializeField]
	private bool hideOnStart = false;

	private TransitionManager activeTransitionManager;
	private InGameMenuState state = InGameMenuState.Hidden;
	private float shownElapsed;

	protected virtual void Awake() {
		activeTransitionManager = GetComponent<TransitionManager>();
	}

	private void Start() {
		if (hideOnStart && state == InGameMenuState.Hidden) {
			gameObject.SetActive(false);
		}
	}

	private void Update() {
		if (state != InGameMenuState.Showing && state != InGameMenuState.Shown) {
			return;
		}
		if (Singleton<PauseManager>.Instance.Paused) {
			return;
		}

		if (state == InGameMenuState.Shown) {
			shownElapsed += Time.unscaledDeltaTime;
			if (showDuration > 0f && shownElapsed >= showDuration) {
				Hide();
				return;
			}
		}

		HandleInput();
	}

	public virtual void Show() {
		if (state == InGameMenuState.Showing || state == InGameMenuState.Shown) {
			return;
		}

		state = InGameMenuState.Showing;
		shownElapsed = 0f;
		gameObject.SetActive(true);

		if (activeTransitionManager != null) {
			activeTransitionManager.OnComplete -= FinishHiding;
			activeTransitionManager.OnComplete += FinishShowing;
			activeTransitionManager.StartEnter();
		} else {
			FinishShowing();
		}
	}

	public virtual void Hide() {
		if (state == InGameMenuState.Hidden || state == InGameMenuState.Hiding) {
			return;
		}

		state = InGameMenuState.Hiding;

		if (activeTransitionManager != null) {
			activeTransitionManager.OnComplete -= FinishShowing;
			activeTransitionManager.OnComplete += FinishHiding;
			activeTransitionManager.StartExit();
		} else {
			FinishHiding();
		}
	}

	// Polled every frame while the menu is showing or shown
	protected virtual void HandleInput() {
		if (!waitForInput || state != InGameMenuState.Shown || shownElapsed < inputDelay) {
			return;
		}

		for (int i = 0; i < Singleton<DeviceManager>.Instance.NumDevices; ++i) {
			if (!Singleton<GameData>.Instance.IsPlayerEnabled(i)) {
				continue;
			}

			InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);
			if (device == null) {
				continue;
			}

			InputControlType action = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Select);
			if (device.GetControl(action).WasPressed) {
				Hide();
				return;
			}
		}
	}

	protected virtual void FinishShowing() {
		if (activeTransitionManager != null) {
			activeTransitionManager.OnComplete -= FinishShowing;
		}
		if (state != InGameMenuState.Showing) {
			return;
		}

		state = InGameMenuState.Shown;
		shownElapsed = 0f;

		if (OnMenuShown != null) {
			OnMenuShown();
		}
	}

	protected virtual void FinishHiding() {
		if (activeTransitionManager != null) {
			activeTransitionManager.OnComplete -= FinishHiding;
		}
		if (state != InGameMenuState.Hiding) {
			return;
		}

		state = InGameMenuState.Hidden;
		gameObject.SetActive(false);

		if (OnMenuHidden != null) {
			OnMenuHidden();
		}
	}
}
