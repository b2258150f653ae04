using UnityEngine;

// Registers a builder for each scene the game loads, and the prefabs and assets it asks Resources for.
public static class Scenes {
	public const string First = SplashScene.Name;

	public static void Register() {
		Assets.Register();
		Prefabs.Register();
		Engine.RegisterScene(SplashScene.Name, SplashScene.Build);
		Engine.RegisterScene("MainMenuScene", MainMenuScene.Build);
		Engine.RegisterScene("WaitingRoomScene", WaitingRoomScene.Build);
		Engine.RegisterScene("GameScene", GameScene.Build);
		Engine.RegisterScene(TestbedScene.Name, TestbedScene.Build);
		MainMenuScene.Register();
		WaitingRoomScene.Register();
		GameScene.Register();
	}

	// Starts a fresh run from the given scene, as the host does at start.
	public static void Start(string scene = First) {
		Register();
		Engine.Reset();
		Engine.LoadScene(scene);
	}
}
