/*
 * Applies the match's rule list to this mover's obstacle type. It finds the selected game-state
 * manager once and listens for OnMatchReady while enabled. On each call it resets the type to
 * deadly before applying every rule signal in order.
 */
using UnityEngine;
using System.Collections.Generic;


public class ManageMoverRules : MonoBehaviour {

	private ManageGameState gameState;

	void Awake () {
		GameObject found = GameObject.Find("Game");
		if (found != null) {
			// Use a a reference to the state manager of the selected mode
			gameState = found.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
	}

	void OnEnable () {
		if(gameState != null) {
			gameState.OnMatchReady += this.EnableActiveRules;
		}
	}

	void OnDisable () {
		if (gameState != null) {
			gameState.OnMatchReady -= this.EnableActiveRules;
		}
	}

	public void Reset() {
		GetComponent<RefreshMoverType>().MoverType = C.ObstacleType.Deadly;
	}

	public void EnableActiveRules () {
		this.Reset();
		List<RuleData> rules = Singleton<GameData>.Instance.Ruleset;
		
		// Rules are applied in list order, so if both wall signals appear, the later one wins;
		// other signals change nothing.
		for(int i=0; i< rules.Count; i++){
			EnableRule(rules[i].Signal);
		}

	}
	void EnableRule (string rule) {
		if (rule == "deadly walls") {
			GetComponent<RefreshMoverType>().MoverType = C.ObstacleType.Deadly;
		}
		if (rule == "bounce walls") {
			GetComponent<RefreshMoverType>().MoverType = C.ObstacleType.Bouncy;
		}
	}
	
}
