/*
 * Reacts to a "RoundWinner" message that names this playerId. It then sends one
 * "PopNextMarker<id>" message per round that player has won, spaced by delay, each carrying the
 * count still to send.
 */
using UnityEngine;

public class RoundWin : ListenerBehaviour {
	[SerializeField] private int playerId = -1;
	[SerializeField] private float delay = 0.66f;

	private float elapsed;
	private int numSFXToPlay;
	
	protected override void OnStart() {
		base.OnStart();
		elapsed = 0f;
	}

	protected override void AddListeners() {
		listeners.Add(new Listener("RoundWinner", gameObject, "HandleMessage"));
	}

	void Update() {
		if (numSFXToPlay <= 0) {
			return;
		}

		elapsed += Time.deltaTime;

		if (elapsed >= delay) {
			elapsed = 0f;
			numSFXToPlay--;

			// Make sound effect for each mark on scoreboard
			Messenger.SendToListeners(new Message(gameObject, "PopNextMarker" + playerId, numSFXToPlay.ToString()));
		}
	}

	public void HandleMessage(Message m) {
		if (m.MessageName == "RoundWinner" && m.MessageValue == playerId.ToString()) {
			numSFXToPlay = Singleton<GameData>.Instance.GetNumRoundsWon(playerId);
			// Starting at delay makes the first message go out on the next frame; with 3 wins the
			// messages carry "2", "1" and "0" at 0, 0.66 and 1.32 s.
			elapsed = delay;
		}
	}
}
