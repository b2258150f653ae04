using UnityEngine;

// MainMenuScene: the menus reached after the splash screen.
public static partial class MainMenuScene {
	public static void Register() {
	}

	public static void Build() {
	}

	// The custom-rules, faves, stage/sector select and party menus (MainMenuScene.Rules.cs), added under the
	// MenuManager after the main, options and credits menus, with their panel content under the PanelManager.
	static partial void AddRuleMenus(GameObject menuManager, GameObject panelManager);
}
