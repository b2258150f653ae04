/*
 * Applies the match ruleset to an obstacle each time the selected game state manager raises
 * OnMatchReady. The obstacle is first reset to deadly and not growing, then each recognised rule
 * signal changes its type or turns on growth. A sibling named Preview, when present, is given the
 * same obstacle type.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Grow))]
[RequireComponent(typeof(GrowthTimer))]
public class ManageObstacleRules : MonoBehaviour {
	private ManageGameState gameState;

	/// <summary>
	/// Without a Game object no manager is found and the component never subscribes.
	/// </summary>
	private void Awake() {
		GameObject gameObject = GameObject.Find("Game");
		if(gameObject != null) {
			gameState = gameObject.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
	}

	private void OnEnable() {
		if(gameState != null) {
			gameState.OnMatchReady += EnableActiveRules;
		}
	}

	private void OnDisable() {
		if(gameState != null) {
			gameState.OnMatchReady -= EnableActiveRules;
		}
	}

	public void Reset() {
		GetComponent<Grow>().enabled = false;
		GetComponent<GrowthTimer>().enabled = false;
		GetComponent<SelectObstacleType>().ObstacleType = C.ObstacleType.Deadly;
		Transform preview = transform.parent.FindChild("Preview");
		if(preview != null) {
			preview.GetComponent<SelectObstacleType>().ObstacleType = C.ObstacleType.Deadly;
		}
	}

	public void EnableActiveRules() {
		Reset();
		List<RuleData> ruleset = GameData.Instance.Ruleset;
		// Rules apply in list order, so when both wall rules are present the later one sets the
		// type; unknown signals change nothing.
		for(int i = 0; i < ruleset.Count; i++) {
			EnableRule(ruleset[i].Signal);
		}
	}

	private void EnableRule(string rule) {

		if(rule == "deadly walls") {
			GetComponent<SelectObstacleType>().ObstacleType = C.ObstacleType.Deadly;
			Transform preview = transform.parent.FindChild("Preview");
			if(preview != null) {
				preview.GetComponent<SelectObstacleType>().ObstacleType = C.ObstacleType.Deadly;
			}
		} else if(rule == "bounce walls") {
			GetComponent<SelectObstacleType>().ObstacleType = C.ObstacleType.Bouncy;
			Transform preview = transform.parent.FindChild("Preview");
			if(preview != null) {
				preview.GetComponent<SelectObstacleType>().ObstacleType = C.ObstacleType.Bouncy;
			}
		} else if(rule == "zoom walls") {
			GetComponent<Grow>().enabled = true;
			GetComponent<GrowthTimer>().enabled = true;
		} 
	}
}
