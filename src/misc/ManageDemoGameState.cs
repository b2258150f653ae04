using UnityEngine;

/// <summary>
/// Game-state manager for demo games (C.GameType.Demo): the standard flow, played with the default ruleset.
/// Sits on "Game" beside ManageGameState; SelectGameStateManager keeps it disabled.
/// </summary>
public class ManageDemoGameState : ManageGameState {
	protected override void AssignRuleset() {
		if (gameData.GameType == C.GameType.Demo) {
			gameData.Ruleset = ruleManager.DefaultRuleset;
		} else {
			base.AssignRuleset();
		}
	}
}
