using System;
using UnityEngine;
using UnityEngine.Audio;

// GameScene: the Game object with its menus, players, sectors and HUD.
public static partial class GameScene {
	public const string Name = "GameScene";
	// The timed variant of the scene: GameModeTimed is enabled and Game's first GameMode (the one ManageGameState keeps,
	// since GameData.GameMode always reads Standard), GameModeStandard disabled; each PlayerHUD's first score tracker is
	// the timed one.
	// Tests set it; the host takes it from the environment (GAME_MODE=timed).
	public static bool TimedMode;
	// Players 0 and 1 face each other across the top, 2 and 3 across the bottom (clear of the stages' middle walls).
	public static readonly Vector2[] SpawnPositions = { new Vector2(-400f, 300f), new Vector2(400f, 300f), new Vector2(-400f, -300f), new Vector2(400f, -300f) };
	public static readonly float[] SpawnAngles = { -90f, 90f, -90f, 90f };

	public static void Register() {
		Engine.SetExecutionOrder(typeof(SelectGameStateManager), -1000);
		// the HUD hears of a round's winner (and counts the point) before the music picks the winner's next loop
		Engine.SetExecutionOrder(typeof(GameHUD), -100);
		// menus left awake for the scene's load put themselves away before ManageGameState.Start shows the intro
		Engine.SetExecutionOrder(typeof(InGameMenu), -50);
		RegisterShipPrefabs();
		RegisterPopups();
	}

	public static void Build() {
		bool timed = TimedMode || Environment.GetEnvironmentVariable("GAME_MODE") == "timed";
		Make.Add<MessageManager>(Make.Obj("MessageManager"));
		BuildPause();

		ObjectPooler pool = Make.Add<ObjectPooler>(Make.Obj("BulletPool")).Set("pooledObject", Resources.Load(BulletPath)).Set("poolSize", 24).Set("canGrow", true);
		for (int i = 0; i < 4; i++) {
			Make.Obj("PlayerSpawn" + i, null, SpawnPositions[i].x, SpawnPositions[i].y).transform.eulerAngles = new Vector3(0f, 0f, SpawnAngles[i]);
		}

		GameObject game = Make.Obj("Game");
		Make.Add<SelectGameStateManager>(game);
		Make.Add<ManageGameState>(game);
		Make.Add<ManageDemoGameState>(game).enabled = false;
		Make.Add<ManageFestivalDemoGameState>(game).enabled = false;
		Make.Add<ManageGameMusic>(game).Set("mainBgLoops", Assets.Clips("mainBg", 1, 8f)).Set("subBgLoops", Assets.Clips("subBg", 1, 8f))
			.Set("player0Loops", Assets.Clips("p0Loop", 4, 8f)).Set("player1Loops", Assets.Clips("p1Loop", 4, 8f))
			.Set("player2Loops", Assets.Clips("p2Loop", 4, 8f)).Set("player3Loops", Assets.Clips("p3Loop", 4, 8f))
			.Set("bgMixerGroup", Assets.Group("BgLoops"))
			.Set("player0MixerGroups", LoopGroups(0)).Set("player1MixerGroups", LoopGroups(1))
			.Set("player2MixerGroups", LoopGroups(2)).Set("player3MixerGroups", LoopGroups(3));
		Make.Add<TransitionManager>(game);
		// the scene's own game mode is enabled and first; the other one sits disabled behind it
		if (timed) {
			Make.Add<GameModeTimed>(game);
			Make.Add<GameModeStandard>(game).enabled = false;
		} else {
			Make.Add<GameModeStandard>(game);
			Make.Add<GameModeTimed>(game).enabled = false;
		}
		Make.Add<ShowRoundWinner>(game);
		Make.Add<PlayerDropIn>(game);
		TriggerSuddenDeath suddenDeath = Make.Add<TriggerSuddenDeath>(game).Set("triggerSFX", Assets.Clip("suddenDeathTrigger", 1.5f))
			.Set("bgMusic", Assets.Clip("suddenDeathMusic", 8f)).Set("mixerGroup", Assets.Group("SuddenDeath"));
		Make.Add<SloMoManager>(game);

		GameObject menus = Make.Obj("InGameMenus", game);
		Menu<PartyPrep>(menus, "PartyPrep").Set("waitForInput", false);
		// the intro stays active while the scene loads (hidden at Start) so its rule icons are awake when it shows
		GameObject intro = Menu<InGameMenu>(menus, "MatchIntro").Set("showDuration", 4f).Set("hideOnStart", true).gameObject;
		intro.SetActive(true);
		Banner(intro, "Title", "get ready");
		AppliedRules(intro);
		Banner(Menu<InGameMenu>(menus, "MatchStart").Set("waitForInput", false).Set("showDuration", 0.5f).gameObject, "Go", "go!");
		Menu<InGameMenu>(menus, "MatchResults");
		Menu<InGameMenu>(menus, "MatchRecap");
		Menu<UnlockMenu>(menus, "Unlock");

		GameObject players = Make.Obj("Players", game);
		GameObject[] ships = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			ships[i] = BuildShip(players, i, pool);
			EquipRules(ships[i], i);
			AddEffects(ships[i], i);
		}

		BuildSectors(game);
		BuildScreenwrap(game);
		suddenDeath.Set("suddenDeathMessage", BuildHud(game, ships, timed));

