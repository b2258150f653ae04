/*
 * Coordinates the child Panels as one row. On a menu change it starts each panel's
 * TransitionToState in turn, spaced by transitionDelay, going left to right or right to left
 * depending on the state pair. After every panel has been started, the next "PanelTransitioned"
 * settles it in the new state. In the Panel state it reads left/right input from one claimed
 * controlling player to move focus with wraparound, and shuffles focus after an idle period. It
 * records the focused index to GameData when fave or game messages arrive. In the dormant state it
 * counts down to loading the lobby.
 */
using System.Collections;
using UnityEngine;
using InControl;

public class PanelManager : ListenerBehaviour {

	public delegate void PanelControllingPlayerAction(int controllingPlayer);
	/// <summary>
	/// Broadcasts the controlling player to every panel's UpdateControllingPlayer; OnEnable
	/// subscribes them.
	/// </summary>
	public PanelControllingPlayerAction OnNewControllingPlayer;

	[SerializeField] private MenuManager menuManager;

	private float idleElapsed;
	/// <summary>
	/// Shared timer: it spaces staggered panel transitions, and in IdleDormant counts toward
	/// "LoadLobby".
	/// </summary>
	[SerializeField] private float elapsed;

	/// <summary>
	/// X spacing between neighbouring panels' focus positions.
	/// </summary>
	[SerializeField] private float focusCoefficient	= 200f;
	/// <summary>
	/// Idle seconds in IdleActive before focus starts shuffling.
	/// </summary>
	[SerializeField] private float shuffleTime 		= 60f;
	/// <summary>
	/// In FestivalDemo, idle seconds after which a shuffling row sends "PopMenu".
	/// </summary>
	[SerializeField] private float maxIdleTime     	= 300f;
	[SerializeField] private float transitionDelay	= 0.08f;

	/// <summary>
	/// Last frame's horizontal input; focus moves only when it goes from zero to nonzero, so a held
	/// stick steps once.
	/// </summary>
	private float lastInputX;
	private float lastInputY;

	private Panel[] panels;

	private State state;
	private TransitionOrder order;

	private Panel.State currentPanelState					= Panel.State.Subtitle;
	private Panel.State nextPanelState						= Panel.State.Subtitle;

	private bool isDescendingTransition;
	private bool isLobbyTransition;
	private bool isShuffling;

	private int focusedPanel				= 0;
	/// <summary>
	/// Next panel to receive TransitionToState; any value outside the array means every panel has
	/// been started.
	/// </summary>
	private int transitioningPanel 			= -1;

	/// <summary>
	/// -1 means no player holds the panels; the first device giving input claims them.
	/// </summary>
	private int controllingPlayer			= -1;

	private DeviceManager deviceMgr;
	private int numDevices;

	/// <summary>
	/// True while the release coroutine has been started and not stopped.
	/// </summary>
	private bool relinquishingPlayer;

	private enum State {
		IdleDormant, IdleActive, Transitioning
	}

	private enum TransitionOrder {
		Ascending, Descending
	}

	private void Awake () {
		deviceMgr 	= Singleton<DeviceManager>.Instance;
		numDevices 	= deviceMgr.NumDevices;
		// Panel order follows the child hierarchy and defines the indices used for focus and
		// offsets.
		panels 		= GetComponentsInChildren<Panel>();
    }

    protected override void OnStart () {
		AssignUnfocusedXValues();

		base.OnStart();
	}

	/// <summary>
	/// Subscribing each panel's UpdateControllingPlayer to this manager's event lets one assignment
	/// reach every panel menu.
	/// </summary>
	protected override void OnEnable () {
		menuManager.OnMenuChanged += HandleMenuChange;

		for (int i = 0; i < panels.Length; i++) {
			panels[i].OnControllingPlayerChanged 	+= HandleControllingPlayerChanged;
			OnNewControllingPlayer 					+= panels[i].UpdateControllingPlayer;
		}

		base.OnEnable ();
	}

	protected override void OnDisable () {
		menuManager.OnMenuChanged -= HandleMenuChange;

		for (int i = 0; i < panels.Length; i++) {
			panels[i].OnControllingPlayerChanged 	-= HandleControllingPlayerChanged;
			OnNewControllingPlayer 					-= panels[i].UpdateControllingPlayer;
		}

		base.OnDisable ();
	}

