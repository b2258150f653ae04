using UnityEngine;

// Registers a builder for each scene the game loads, and the prefabs it asks Resources for.
public static class Scenes {
	public const string First = SplashScene.Name;

	public static void Register() {
		Assets.Register();
		Engine.RegisterScene(SplashScene.Name, SplashScene.Build);
		Engine.RegisterScene("MainMenuScene", MainMenuScene.Build);
	}

	// Starts a fresh run from the given scene, as the host does at start.
	public static void Start(string scene = First) {
		Register();
		Engine.Reset();
		Engine.LoadScene(scene);
	}
}