		FillInGameMenus(menus);
	}

	private static AudioMixerGroup[] LoopGroups(int player) {
		AudioMixerGroup[] groups = new AudioMixerGroup[4];
		for (int j = 0; j < 4; j++) {
			groups[j] = Assets.Group("Player" + player + "Loop" + j);
		}
		return groups;
	}

	private static T Menu<T>(GameObject parent, string name) where T : InGameMenu {
		GameObject menu = Make.Obj(name, parent);
		menu.SetActive(false);
		return Make.Add<T>(menu);
	}

	// A menu's text popping in and out (its TransitionManager makes showing and hiding take their time).
	private static void Banner(GameObject menu, string name, string text) {
		Make.Add<TransitionManager>(menu);
		GameObject banner = Make.Text(name, menu, text).gameObject;
		Make.Add<Scale>(banner);
		Make.Add<Transition>(banner).Set("scaleDuration", 0.33f).Set("offscreenScale", Vector2.zero)
			.Set("scaleInEaseType", Interpolate.EaseType.EaseOutBack).Set("scaleOutEaseType", Interpolate.EaseType.EaseInBack);
	}

	// Sectors: 4 sectors × 3 stages (Data/stages.xml); each stage inactive until ManageGameState picks it, with a frame
	// that transitions in and out (Game's TransitionManager waits on it). Stage 2 of each sector is walled (no screen wrap).
	private static void BuildSectors(GameObject game) {
		GameObject sectors = Make.Obj("Sectors", game);
		Make.Add<TransitionManager>(sectors);
		for (int s = 0; s < 4; s++) {
			GameObject sector = Make.Obj("Sector" + s, sectors);
			Make.Add<TransitionManager>(sector);
			for (int i = 0; i < C.NumStages; i++) {
				GameObject stage = Make.Obj(C.StagePrefix + i, sector);
				Make.Add<Stage>(stage).hasScreenwrap = i != 2;
				Make.Add<TransitionManager>(stage);
				GameObject frame = Make.Sprite("Frame", stage, "stageFrame" + s).gameObject;
				frame.GetComponent<tk2dSprite>().scale = new Vector3(C.ScreenWidth, C.ScreenHeight, 1f);
				Make.Add<Scale>(frame);
				Make.Add<Transition>(frame).Set("scaleDuration", 0.33f).Set("offscreenScale", Vector2.zero)
					.Set("scaleInEaseType", Interpolate.EaseType.EaseOutBack).Set("scaleOutEaseType", Interpolate.EaseType.EaseInBack);
				if (i == 2) {
					GameObject walls = Make.Obj("Walls", stage);
					Wall(walls, "Top", 0f, 520f, 1440f, 40f);
					Wall(walls, "Bottom", 0f, -520f, 1440f, 40f);
					Wall(walls, "Left", -700f, 0f, 40f, 1080f);
					Wall(walls, "Right", 700f, 0f, 40f, 1080f);
				}
				AddStageContents(stage, s, i);
				stage.SetActive(false);
			}
		}
	}

	private static void Wall(GameObject parent, string name, float x, float y, float w, float h) {
		GameObject wall = Make.Sprite(name, parent, "wall").gameObject;
		wall.transform.localPosition = new Vector3(x, y, 0f);
		wall.tag = "BulletGuard";
		Make.Add<BoxCollider2D>(wall).size = new Vector2(w, h);
	}

	// ScreenBounds: bullets stop at the screen's edges (tag "ScreenBound"); the portal bands just outside each edge
	// warp a ship when its wrap dummy comes back on screen. ScreenwrapIndicators: the edge lines.
	private static void BuildScreenwrap(GameObject game) {
		GameObject bounds = Make.Obj("ScreenBounds", game);
		GameObject indicators = Make.Obj("ScreenwrapIndicators", game);
		string[] names = { "Top", "Bottom", "Left", "Right" };
		Vector2[] dirs = { Vector2.up, Vector2.down, Vector2.left, Vector2.right };
		for (int i = 0; i < 4; i++) {
			Vector2 d = dirs[i];
			Vector2 centre = new Vector2(d.x * (C.HalfScreenWidth + 50f), d.y * (C.HalfScreenHeight + 50f));
			Vector2 size = d.x != 0f ? new Vector2(100f, C.ScreenHeight + 200f) : new Vector2(C.ScreenWidth + 200f, 100f);
			GameObject bound = Make.Obj(names[i], bounds, centre.x, centre.y);
			bound.tag = "ScreenBound";
			Make.Add<BoxCollider2D>(bound).size = size;
			GameObject portal = Make.Obj("Portal" + names[i], bounds, centre.x, centre.y);
			BoxCollider2D band = Make.Add<BoxCollider2D>(portal);
			band.size = size;
			band.isTrigger = true;
			Make.Add<ScreenwrapPortal>(portal).Set("warpOffset", new Vector2(-d.x * C.ScreenWidth, -d.y * C.ScreenHeight));

			GameObject indicator = Make.Obj("Indicator" + names[i], indicators, d.x * C.HalfScreenWidth, d.y * C.HalfScreenHeight);
			GameObject line = Make.Sprite("Line", indicator, "screenwrapLine").gameObject;
			line.transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - 90f);
			Make.Add<Move>(line);
			Make.Add<Fade>(line);
			Make.Add<Scale>(line);
			Make.Add<ScreenwrapLine>(line).Set("targetPosOffset", new Vector2(0f, 20f)).Set("targetScale", new Vector2(1.5f, 1f));
			Make.Add<ScreenwrapIndicator>(indicator);
		}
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
