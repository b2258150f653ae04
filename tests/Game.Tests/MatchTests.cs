/*
 * Drives the game scene with scripted key presses and timed waits, then checks match state, HUD
 * text, ship positions, scores and stats. Match.Start resets the engine, fills GameData the way
 * the lobby would and loads the scene. Most tests then call Match.ToRunning before acting. The
 * Match lookups find objects by their scene paths under "Game". Pause and Pick drive the popups by
 * counting S presses down from the top option and then confirming with E.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// GameScene, loaded as the lobby leaves it: players joined with names, a game type chosen.
// Keys: P0 W thrust, A/D turn, E shoot and select, S down in popups, Esc pause; P1 Y shoot and select; P2 O select.
public static class Match {
	/// <summary>
	/// The rule names used when Start gets no rules; the intro test expects RuleIcon0 to read
	/// "deadly bullet" and finds no RuleIcon3.
	/// </summary>
	public static readonly string[] Basic = { "deadly bullet", "deadly walls", "naked" };

	// A custom game with the given rules (default: deadly bullets and walls, no shields) on sector 0's given stage.
	public static void Start(int players = 2, string[] rules = null, int stage = 0, bool timed = false, Action<GameData> setup = null) {
		// These three calls clear earlier state, so a second Start within one test, as in the
		// sudden death and timed tests, begins from scratch.
		Play.Fresh();
		Scenes.Register();
		Engine.Reset();
		// TimedMode is static and is read while the scene loads; the finally below clears it even
		// if loading throws, so a later untimed Start is not left in timed mode.
		GameScene.TimedMode = timed;
		// what the main menu leaves behind
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Managers/PlayerAudioManager"));
		GameData data = GameData.Instance;
		// Players are numbered from 0 and named "pilot " plus their number, so the default two
		// players give the "pilot 1" that the HUD test reads.
		for (int i = 0; i < players; i++) {
			data.AddPlayer(i);
			data.AddPlayerName(i, "pilot " + i);
		}
		data.GameType = C.GameType.Custom;
		// A null rules array falls back to Basic.
		foreach (string rule in rules ?? Basic) {
			RuleManager.Instance.AddRuleToCustomRuleset(rule);
		}
		data.PanelSelected = 0;
		data.SectorNumber = 0;
		data.OverrideStageSelection(stage);
		// Setup runs after all defaults are written, so it can override RoundsToWin or TimeLimit,
		// or unlock content, before the scene reads GameData.
		if (setup != null) {
			setup(data);
		}
		try {
			Engine.LoadScene(GameScene.Name);
		} finally {
			GameScene.TimedMode = false;
		}
	}

	// Like Play.NoErrors, with the whole of each error in the failure message.
	public static void NoErrors() {
		// Joining every error with a separator puts all of them in the failure message, not just a
		// count.
		Assert.True(Engine.Errors.Count == 0, string.Join("\n----\n", Engine.Errors));
	}

	public static GameObject Ship(int id) {
		// Transform.FindChild also reaches inactive children, which lets the tests check that
		// player 2's ship is inactive.
		return GameObject.Find("Game").transform.FindChild("Players/Player" + id).gameObject;
	}

	public static GameObject Body(int id) {
		return Ship(id).transform.FindChild("PlayerBehavior").gameObject;
	}

	public static ManageGameState State {
		get { return GameObject.Find("Game").GetComponent<ManageGameState>(); }
	}

	public static string StateName {
		get { return State.Get("state").ToString(); }
	}

	public static tk2dTextMesh Text(string path) {
		return GameObject.Find(path).GetComponent<tk2dTextMesh>();
	}

	public static bool Visible(int id) {
		// A dead or not yet spawned ship has this renderer turned off, so tests read it as alive
		// and shown.
		return Body(id).GetComponent<MeshRenderer>().enabled;
	}

	// Player 0 (facing player 1 across the top) fires; the shot lands about 1.5 s later.
	public static void ZeroShootsOne() {
		Play.Key(KeyCode.E);
		// 1.9 s covers the roughly 1.5 s flight with some margin.
		Play.Wait(1.9f);
	}

	// Intro (Select), start banner, then the round: ships spawned and scaled in.
	public static void ToRunning() {
		// One second of intro, E to select, then 1.2 s for the start banner and the ships scaling
		// in.
		Play.Wait(1f);
		Play.Key(KeyCode.E);
		Play.Wait(1.2f);
	}
}

public class MatchTests {
	[Fact]
	public void TwoPlayersGetFromTheIntroToARunningRoundWithTheirShipsOnTheirSpawnPoints() {
		Match.Start();
		// One frame runs first so that the state has been set before it is read.
		Engine.Step();
		Assert.Equal("MatchInit", Match.StateName);
		Assert.True(GameObject.Find("Game/InGameMenus/MatchIntro").activeSelf);
		Assert.Equal("deadly bullet", Match.Text("Game/InGameMenus/MatchIntro/AppliedRules/RuleIcon0/Text").text);
		Assert.Null(GameObject.Find("Game/InGameMenus/MatchIntro/AppliedRules/RuleIcon3"));
		// With two players the third ship stays inactive.
		Assert.False(Match.Ship(2).activeSelf);
		Match.ToRunning();
		Assert.Equal("Running", Match.StateName);
		Assert.True(Match.Visible(0));
		Assert.Equal(new Vector3(-400f, 300f, 0f), Match.Ship(0).transform.position);
		Assert.Equal("pilot 1", Match.Text("Game/GameHUD/PlayerHUD1/PlayerName").text);
		// The timer text is hidden outside timed mode.
		Assert.False(Match.Text("Game/GameHUD/Timer/Time").GetComponent<MeshRenderer>().enabled);
		Match.NoErrors();
	}

	[Fact]
	public void TheLastShipStandingWinsAndTheMatchGoesThroughResultsAndRecapToTheNextOne() {
		// With RoundsToWin at 2, two hits on player 1 win the match for player 0.
		Match.Start(setup: d => d.RoundsToWin = 2);
		Match.ToRunning();
		Match.ZeroShootsOne();
		Assert.False(Match.Visible(1));
		Assert.Equal(1, GameData.Instance.GetPlayerScore(0));
		Assert.True(GameObject.Find("Game/GameHUD/PlayerHUD0/ScoreTrackers/StandardScoreTracker/PointMarker0").GetComponent<PointMarker>().IsFull);
		Assert.True(GameObject.Find("Game/GameHUD/PlayerHUD0/ScoreTrackers/StandardScoreTracker/RoundWinNotification").GetComponent<Move>().IsActive);
		// The next round starts within 2.6 s and player 1 reappears at its spawn point, (400,
		// 300).
		Play.Wait(2.6f);
		Assert.True(Match.Visible(1));
		Assert.Equal(new Vector3(400f, 300f, 0f), Match.Ship(1).transform.position);
		Play.Wait(0.5f);
		Match.ZeroShootsOne();
		Assert.Equal(2, GameData.Instance.GetPlayerScore(0));
		Play.Wait(4f);
		Assert.Equal(0, GameData.Instance.Winner);
		Assert.Equal("EndMatch", Match.StateName);
		Assert.False(GameObject.Find("Game").GetComponent<GameModeStandard>().HasRoundStarted);
		Assert.True(GameObject.Find("Game/InGameMenus/MatchResults").activeSelf);
		Assert.Equal(1, GameData.Instance.MatchesPlayed);
		// Y is player 1's select; it moves from the results to the recap.
		Play.Key(KeyCode.Y);
		Play.Wait(1f);
		Assert.True(GameObject.Find("Game/InGameMenus/MatchRecap").activeSelf);
		Play.Wait(0.5f);
		Play.Key(KeyCode.E);
		Play.Wait(1f);
		Assert.Equal("MatchInit", Match.StateName);
		Assert.True(GameObject.Find("Game/InGameMenus/MatchIntro").activeSelf);
		// The next match starts with scores back at 0.
		Assert.Equal(0, GameData.Instance.GetPlayerScore(0));
		Match.NoErrors();
	}

	[Fact]
	public void WithOnePlayerLeftTheGameGoesBackToTheMainMenu() {
		Match.Start(players: 1);
		// With a single player the scene returns to the main menu within 1.2 s and clears the
		// player list.
		Play.Wait(1.2f);
		Assert.Equal("MainMenuScene", Engine.ActiveScene);
		Assert.Equal(0, GameData.Instance.NumPlayers);
	}

	[Fact]
	public void SuddenDeathStartsOnlyWhenEveryPlayerIsOnePointShort() {
		// At 1 point of 2, player 0 is one short but player 1 at 0 is not, so sudden death must
		// not start.
		Match.Start(setup: d => d.RoundsToWin = 2);
		Match.ToRunning();
		Assert.False(GameObject.Find("Game/GameHUD").transform.FindChild("SuddenDeath").gameObject.activeSelf);
		Match.ZeroShootsOne();
		Play.Wait(3.5f);
		Assert.Equal(1, GameData.Instance.GetPlayerScore(0));
		Assert.False(GameObject.Find("Game/GameHUD").transform.FindChild("SuddenDeath").gameObject.activeSelf);

		// With RoundsToWin at 1, every player at 0 is already one short, so the round starts in
		// sudden death.
		Match.Start(setup: d => d.RoundsToWin = 1);
		Match.ToRunning();
		Assert.Equal("SuddenDeath", GameObject.Find("Game").GetComponent<GameModeStandard>().Get("state").ToString());
		Assert.Equal("sudden", Match.Text("Game/GameHUD/SuddenDeath/sudden").text);
		// GetFloat returning false maps to -1, so a missing mixer parameter fails here instead of
		// passing.
		Assert.Equal(0f, Assets.Mixer.GetFloat("SuddenDeathVol", out float vol) ? vol : -1f);
		Match.NoErrors();
	}

	[Fact]
	public void TimedModeScoresWallopsAndDeathsRespawnsGhostsAndEndsOnTimeOrGoesToSuddenDeathOnATie() {
		// Timed scoring gives the shooter +1 and the victim -1; about two seconds into the 8 s
		// limit the timer reads "6".
		Match.Start(timed: true, setup: d => d.TimeLimit = 8f);
		Match.ToRunning();
		Match.ZeroShootsOne();
		Assert.Equal("6", Match.Text("Game/GameHUD/Timer/Time").text);
		Assert.True(Match.Text("Game/GameHUD/Timer/Time").GetComponent<MeshRenderer>().enabled);
		Assert.Equal(1, GameData.Instance.GetPlayerScore(0));
		Assert.Equal(-1, GameData.Instance.GetPlayerScore(1));
		Assert.Equal("-1", Match.Text("Game/GameHUD/PlayerHUD1/ScoreTrackers/TimedScoreTracker/ScoreDot/Score").text);
		// 0.6 s after death the ship returns as a ghost: alpha 0.33, respawn timer shown and
		// collider off.
		Play.Wait(0.6f);
		Assert.True(Match.Visible(1));
		Assert.Equal(new Color(1f, 1f, 1f, 0.33f), Match.Body(1).GetComponent<tk2dSprite>().color);
		Assert.True(Match.Body(1).transform.FindChild("RespawnTimer").gameObject.activeSelf);
		Assert.False(Match.Ship(1).GetComponent<PolygonCollider2D>().enabled);
		// After another 3.4 s the ghost phase ends, with the player colour restored and the
		// collider back on.
		Play.Wait(3.4f);
		Assert.Equal(C.PlayerColors[1], Match.Body(1).GetComponent<tk2dSprite>().color);
		Assert.True(Match.Ship(1).GetComponent<PolygonCollider2D>().enabled);
		Assert.False(Match.Body(1).transform.FindChild("RespawnTimer").gameObject.activeSelf);
		// The 8 s limit runs out and player 0 wins, 1 to -1.
		Play.Wait(2f);
		Assert.Equal("EndMatch", Match.StateName);
		Assert.Equal(0, GameData.Instance.Winner);
		Match.NoErrors();

		// With a 3 s limit and no shots the scores tie at 0, so GameModeTimed enters sudden death
		// while ManageGameState stays Running.
		Match.Start(timed: true, setup: d => d.TimeLimit = 3f);
		Match.ToRunning();
		Play.Wait(3f);
		Assert.Equal("SuddenDeath", GameObject.Find("Game").GetComponent<GameModeTimed>().Get("state").ToString());
		Assert.True(GameObject.Find("Game/GameHUD/SuddenDeath").activeSelf);
		Assert.Equal("Running", Match.StateName);
		Match.NoErrors();
	}

	[Fact]
	public void InTimedModeARevivedShipThrustsAndADroppedInPlayerEntersAtOnceAndShoots() {
		// A 30 s limit keeps time from running out during the test.
		Match.Start(timed: true, setup: d => d.TimeLimit = 30f);
		Match.ToRunning();
		Match.ZeroShootsOne();
		Play.Wait(4f);
		Assert.True(Match.Ship(1).GetComponent<PolygonCollider2D>().enabled);
		Vector3 revived = Match.Ship(1).transform.position;
		// Holding T for 1 s must move the revived ship more than 100 units.
		Play.Key(KeyCode.T, 1f);
		Assert.True(Vector3.Distance(revived, Match.Ship(1).transform.position) > 100f);

		// O is player 2's select. The first press drops the player in, and 3 s later the ship is
		// in play. The second press fires one shot.
		Play.Key(KeyCode.O);
		Play.Wait(3f);
		Assert.True(GameData.Instance.IsPlayerEnabled(2));
		Assert.True(Match.Visible(2));
		Play.Key(KeyCode.O);
		Play.Wait(1f);
		Assert.Equal(1f, StatTracker.Instance.GetStat(2, "ShotsFired"));
		Match.NoErrors();
	}

	[Fact]
	public void TheHudShowsNamesDeathColoursAndDropInPromptsAndASelectPressDropsAPlayerIn() {
		Match.Start();
		Match.ToRunning();
		Play.Wait(0.5f);
		// Slot 2 is empty, so its drop-in prompt shows and it has no HUD yet.
		Assert.True(GameObject.Find("Game/GameHUD").GetComponent<GameHUD>().DropInPromptsShown);
		Assert.True(GameObject.Find("Game/GameHUD/DropInPrompts/DropInPrompt2/Text").GetComponent<Transition>().IsOnScreen);
		Assert.Null(GameObject.Find("Game/GameHUD/PlayerHUD2"));
		Assert.Equal(C.PlayerColors[1], Match.Text("Game/GameHUD/PlayerHUD1/PlayerName").color);
		Match.ZeroShootsOne();
		// A dead player's name turns DeathColor; it returns to the player colour once the next
		// round starts.
		Assert.Equal(GameScene.DeathColor, Match.Text("Game/GameHUD/PlayerHUD1/PlayerName").color);

		// The select press queues player 2 and shows the ship and HUD at once; after 3 s the
		// player is enabled at (-400, -300), below player 0.
		Play.Key(KeyCode.O);
		Assert.True(GameData.Instance.IsPlayerQueued(2));
		Assert.True(Match.Ship(2).activeSelf);
		Assert.NotEqual("", Match.Text("Game/GameHUD/PlayerHUD2/PlayerName").text);
		Play.Wait(3f);
		Assert.True(GameData.Instance.IsPlayerEnabled(2));
		Assert.True(Match.Visible(2));
		Assert.Equal(new Vector3(-400f, -300f, 0f), Match.Ship(2).transform.position);
		Assert.Equal(C.PlayerColors[1], Match.Text("Game/GameHUD/PlayerHUD1/PlayerName").color);

		// one shot on the dropped-in ship (below player 0) is one defeat
		InControl.InputDevice pad = ShipTests.PadForPlayerZero();
		try {
			ShipTests.Aim(pad, 0f, -1f);
			Play.Wait(0.6f);
			pad.SetControlState(InControl.InputControlType.Action3, 1f);
			Play.Wait(2f);
		} finally {
			ShipTests.Release(pad);
		}
		Assert.False(Match.Visible(2));
		Assert.Equal(1f, StatTracker.Instance.GetStat(2, "Defeats"));
		Match.NoErrors();
	}

	// Escape: player 0's pause popup (resume, change game, [change sector,] main menu) over the overlay.
	private static void Pause() {
		// 0.5 s lets the popup appear before keys are sent to it.
		Play.Key(KeyCode.Escape);
		Play.Wait(0.5f);
	}

	/// <summary>
	/// Option is an index from the top. Without the sector entry, Pick(2) is main menu; after
	/// UnlockAll, Pick(2) is change sector.
	/// </summary>
	private static void Pick(int option) {
		for (int i = 0; i < option; i++) {
			Play.Key(KeyCode.S);
			Play.Wait(0.05f);
		}
		Play.Key(KeyCode.E);
		Play.Wait(0.5f);
	}

	[Fact]
	public void ThePausePopupFreezesTheMatchOverTheOverlayAndResumesOrLeavesForTheMainMenu() {
		Match.Start();
		Match.ToRunning();
		// A short thrust gets the ship moving, so a frozen position while paused shows the pause
		// took effect.
		Play.Key(KeyCode.W, 0.2f);
		Pause();
		Assert.True(PauseManager.Instance.Paused);
		Assert.Equal("pilot 0 paused the game", Match.Text("PausePopup/Text").text);
		Assert.Equal(0.5f, GameObject.Find("PauseOverlay/Dim").GetComponent<tk2dSprite>().color.a, 2);
		Vector3 at = Match.Ship(0).transform.position;
		Play.Key(KeyCode.W, 0.5f);
		Assert.Equal(at, Match.Ship(0).transform.position);
		Pick(0);
		Assert.False(PauseManager.Instance.Paused);
		Assert.Null(GameObject.Find("PausePopup"));
		Assert.Equal(0f, GameObject.Find("PauseOverlay/Dim").GetComponent<tk2dSprite>().color.a, 2);
		Play.Key(KeyCode.W, 0.3f);
		// After resuming, 0.3 s of thrust must carry the ship more than 50 units to the right.
		Assert.True(Match.Ship(0).transform.position.x > at.x + 50f);

		Pause();
		Pick(2);
		Match.NoErrors();
		Play.Wait(1.2f);
		Assert.Equal("MainMenuScene", Engine.ActiveScene);
	}

	[Fact]
	public void TheRadialPopupsChangeTheGameAndTheSectorThroughHandleGameAction() {
		// Unlocking in setup, before the scene loads, gives the pause popup its change sector
		// option.
		Match.Start(setup: d => UnlockManager.Instance.UnlockAll());
		Match.ToRunning();
		Pause();
		Pick(1);
		Assert.NotNull(GameObject.Find("ChangeGame(Clone)"));
		Assert.Equal("current jam: custom", Match.Text("ChangeGame(Clone)/CurrentJam").text);
		// Holding A for 0.14 s moves focus onto the Preset1 tab, which is then chosen with E.
		Play.Key(KeyCode.A, 0.14f);
		Assert.True(GameObject.Find("ChangeGame(Clone)/Tabs/Preset1").GetComponent<PopupTab>().IsFocused);
		Play.Key(KeyCode.E);
		Play.Wait(0.5f);
		Assert.Equal("current jam: sync", Match.Text("ChangeGame(Clone)/CurrentJam").text);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<BasicPopup>(), p => p.transform.FindChild("Text").GetComponent<tk2dTextMesh>().text == "switch up the jam?");
		// Option 1 of the confirmation popup applies the change, restarting the match at MatchInit
		// with the preset's rules.
		Pick(1);
		Play.Wait(1f);
		Assert.Equal(C.GameType.Preset, GameData.Instance.GameType);
		Assert.Equal(1, GameData.Instance.PanelSelected);
		Assert.False(PauseManager.Instance.Paused);
		Assert.Equal("MatchInit", Match.StateName);
		Assert.False(GameObject.Find("Game").GetComponent<GameModeStandard>().HasRoundStarted);
		Assert.Equal("sync thrust", Match.Text("Game/InGameMenus/MatchIntro/AppliedRules/RuleIcon0/Text").text);

		Match.ToRunning();
		Pause();
		Pick(2);
		// Holding A for 0.25 s moves the choice to sector 1, E chooses it, and Pick(1) confirms.
		Play.Key(KeyCode.A, 0.25f);
		Play.Key(KeyCode.E);
		Play.Wait(0.5f);
		Pick(1);
		Play.Wait(1f);
		Assert.Equal(1, GameData.Instance.SectorNumber);
		Assert.False(GameData.Instance.RandomizedSector);
		Assert.Equal("MatchInit", Match.StateName);
		// The active stage's parent object is named after its sector.
		Assert.Equal("Sector1", ((GameObject)Match.State.Get("activeStage")).transform.parent.name);
		Match.NoErrors();
	}

	[Fact]
	public void FromTheSplashThroughTheMenusAndTheLobbyTwoPlayersGetToARunningMatch() {
		Play.Start();
		Play.Wait(5f);
		Play.Key(KeyCode.E);
		Play.Wait(1.5f);
		Play.Key(KeyCode.E);
		Play.Wait(3.5f);
		Assert.Equal(WaitingRoomScene.Name, Engine.ActiveScene);
		// Player 0 (E) and player 1 (Y) each press their select key twice, 0.1 s apart.
		foreach (KeyCode select in new[] { KeyCode.E, KeyCode.Y }) {
			Play.Key(select);
			Play.Wait(0.1f);
			Play.Key(select);
			Play.Wait(0.4f);
		}
		Play.Key(KeyCode.E);
		Play.Wait(0.8f);
		Play.Key(KeyCode.Y);
		// 8 s lets the lobby hand over to the game scene.
		Play.Wait(8f);
		Assert.Equal(GameScene.Name, Engine.ActiveScene);
		Match.ToRunning();
		Assert.Equal("Running", Match.StateName);
		Assert.True(Match.Visible(0) && Match.Visible(1));
		Assert.Equal(GameData.Instance.GetPlayerName(1), Match.Text("Game/GameHUD/PlayerHUD1/PlayerName").text);
		// This route leaves a preset game type, unlike the custom games that Start sets up.
		Assert.Equal(C.GameType.Preset, GameData.Instance.GameType);
		Match.NoErrors();
	}
}