	protected override void AddListeners () {
		listeners.Add(new Listener("PanelTransitioned", this.gameObject, "HandleMessage"));
		listeners.Add(new Listener("TransitionToLobby", this.gameObject, "HandleMessage"));
		listeners.Add(new Listener("EditFave", this.gameObject, "HandleMessage"));
		listeners.Add(new Listener("EraseFave", this.gameObject, "HandleMessage"));
		listeners.Add(new Listener("CreateFave", this.gameObject, "HandleMessage"));
        listeners.Add(new Listener("SaveFave", this.gameObject, "HandleMessage"));
        listeners.Add(new Listener("StartPresetGame", this.gameObject, "HandleIntMessage"));
        listeners.Add(new Listener("StartFaveGame", this.gameObject, "HandleIntMessage"));
    }

	public void HandleMessage (Message m) {
		GameObject source = m.MessageSource;

		if (m.MessageName == "PanelTransitioned") {
			// Messages arriving while panels are still being started are ignored.
			if (transitioningPanel < 0 || transitioningPanel >= panels.Length) {
				FinishTransition();
			}
		} else if (m.MessageName == "TransitionToLobby") {
			// Clears panel contexts and arms the lobby countdown, which runs once the manager is
			// IdleDormant.
			RefreshPanelContexts(string.Empty);
			isLobbyTransition = true;
		} else if (m.MessageName == "EditFave" || m.MessageName == "EraseFave" || m.MessageName == "CreateFave") {
			Singleton<GameData>.Instance.PanelSelected = focusedPanel;
        } else if (m.MessageName == "SaveFave") {
            Singleton<GameData>.Instance.PanelSelected = focusedPanel;

            // Tells listeners the save may complete, sending an empty string and zero.
            Messenger.SendToListeners(new IntMessage(this.gameObject, "FinishFaveSave", string.Empty, 0));
        }
    }

    public void HandleIntMessage(IntMessage m) {
        if (m.MessageName == "StartPresetGame" || m.MessageName == "StartFaveGame") {
            Singleton<GameData>.Instance.PanelSelected = focusedPanel;
        }
    }

    /// <summary>
    /// When the row is currently in Panel, contexts switch to the new menu before transitioning
    /// out. When the new menu uses Panel, they are refreshed again after the transition starts.
    /// RefreshPanels is hooked to the menu's TransitionManager so menus can be activated once that
    /// menu has animated in.
    /// </summary>
    private void HandleMenuChange (Menu menu) {
		if (menu != null) {
			var tm = menu.GetComponent<TransitionManager>();

			if (tm != null) {
				tm.OnSpecificComplete += RefreshPanels;
			}

			if (currentPanelState == Panel.State.Panel) {
				RefreshPanelContexts(menu.name);
			}

			TransitionToPanelState(menu.PanelState);

			if (menu.PanelState == Panel.State.Panel) {
				RefreshPanelContexts(menu.name);
			}
		}
	}

