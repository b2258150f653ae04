/*
 * Runs the ready-up screen as a four-state machine driven by messages. ShowReadyUp activates the
 * children, starts the entry transition and resets the counters. When this object's transitions
 * complete, it broadcasts ReadyUpShown and enters Shown, where Update waits until every player is
 * either ready or dropped out. HideReadyUp asks the ships to rotate. Once one ShipRotated per
 * player has arrived, the exit transition runs, after which the children are deactivated and the
 * state returns to Hidden.
 */
using UnityEngine;

public class ReadyUp : ListenerBehaviour
{
	private enum State
	{
		Hidden,
		Showing,
		Shown,
		Hiding,
	}
	
	private TransitionManager transition;
	
	private int numPlayers;
	private int numReadyPlayers;
	private int numDropOuts;
	private int numShipsRotated;

	private State state;

	public ReadyUp()
	{
	}

	protected override void OnStart()
	{
		transition = GetComponent<TransitionManager>();
		// Stays disabled until ShowReadyUp turns it on.
		transition.enabled = false;
		
		base.OnStart();
	}
	
	void Update()
	{
		if (state != State.Shown)
		{
			return;
		}
		
		// With 4 players, 3 ready plus 1 dropout gives 4 and starts the next match. 3 dropouts
		// meets the inner threshold of 4 - 1 and returns to the main menu instead.
		if (numReadyPlayers + numDropOuts >= numPlayers)
		{
			if (numDropOuts >= numPlayers - 1)
			{
				Messenger.SendToListeners(new Message(gameObject, "ReturnToMainMenu", string.Empty));
			}
			else
			{
				Messenger.SendToListeners(new Message(gameObject, "StartNextMatch", string.Empty));
			}
			
			// Both counters are set to -1, so their sum of -2 stays below numPlayers on later
			// frames and the message is not sent again.
			numReadyPlayers = -1;
			numDropOuts = -1;
		}
	}

	protected override void AddListeners()
	{
		listeners.Add(new Listener("ShowReadyUp", gameObject, "HandleMessage"));
		listeners.Add(new Listener("HideReadyUp", gameObject, "HandleMessage"));
		listeners.Add(new Listener("PlayerReady", gameObject, "HandleMessage"));
		listeners.Add(new Listener("PlayerIdle", gameObject, "HandleMessage"));
		listeners.Add(new Listener("PlayerDropOut", gameObject, "HandleMessage"));
		listeners.Add(new Listener("PlayerRejoin", gameObject, "HandleMessage"));
		listeners.Add(new Listener("ShipRotated", gameObject, "HandleMessage"));
		listeners.Add(new Listener("AllTransitionsComplete", gameObject, "HandleMessage"));
	}

	public void HandleMessage(Message m)
	{
		if (m.MessageName == "ShowReadyUp")
		{
			for (int i = 0; i < transform.childCount; ++i)
			{
				transform.GetChild(i).gameObject.SetActive(true);
			}
			
			transition.enabled = true;
			transition.StartEnter();
			
			numPlayers = Singleton<GameData>.Instance.NumPlayers;
			numReadyPlayers = 0;
			numDropOuts = 0;
			numShipsRotated = 0;
			
			state = State.Showing;
		}
		else if (m.MessageName == "HideReadyUp")
		{
			Messenger.SendToListeners(new Message(gameObject, "RotateReadyShips", string.Empty));
			state = State.Hiding;
		}
		else if (m.MessageName == "AllTransitionsComplete")
		{
			// Other objects broadcast the same message, so only transitions coming from this
			// object change the state.
			if (m.MessageSource == gameObject)
			{
				switch (state)
				{
				case State.Showing:
					Messenger.SendToListeners(new Message(gameObject, "ReadyUpShown", string.Empty));
					state = State.Shown;
					break;
				case State.Hiding:
					transition.enabled = false;				
					for (int i = 0; i < transform.childCount; ++i)
					{
						transform.GetChild(i).gameObject.SetActive(false);
					}
					state = State.Hidden;
					break;
				}
			}
		}
		else if (m.MessageName == "PlayerReady")
		{
			++numReadyPlayers;
		}
		else if (m.MessageName == "PlayerIdle")
		{
			// PlayerIdle and PlayerRejoin undo the counts raised by PlayerReady and PlayerDropOut;
			// nothing clamps the counters.
			--numReadyPlayers;
		}
		else if (m.MessageName == "PlayerDropOut")
		{
			++numDropOuts;
		}
		else if (m.MessageName == "PlayerRejoin")
		{
			--numDropOuts;
		}
		else if (m.MessageName == "ShipRotated")
		{
			++numShipsRotated;
			// Compares against NumPlayers read from GameData now, not against the numPlayers value
			// taken at ShowReadyUp.
			if (numShipsRotated >= Singleton<GameData>.Instance.NumPlayers)
			{
				transition.StartExit();
			}
		}
	}
}
