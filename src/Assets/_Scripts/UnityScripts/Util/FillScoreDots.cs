/*
 * On enable, resets every child dot sprite to empty, then fills the dots in hierarchy order up to
 * the score of the player given by playerId.
 */
using UnityEngine;

public class FillScoreDots : MonoBehaviour {

	[SerializeField]
	private int playerId = -1;

	private tk2dSprite[] scoreDots;
	void Awake() {
		scoreDots = GetComponentsInChildren<tk2dSprite>();
	}

	void OnEnable() {
		RefreshScoreDots();
	}

	private void RefreshScoreDots() {
		ClearDots();
		int score = GameData.Instance.GetPlayerScore(playerId);
		for(int i = 0; i < score; ++i) {
			scoreDots[i].SetSprite("pointMarkerFull");
		}
	}

	private void ClearDots() {
		for(int i = 0; i < scoreDots.Length; ++i) {
			scoreDots[i].SetSprite("pointMarkerEmpty");
		}
	}
}