	// after "sliding in" to current level of menu, activate the menu of the current panel
	// other panels can't have their menu activated, due to the refeshing of the contexts (during the animation)
	// Used to bridge the short gap between previous panel's below and new panel above, and entire new menu animating in
	private void RefreshPanels(TransitionManager tm) {
		// One-shot handler: it unsubscribes itself because HandleMenuChange adds it again on every
		// change.
		tm.OnSpecificComplete -= RefreshPanels;

		switch (currentPanelState) {
			case Panel.State.Panel:
				// Every panel may now activate its menu, but only the focused one is activated
				// here.
				for (int i = 0; i < panels.Length; i++) {
					panels[i].CanActivatePanelMenu = true;

					if (focusedPanel == i) {
						panels[i].ActivatePanelMenu();
					}
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Nothing runs while paused, so timers and input freeze.
	/// </summary>
	private void Update () {
		if (Singleton<PauseManager>.Instance.Paused) {
			return;
		}

		switch (state) {
			case State.Transitioning:
				UpdateTransition();
				break;
			case State.IdleActive:
				HandleInput();

				// Any input resets the idle timer and ends a running shuffle.
				if (CheckForAnyInput()) {
					idleElapsed = 0f;

					if (isShuffling) {
						StopCoroutine("ShufflePanels");
						isShuffling = false;
					}
				} else {
					idleElapsed += Time.deltaTime;

					if (!isShuffling) {
						if (idleElapsed >= shuffleTime) {
							// ShufflePanels sets isShuffling itself on its first step.
							StartCoroutine("ShufflePanels");
						}
                    }
                    else if (Singleton<GameData>.Instance.GameType == C.GameType.FestivalDemo && idleElapsed >= maxIdleTime) {
                        idleElapsed = 0f;

                        StopCoroutine("ShufflePanels");
                        isShuffling = false;

                        Messenger.SendToListeners(new Message(this.gameObject, "PopMenu"));
                    }
				}

				break;
			case State.IdleDormant:
			default:
				if (isLobbyTransition) {
					elapsed += Time.deltaTime;

					// Counts from when FinishTransition reset elapsed to zero; the flag is cleared
					// so the lobby loads once.
					if (elapsed >= 2.660f) {
						Messenger.SendToListeners(new Message(this.gameObject, "LoadLobby"));
						isLobbyTransition = false;
					}
				}

				break;
		}
	}

	/// <summary>
	/// About every 3 seconds it advances focus as a right press would. Panels left of the focus are
	/// slid off by unfocusOffset. When focus wraps from the last panel to 0, the middle panels
	/// return to their focus positions because none is left of focus any more. In the opposite wrap
	/// they all slide off.
	/// </summary>
	private IEnumerator ShufflePanels() {
		isShuffling = true;

		var time = 0f;

		while (true) {
			var oldPanel = focusedPanel;

			IncrementFocusedPanel();

			bool movePanel = oldPanel < focusedPanel;

			panels[oldPanel].Unfocus(movePanel);
			panels[focusedPanel].Focus();

			if (oldPanel == panels.Length - 1 && focusedPanel == 0) {
				for (int i = 1; i < panels.Length - 1; i++) {
					panels[i].MoveToDefault();
				}
			} else if (oldPanel == 0 && focusedPanel == panels.Length - 1) {
				for (int i = 1; i < panels.Length - 1; i++) {
					panels[i].Unfocus(true);
				}
			}

			time = 0f;

			while (time <= 3f) {
				yield return null;

				time += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// elapsed is preset to transitionDelay, so the first panel starts on the next frame and the
	/// rest follow about one delay apart; with 4 descending panels and 0.08 s, panels 3, 2, 1, 0
	/// start near 0, 0.08, 0.16 and 0.24 s.
	/// </summary>
	private void UpdateTransition () {
		if (transitioningPanel < 0 || transitioningPanel >= panels.Length) {
			return;
		}

		elapsed += Time.deltaTime;

		if (elapsed >= transitionDelay) {
			elapsed = 0f;

			panels[transitioningPanel].TransitionToState(nextPanelState);

			if (isDescendingTransition) {
				transitioningPanel--;
			} else {
				transitioningPanel++;
			}
		}
	}

	/// <summary>
	/// Checks device slots 0 to 3 regardless of numDevices and skips empty ones; a held or new
	/// press of any button, Start or the d-pad, or a nonzero left stick, counts.
	/// </summary>
	private bool CheckForAnyInput () {
		for (int i = 0; i < 4; i++) {
			InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);

			if (device == null) {
				continue;
			}

			if (device.AnyButton.WasPressed
				|| device.AnyButton.IsPressed
				|| device.GetControl(InputControlType.Start).WasPressed
				|| device.GetControl(InputControlType.Start).IsPressed
				|| device.DPad.Up.IsPressed
				|| device.DPad.Up.WasPressed
				|| device.DPad.Right.IsPressed
				|| device.DPad.Right.WasPressed
				|| device.DPad.Left.IsPressed
				|| device.DPad.Left.WasPressed
				|| device.DPad.Down.IsPressed
				|| device.DPad.Down.WasPressed
				|| device.LeftStick.Vector != Vector2.zero) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// With no controlling player, the first device with nonzero x or y claims control. Focus
	/// changes only on a fresh horizontal press. Moving right slides the old panel left out of
	/// view, while moving left leaves it in place; for example, from focus 1 to 2, panel 1 slides,
	/// but from 2 to 1 panel 2 stays.
	/// </summary>
	private void HandleInput () {
		// Panel movement
		var inputX 	= 0f;
		var inputY 	= 0f;
		var index 	= controllingPlayer;

		if (index == -1) {
			for (int i = 0; i < numDevices; i++) {
				inputX = GetInputX(i);
				inputY = GetInputY(i);

				if (inputX != 0) {
					AssignNewControllingPlayer(i);

					index = i;

					break;
				} else if (inputY != 0) {
					AssignNewControllingPlayer(i);

					index = i;

					break;
				}
			}
		} else {
			inputX = GetInputX(index);
			inputY = GetInputY(index);
		}

		if (lastInputX == 0f && inputX != 0f) {
			int oldPanel 	= focusedPanel;

			bool movePanel 	= false;

			if (inputX > 0f) {
				IncrementFocusedPanel();
			} else if (inputX < 0f) {
				DecrementFocusedPanel();
			}

			movePanel = oldPanel < focusedPanel;

			panels[oldPanel].Unfocus(movePanel);
			panels[focusedPanel].Focus();

			if (oldPanel == panels.Length - 1 && focusedPanel == 0) {
				for (int i = 1; i < panels.Length - 1; i++) {
					panels[i].MoveToDefault();
				}
			} else if (oldPanel == 0 && focusedPanel == panels.Length - 1) {
				for (int i = 1; i < panels.Length - 1; i++) {
					panels[i].Unfocus(true);
				}
			}
		}

		lastInputX = inputX;
		lastInputY = inputY;

		// Handle if no input
		if (controllingPlayer != -1) {
			// Zero input from the controlling player starts a timed release; input before it ends
			// cancels it.
			if (lastInputX == 0f && lastInputY == 0f) {
				if (!relinquishingPlayer) {
					relinquishingPlayer = true;
					StartCoroutine("RelinquishControllingPlayer");
				}
			} else {
				if (relinquishingPlayer) {
					StopCoroutine("RelinquishControllingPlayer");
					relinquishingPlayer = false;
				}
			}
		}
	}

	/// <summary>
	/// Keyboards map menu left/right presses to -1 or 1. Pads use left stick x and fall back to the
	/// right stick; values at or under 0.5 in magnitude count as zero, so 0.4 gives 0 and 0.6 stays
	/// 0.6.
	/// </summary>
	private float GetInputX (int index) {
		float inputX = 0f;

		InputDevice device = deviceMgr.GetDevice(index);

		if (device.DeviceClass == InputDeviceClass.Keyboard) {
			var pcm 	= Singleton<PlayerConfigManager>.Instance;
			var actions = pcm.GetActionSet(index);

			if (actions.MenuLeft.WasPressed) {
				inputX = -1f;
			} else if (actions.MenuRight.WasPressed) {
				inputX = 1f;
			}
		} else {
			inputX = device.LeftStick.Vector.x;

			if (Mathf.Abs(inputX) <= 0.5f) {
				inputX = 0f;
			}

			if (inputX == 0f) {
				inputX = device.RightStick.Vector.x;

				if (Mathf.Abs(inputX) <= 0.5f) {
					inputX = 0f;
				}
			}
		}

		return inputX;
	}

	/// <summary>
	/// Same as GetInputX for the vertical axis, with up positive.
	/// </summary>
	private float GetInputY (int index) {
		float inputY = 0f;

		InputDevice device = deviceMgr.GetDevice(index);

		if (device.DeviceClass == InputDeviceClass.Keyboard) {
			var pcm 	= Singleton<PlayerConfigManager>.Instance;
			var actions = pcm.GetActionSet(index);

			if (actions.MenuUp.WasPressed) {
				inputY = 1f;
			} else if (actions.MenuDown.WasPressed) {
				inputY = -1f;
			}
		} else {
			inputY = device.LeftStick.Vector.y;

			if (Mathf.Abs(inputY) <= 0.5f) {
				inputY = 0f;
			}

			if (inputY == 0f) {
				inputY = device.RightStick.Vector.y;

				if (inputY != 0f && Mathf.Abs(inputY) <= 0.5f) {
					inputY = 0f;
				}
			}
		}

		return inputY;
	}

	private void AssignNewControllingPlayer (int index) {
		controllingPlayer = index;

		if (OnNewControllingPlayer != null) {
			OnNewControllingPlayer(controllingPlayer);
		}
	}

	/// <summary>
	/// After roughly 0.5 s of frames, control is released so any device can claim it.
	/// </summary>
	private IEnumerator RelinquishControllingPlayer () {
		var rcpDelay 	= 0.5f; // How long to wait with no input before relinquishing control of the panels

		float elapsed 	= 0f;

		while (elapsed < rcpDelay) {
			yield return null;

			elapsed += Time.deltaTime;
		}

		controllingPlayer = -1;
	}

	/// <summary>
	/// Both branches give (i - focusedPanel) × focusCoefficient: with 200 and focus 2, panels 0 to
	/// 3 get -400, -200, 0 and 200.
	/// </summary>
	private void AssignUnfocusedXValues () {
		for (int i = 0; i < panels.Length; i++) {
			if (i < focusedPanel) {
				var index = focusedPanel - 1 - i;

				panels[i].FocusOffsetX = -((index * focusCoefficient) + focusCoefficient);
			} else {
				panels[i].FocusOffsetX = (i - focusedPanel) * focusCoefficient;
			}
		}
	}

	/// <summary>
	/// Wraps past the last panel back to 0.
	/// </summary>
	private void IncrementFocusedPanel() {
		if (++focusedPanel == panels.Length) {
			focusedPanel = 0;
		}
	}

	/// <summary>
	/// Wraps below 0 to the last panel.
	/// </summary>
	private void DecrementFocusedPanel() {
		if (focusedPanel == 0) {
			focusedPanel = panels.Length;
		}

		focusedPanel--;
	}

	private void RefreshPanelContexts (string name) {
		for (int i = 0; i < panels.Length; i++) {
			panels[i].RefreshPanelContext(name);
		}
	}

	/// <summary>
	/// Presetting elapsed to transitionDelay makes the first panel start without waiting.
	/// </summary>
	private void TransitionToPanelState (Panel.State newPanelState) {
		nextPanelState 		= newPanelState;

		DetermineTransitionOrder();

		if (isDescendingTransition) {
			transitioningPanel = panels.Length - 1;
		} else {
			transitioningPanel = 0;
		}

		elapsed = transitionDelay;
		state 	= State.Transitioning;
	}

	/// <summary>
	/// Picks which end starts. Subtitle going to Hidden or Divider, any change from Panel, and
	/// Divider going to Hidden run from the last panel down. The other recognised pairs, including
	/// every change from Hidden, run from the first panel up.
	/// </summary>
	private void DetermineTransitionOrder () {
		switch (currentPanelState) {
			case Panel.State.Subtitle:
				switch (nextPanelState) {
					case Panel.State.Hidden:
					case Panel.State.Divider:
						isDescendingTransition = true;
						break;
					default:
						isDescendingTransition = false;
						break;
				}

				break;
			case Panel.State.Panel:
				isDescendingTransition = true;
				break;
			case Panel.State.Divider:
				switch (nextPanelState) {
					case Panel.State.Hidden:
						isDescendingTransition = true;
						break;
					default:
						isDescendingTransition = false;
						break;
				}

				break;
			case Panel.State.Hidden:
				isDescendingTransition = false;
				break;
			default:
				break;
		}
	}

	private void FinishTransition () {
		// Once settled, further "PanelTransitioned" messages change nothing.
		if (currentPanelState == nextPanelState && state != State.Transitioning) {
			return;
		}

		currentPanelState = nextPanelState;

		switch (currentPanelState) {
			case Panel.State.Panel:
				state = State.IdleActive;

				// Each panel is first sent home, then the focused one is focused. Panels left of
				// it are slid off with Unfocus(true), which replaces the home target; panels right
				// of it stay home.
				for (int i = 0; i < panels.Length; i++) {
					panels[i].MoveToDefault();

					if (i == focusedPanel) {
						panels[i].Focus();
					} else if (i < focusedPanel) {
						panels[i].Unfocus(true);
					} else if (i > focusedPanel) {
						panels[i].Unfocus(false);
					}
				}

				break;
			default:
				state 	= State.IdleDormant;

				if (isLobbyTransition) {
					// Starts the lobby countdown from zero.
					elapsed = 0f;
				}

				break;
		}
	}

	/// <summary>
	/// A change reported by a panel menu is rebroadcast to every panel.
	/// </summary>
	private void HandleControllingPlayerChanged (int newControllingPlayer) {
		controllingPlayer = newControllingPlayer;

		if (OnNewControllingPlayer != null) {
			OnNewControllingPlayer(controllingPlayer);
		}
	}
}
