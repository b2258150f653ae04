/*
 * Shows and hides the standings panel in response to messages, bringing in the game divider and
 * match counter with it. Between hides and the next show, the TransitionManager is disabled and
 * the children are inactive. When the enter transitions finish it broadcasts AddPoints. When the
 * exit transitions finish it deactivates everything and broadcasts PlayerStandingsHidden.
 */
using UnityEngine;

public class PlayerStandings : ListenerBehaviour {

	private TransitionManager transition;
	private State state;
	private GameDivider gameDivider;
	private GameObject matchCounter;

	void Awake() {
		matchCounter = GameObject.Find("MatchCounter");
		gameDivider = FindObjectOfType<GameDivider>();
	}
	protected override void OnStart() {
		transition = GetComponent<TransitionManager>();
		transition.enabled = false;
		base.OnStart();
	}

	protected override void AddListeners() {
		listeners.Add(new Listener("ShowPlayerStandings", gameObject, "HandleMessage"));
		listeners.Add(new Listener("HidePlayerStandings", gameObject, "HandleMessage"));
		listeners.Add(new Listener("AllTransitionsComplete", gameObject, "HandleMessage"));
	}

	public void HandleMessage(Message m) {
		// Show and hide requests are accepted from any sender; only completion messages must come
		// from this object.
		if(m.MessageName == "ShowPlayerStandings") {
			for(int i = 0; i < transform.childCount; ++i) {
				transform.GetChild(i).gameObject.SetActive(true);
			}
			transition.enabled = true;
			transition.StartEnter();
			gameDivider.gameObject.SetActive(true);
			gameDivider.SendMessage("SetOnscreenScaleToSubtitle");
			gameDivider.SendMessage("StartEnter");
			matchCounter.SendMessage("StartEnter");
			state = State.Showing;
		}
		else if(m.MessageName == "HidePlayerStandings") {
			transition.StartExit();
			state = State.Hiding;
		}
		else if(m.MessageName == "AllTransitionsComplete" && m.MessageSource == gameObject) {
			switch(state) {
			case State.Showing:
				// Points are requested only after all enter transitions have finished.
				Messenger.SendToListeners(new Message(gameObject, "AddPoints", string.Empty));
				state = State.Shown;
				break;
			case State.Hiding:
				transition.enabled = false;
				for(int i = 0; i < transform.childCount; ++i) {
					transform.GetChild(i).gameObject.SetActive(false);
				}
				state = State.Hidden;
				Messenger.SendToListeners(new Message(gameObject, "PlayerStandingsHidden", string.Empty));
				break;
			default: break;
			}
		}
	}

	private enum State {
		Hidden,
		Showing,
		Shown,
		Hiding
	}
}
