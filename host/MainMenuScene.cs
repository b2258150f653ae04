using UnityEngine;

// MainMenuScene: the menus reached after the splash screen.
public static class MainMenuScene {
	public static void Build() {
	}
}
