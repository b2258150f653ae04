using UnityEngine;

// GameScene: the Game object with its menus, players, sectors and HUD.
public static partial class GameScene {
	public static void Register() {
	}

	public static void Build() {
	}

	// GameScene.Rules.cs: a stage's obstacles, movers, telepads, zap pads and the like, and the prefab fields of a
	// ship's rule components (clone eggs, reflector walls, sticky-line dots, holes).
	static partial void AddStageContents(GameObject stage, int sector, int index);
	static partial void EquipRules(GameObject ship, int playerId);

	// GameScene.Menus.cs: what the InGameMenus children show (party prep, results, recap, unlock) and the ships'
	// effects (thrust flames, trails, squash, shield effect).
	static partial void FillInGameMenus(GameObject inGameMenus);
	static partial void AddEffects(GameObject ship, int playerId);
}
