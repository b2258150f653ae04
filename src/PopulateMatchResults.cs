using UnityEngine;

/// <summary>
/// Fills in the match results once their menu is shown: each player's rank (playerRanks, by player id) and the
/// winner's name in the MatchWinnerMessage texts, which wait for the message "UpdatePlayerName".
/// </summary>
public class PopulateMatchResults : MessageBehaviour {
	[SerializeField]
	private PlayerRank[] playerRanks;

	private InGameMenu menu;

	private void Awake() {
		menu = GetComponent<InGameMenu>();
	}

	private void OnEnable() {
		menu.OnMenuShown += Populate;
	}

	private void OnDisable() {
		menu.OnMenuShown -= Populate;
	}

	private void Populate() {
		for (int i = 0; i < playerRanks.Length; i++) {
			if (Singleton<GameData>.Instance.IsPlayerEnabled(i)) {
				playerRanks[i].Value = Singleton<GameData>.Instance.GetPlayerRank(i);
			}
		}

		if (Messenger != null) {
			Messenger.SendToListeners(new Message(gameObject, "UpdatePlayerName", string.Empty));
		}
	}
}
