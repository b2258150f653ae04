/*
 * Keeps the HolePool child disabled, and on the game state's pre-match signal enables it only when
 * GameData's ruleset has an entry whose Signal is exactly "holes".
 */
using UnityEngine;

public class ManageGameRules : MonoBehaviour {
	private ManageGameState gameState;

	void Awake()
	{
		GameObject game = GameObject.Find("Game");
		if (game != null) {
			gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
	}

	void OnEnable ()
	{
		if (gameState != null)
		{
			gameState.OnPreMatchReady += EnableActiveRules;
		}
	}

	void OnDisable ()
	{
		if (gameState != null)
		{
			gameState.OnPreMatchReady -= EnableActiveRules;
		}
	}

	void Start() {
		Reset();
	}

	public void Reset() {
		transform.FindChild("HolePool").gameObject.SetActive(false);
	}

	public void EnableActiveRules() {
		// Resetting first turns off a pool left enabled by an earlier match when the new ruleset
		// lacks "holes".
		Reset();

		var ruleset = Singleton<GameData>.Instance.Ruleset;
		for (int i = 0; i < ruleset.Count; i++) {
			EnableRule(ruleset[i].Signal);
		}
	}

	private void EnableRule(string rule) {
		if (rule == "variable speed bullets") {
		} else if (rule == "holes") {
			transform.FindChild("HolePool").gameObject.SetActive(true);
		}
	}
}
