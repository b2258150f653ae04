using UnityEngine;

/// <summary>
/// Game-state manager for festival demo games (C.GameType.FestivalDemo): the standard flow, played with the default ruleset.
/// Sits on "Game" beside ManageGameState; SelectGameStateManager keeps it disabled.
/// </summary>
public class ManageFestivalDemoGameState : ManageGameState {
	protected override void AssignRuleset() {
		if (gameData.GameType == C.GameType.FestivalDemo) {
			gameData.Ruleset = ruleManager.DefaultRuleset;
		} else {
			base.AssignRuleset();
		}
	}
}
