using UnityEngine;

// The test bed: GameScene's objects with Testbed (a ManageGameState with an inspector flag per rule, a test sector and
// stage, and SloMoManager's slow motion) in place of ManageGameState, and only the infinite mode running.
// The host takes the flags from its arguments (`TestbedScene holes stealth`); tests set them and the sector and stage.
public static class TestbedScene {
	public const string Name = "TestbedScene";
	public static int Sector, Stage;
	public static string[] Flags = new string[0];

	public static void Build() {
		GameScene.Build();
		GameObject game = GameObject.Find("Game");
		Object.DestroyImmediate(game.GetComponent<ManageGameState>());
		Object.DestroyImmediate(game.GetComponent<ManageGameRules>());	// the test bed keeps its hole pool on
		foreach (GameMode mode in game.GetComponents<GameMode>()) {
			mode.enabled = false;
		}
		Make.Add<GameModeInfinite>(game);
		Testbed bed = Make.Add<Testbed>(game).Set("testSector", Sector).Set("testStage", Stage);
		foreach (string flag in Flags) {
			bed.Set(flag, true);
		}
	}
}
