/*
 * Lets inspector values set a starting sector and add players at Start; a value of -1 leaves
 * GameData unchanged.
 */
using UnityEngine;

public class OverrideGameData : MonoBehaviour {

	[SerializeField]
	private int gameType = -1;
	[SerializeField]
	private int stageNumber = -1;
	[SerializeField]
	private int numPlayers = -1;

	private void Start() {
		if(stageNumber > -1 && stageNumber < C.NumStages) {
			GameData.Instance.SectorNumber = stageNumber;
		}

		// Adds players 0 to numPlayers - 1, named "player 0", "player 1" and so on.
		if(numPlayers > -1 && numPlayers <= 4) {
			for(int i = 0; i < numPlayers; i++) {
				GameData.Instance.AddPlayer(i);
				GameData.Instance.AddPlayerName(i, "player " + i);
			}
		}
	}
}
