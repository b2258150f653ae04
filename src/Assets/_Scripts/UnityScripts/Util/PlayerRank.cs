/*
 * Shows a player's rank as a number with a suffix and shows the laurels only for first place,
 * refreshing whenever Value is set.
 */
using UnityEngine;

public class PlayerRank : MonoBehaviour {
	private tk2dTextMesh[] textMeshes;
	private tk2dSprite laurels;
	private Transition transition;
	private int rank = -1;

	void Awake() {
		textMeshes = GetComponentsInChildren<tk2dTextMesh>();
		laurels = GetComponentInChildren<tk2dSprite>();
		transition = GetComponent<Transition>();
	}

	public void Hide() {
		transition.StartExit();
	}

	private void RefreshRank() {
		// Values outside 1 to 4 are stored but leave the display unchanged. The suffix is looked
		// up by the rank itself.
		if(rank < 1 || rank > 4) { return; }
		textMeshes[0].text = rank.ToString();
		textMeshes[1].text = C.RankSuffixes[rank];
		if(rank == 1) {
			laurels.gameObject.SetActive(true);
		}
		else {
			laurels.gameObject.SetActive(false);
		}
	}

	public int Value {
		get { return rank; }
		set {
			rank = value;
			RefreshRank();
		}
	}
}
