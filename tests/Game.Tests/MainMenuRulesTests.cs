using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The custom-rules, faves, stage/sector select and party menus, from the splash by player 0's keys
// (W/S/A/D move, E select, Q back, Z menu1, X menu2, Escape pause).
public class MainMenuRulesTests : IDisposable {
	private static readonly string[] Defaults = { "deadly bullet", "deadly walls", "naked" };
	private string[] errorsBeforeLobby;

	public MainMenuRulesTests() {
		Engine.SceneLoading += OnSceneLoading;
	}

	public void Dispose() {
		Engine.SceneLoading -= OnSceneLoading;
	}

	private void OnSceneLoading(string name) {
		if (name == "WaitingRoomScene") {
			errorsBeforeLobby = Engine.Errors.ToArray();
		}
	}

	// From the splash to the main menu of a player with 25 games behind them (custom, party and chaos menus open),
	// as UnlockManager saves it: no rule unlocks, sector 1 unlocked or not.
	private static void StartAtMainMenu(bool sector1 = false) {
		Play.Start();
		Directory.CreateDirectory(Play.DataDir);
		File.WriteAllText(Path.Combine(Play.DataDir, "unlocks.dat"), "{\"gamesPlayed\":25,\"zoomPlayed\":true,\"syncPlayed\":true,"
			+ "\"voidPlayed\":true,\"fadePlayed\":true,\"menuUnlocks\":[\"CustomMenu\",\"PartyMenu\",\"ChaosMenu\"],"
			+ "\"menuUnlockStates\":[true,true,true],\"menuUnlockNotifications\":[false,false,false],"
			+ "\"sectorUnlocks\":[\"Sector1\"],\"sectorUnlockStates\":[" + (sector1 ? "true" : "false") + "]}");
		Play.Wait(5f);
	}

	// One press (a frame held, then released for a few frames).
	private static void Press(params KeyCode[] keys) {
		foreach (KeyCode key in keys) {
			Play.Key(key);
			Play.Wait(0.05f);
		}
	}

	// Carousel steps, each once the last one has slid into place.
	private static void Cycle(params KeyCode[] keys) {
		foreach (KeyCode key in keys) {
			Play.Key(key);
			Play.Wait(0.4f);
		}
	}

	// The carousel item shown full size.
	private static string FocusedItem(string carousel) {
		return GameObject.Find(carousel + "/CarouselItems").GetComponentsInChildren<CarouselItem>().Single(i => i.transform.localScale.x == 1f).Text;
	}

	// Main menu options: play, custom, faves, party, chaos, options, credits, quit.
	private static void OpenFromMainMenu(int option) {
		for (int i = 0; i < option; i++) {
			Press(KeyCode.S);
		}
		Press(KeyCode.E);
		Play.Wait(2f);
	}

	private static string CurrentMenu => UnityEngine.Object.FindObjectOfType<MenuManager>().CurrentMenu;
	private static RuleManager Rules => Singleton<RuleManager>.Instance;
	private static GameData Data => Singleton<GameData>.Instance;
	private static string[] Signals(List<RuleData> rules) => rules.Select(r => r.Signal).OrderBy(s => s).ToArray();
	private static string[] Sorted(params string[] signals) => signals.OrderBy(s => s).ToArray();
	private static float Alpha(string path) => GameObject.Find(path).GetComponent<tk2dTextMesh>().color.a;

	// A panel's context while the faves menu shows (the focused panel hides its slot icon, so found from the panel).
	private static Transform Slot(int panel) => GameObject.Find("PanelManager").transform.Find("Panel" + panel + "/FavesMenu");

	private static string PopupText {
		get {
			BasicPopup popup = UnityEngine.Object.FindObjectOfType<BasicPopup>();
			return popup == null ? null : popup.transform.Find("Text").GetComponent<tk2dTextMesh>().text;
		}
	}

	private void AssertLobbyRequested() {
		Play.Wait(4f);
		Assert.NotNull(errorsBeforeLobby);
		Assert.Equal(new string[0], errorsBeforeLobby);
	}

	[Fact]
	public void CustomTogglesAddAndRemoveRulesAnImpossibleSetShowsThePromptResetClearsAndPlayGoesToTheLobby() {
		StartAtMainMenu();
		OpenFromMainMenu(1);
		Assert.Equal("CustomMenu", CurrentMenu);
		Assert.Equal(Sorted(Defaults), Signals(Rules.GetCustomRuleset()));

		Press(KeyCode.E);	// the grid starts on the middle of the first row: bounce walls replaces deadly walls
		Assert.Equal(Sorted("deadly bullet", "bounce walls", "naked"), Signals(Rules.GetCustomRuleset()));
		Assert.Equal("bounce walls", GameObject.Find("CustomMenu/RuleInfo/RuleName").GetComponent<tk2dTextMesh>().text);
		Press(KeyCode.A, KeyCode.E, KeyCode.D, KeyCode.D, KeyCode.E);	// bounce bullet, shielded: unwinnable without holes
		Play.Wait(0.3f);
		Assert.Equal(Sorted("bounce bullet", "bounce walls", "shielded"), Signals(Rules.GetCustomRuleset()));
		Assert.Equal(1f, Alpha("CustomMenu/UnpossiblePrompt/Prompt/Text"));
		Assert.True(GameObject.Find("MenuOptions0/Row1/holes/UnpossibleSolutionIcon") != null);

		Press(KeyCode.X);
		Play.Wait(0.3f);
		Assert.All(UnityEngine.Object.FindObjectsOfType<RuleToggle>(), t => Assert.False(t.IsToggledOn));
		Assert.Equal(Sorted(Defaults), Signals(Rules.GetCustomRuleset()));
		Assert.Equal(0f, Alpha("CustomMenu/UnpossiblePrompt/Prompt/Text"));
		Assert.True(GameObject.Find("MenuOptions0/Row1/holes/UnpossibleSolutionIcon") == null);

		Press(KeyCode.S, KeyCode.E);	// second row, same column: sync shot
		Assert.Equal(Sorted("deadly bullet", "deadly walls", "naked", "sync shot"), Signals(Rules.GetCustomRuleset()));
		Press(KeyCode.S, KeyCode.E);	// play: no sector unlocked, so sector 0 and straight to the lobby
		Assert.Equal(C.GameType.Custom, Data.GameType);
		Assert.Equal(0, Data.SectorNumber);
		AssertLobbyRequested();
	}

	[Fact]
	public void PlayingAnUnwinnableCustomSetAsksFirstWhoopsStaysDontCareForcesTheGame() {
		StartAtMainMenu();
		OpenFromMainMenu(1);
		Press(KeyCode.E, KeyCode.A, KeyCode.E, KeyCode.D, KeyCode.D, KeyCode.E, KeyCode.S, KeyCode.S, KeyCode.E);
		Play.Wait(0.5f);
		Assert.StartsWith("this game is unwinnable", PopupText);

		Press(KeyCode.E);	// whoops
		Play.Wait(0.5f);
		Assert.Null(PopupText);
		Assert.Equal("CustomMenu", CurrentMenu);
		Assert.Null(errorsBeforeLobby);

		Press(KeyCode.E);
		Play.Wait(0.5f);
		Press(KeyCode.S, KeyCode.E);	// don't care
		Assert.Equal(C.GameType.Custom, Data.GameType);
		Assert.False(Rules.HasValidCustomRuleset());
		AssertLobbyRequested();
	}

	[Fact]
	public void FavesAreCreatedAndEditedInFavesDatShownOnTheirSlotAndReadBackOnTheNextRun() {
		StartAtMainMenu();
		OpenFromMainMenu(2);
		Assert.Equal("FavesMenu", CurrentMenu);
		Assert.True(GameObject.Find("Panel1/FavesMenu/PanelIcon/EmptyIndicator") != null);
		Press(KeyCode.E);	// create, on the first slot
		Play.Wait(1.5f);
		Assert.Equal("CreateFaveMenu", CurrentMenu);
		Press(KeyCode.E, KeyCode.S, KeyCode.E, KeyCode.Z);	// bounce walls, sync thrust, save
		Play.Wait(2f);
		Assert.Equal("FavesMenu", CurrentMenu);
		Assert.Equal(Sorted("deadly bullet", "bounce walls", "naked", "sync thrust"), Signals(Rules.GetFave(0)));
		Assert.True(File.Exists(Path.Combine(Play.DataDir, "faves.dat")));
		Assert.Empty(Rules.GetFave(1));
		Assert.Equal(0, Data.PanelSelected);

		// slot 1 is filled: its empty mark goes (seen once another panel has the focus) and its rule icons show the
		// non-default rules when it has the focus again; slot 3 stays empty
		Press(KeyCode.D);
		Play.Wait(0.5f);
		Assert.False(Slot(0).Find("PanelIcon/EmptyIndicator").gameObject.activeSelf);
		Assert.True(Slot(2).Find("PanelIcon/EmptyIndicator").gameObject.activeSelf);
		Press(KeyCode.A);
		Play.Wait(0.5f);
		string[] icons = Slot(0).Find("FaveRules/Icons").GetComponentsInChildren<tk2dSprite>().Select(i => i.CurrentSprite.name).ToArray();
		Assert.Equal(new[] { "ruleIconWallBounce", "ruleIconSyncThrust" }, icons);
		Assert.Equal(Vector3.one, Slot(0).Find("FaveRules/Icons").localScale);

		Press(KeyCode.S, KeyCode.E);	// edit: the fave's rules come pre-toggled
		Play.Wait(1.5f);
		Assert.Equal("EditFaveMenu", CurrentMenu);
		Assert.NotNull(GameObject.Find("EditFaveMenu/Title0"));
		Assert.Null(GameObject.Find("EditFaveMenu/Title1"));
		Assert.Equal(new[] { "bounce walls", "sync thrust" }, UnityEngine.Object.FindObjectsOfType<RuleToggle>().Where(t => t.IsToggledOn).Select(t => t.name).OrderBy(s => s).ToArray());
		Press(KeyCode.D, KeyCode.E, KeyCode.Z);	// shielded too, save
		Play.Wait(2f);
		string[] edited = Sorted("deadly bullet", "bounce walls", "shielded", "sync thrust");
		Assert.Equal(edited, Signals(Rules.GetFave(0)));
		Play.NoErrors();

		Scenes.Start("MainMenuScene");	// the next run, same save folder
		Play.Wait(1f);
		Assert.Equal(edited, Signals(Rules.GetFave(0)));
		Assert.Empty(Rules.GetFave(1));
	}

	[Fact]
	public void SavingOverAFaveAndErasingOneAskFirstAndOnlyYesChangesIt() {
		StartAtMainMenu();
		OpenFromMainMenu(1);
		Press(KeyCode.E, KeyCode.Z);	// bounce walls, then to the saves
		Play.Wait(2f);
		Assert.Equal("SavesMenu", CurrentMenu);
		Press(KeyCode.E);	// save here (slot 1)
		Play.Wait(1.5f);
		Assert.Equal("CustomMenu", CurrentMenu);
		string[] first = Sorted("deadly bullet", "bounce walls", "naked");
		Assert.Equal(first, Signals(Rules.GetFave(0)));

		Press(KeyCode.E, KeyCode.Z);	// bounce walls off, to the saves again: slot 1 now offers to overwrite
		Play.Wait(2f);
		Press(KeyCode.E);
		Play.Wait(0.5f);
		Assert.Equal("ovewrite this fave?", PopupText);
		Press(KeyCode.E);	// ...no
		Play.Wait(0.5f);
		Assert.Equal(first, Signals(Rules.GetFave(0)));
		Assert.Equal("SavesMenu", CurrentMenu);
		Press(KeyCode.E);
		Play.Wait(0.5f);
		Press(KeyCode.S, KeyCode.E);	// heck yes
		Play.Wait(1.5f);
		Assert.Equal(Sorted(Defaults), Signals(Rules.GetFave(0)));
		Assert.Equal("CustomMenu", CurrentMenu);

		Press(KeyCode.Q);
		Play.Wait(1f);
		OpenFromMainMenu(2);
		Assert.Equal("FavesMenu", CurrentMenu);
		Press(KeyCode.S, KeyCode.S, KeyCode.E);	// erase
		Play.Wait(0.5f);
		Assert.Equal("erase this fave?", PopupText);
		Press(KeyCode.E);	// aw heck no
		Play.Wait(0.5f);
		Assert.Equal(Sorted(Defaults), Signals(Rules.GetFave(0)));
		Press(KeyCode.E);
		Play.Wait(0.5f);
		Press(KeyCode.S, KeyCode.E);	// absolutely
		Play.Wait(1f);
		Assert.Empty(Rules.GetFave(0));
		Assert.Equal(1f, Alpha("Panel0/FavesMenu/Menu/EmptyMenuOptionManager/Create"));	// the slot offers create again
		Play.NoErrors();
	}

	[Fact]
	public void TheSectorCarouselListsRandomAndUnlockedSectorsAndRandomGoesToTheLobby() {
		StartAtMainMenu(sector1: true);
		OpenFromMainMenu(1);
		Press(KeyCode.S, KeyCode.S, KeyCode.E);	// play the default rules: a sector is unlocked, so pick one first
		Play.Wait(1.5f);
		Assert.Equal("StageSelectMenu", CurrentMenu);
		string[] items = GameObject.Find("SectorCarousel/CarouselItems").GetComponentsInChildren<CarouselItem>().Select(i => i.Text).ToArray();
		Assert.Equal(new[] { "random", "sector 0", "sector 1" }, items);
		Assert.Equal("random", FocusedItem("SectorCarousel"));

		Cycle(KeyCode.D, KeyCode.D, KeyCode.D);	// stops at the last unlocked sector
		Assert.Equal("sector 1", FocusedItem("SectorCarousel"));
		Cycle(KeyCode.A, KeyCode.A);
		Assert.Equal("random", FocusedItem("SectorCarousel"));
		Press(KeyCode.E);
		Assert.True(Data.RandomizedSector);
		Assert.Equal(-1, Data.SectorNumber);
		Assert.Equal(C.GameType.Custom, Data.GameType);
		AssertLobbyRequested();
	}

	[Fact]
	public void PauseWithMenu2OnASectorOpensItsSecretStageCarouselWhosePickForcesTheStage() {
		StartAtMainMenu(sector1: true);
		OpenFromMainMenu(1);
		Press(KeyCode.S, KeyCode.S, KeyCode.E);
		Play.Wait(1.5f);
		Cycle(KeyCode.D, KeyCode.D);
		Program.Run("X+Escape");	// misc 2 and pause together
		Play.Wait(1f);
		Assert.Equal(1, Data.SectorNumber);
		Assert.Null(GameObject.Find("SectorCarousel"));
		string[] stages = GameObject.Find("StageCarousel/CarouselItems").GetComponentsInChildren<CarouselItem>().Select(i => i.Text).ToArray();
		Assert.Equal(new[] { "the rift", "sector e", "the agency" }, stages);

		Press(KeyCode.Q);	// back to the sectors, still on sector 1
		Play.Wait(1f);
		Assert.Null(GameObject.Find("StageCarousel"));
		Assert.Equal("StageSelectMenu", CurrentMenu);
		Program.Run("X+Escape");	// misc 2 and pause together
		Play.Wait(1f);
		Cycle(KeyCode.D);
		Assert.Equal("sector e", FocusedItem("StageCarousel"));
		Press(KeyCode.E);
		Assert.Equal(1, Data.ForcedStage);
		Assert.Equal(1, Data.SectorNumber);
		Assert.False(Data.RandomizedSector);
		AssertLobbyRequested();
	}

	[Fact]
	public void PartySlidersSetRoundsMinutesAndRespawnsFromTheirMinimums() {
		StartAtMainMenu();
		OpenFromMainMenu(3);
		Assert.Equal("PartyMenu", CurrentMenu);
		Press(KeyCode.D, KeyCode.D, KeyCode.S, KeyCode.D, KeyCode.S, KeyCode.D, KeyCode.S);	// rounds 1+2, minutes 1+1, respawns 0+1
		Assert.Equal("3", GameObject.Find("RoundsToWin/Slider/Button/Value").GetComponent<tk2dTextMesh>().text);
		Press(KeyCode.E);	// let's party
		Assert.Equal(C.GameType.Party, Data.GameType);
		Assert.Equal(3, Data.RoundsToWin);
		Assert.Equal(120f, Data.TimeLimit);
		Assert.Equal(1, Data.Respawns);
		AssertLobbyRequested();
	}

	[Fact]
	public void ThePartyWheelStopsOnAWedgeAndDealsItsPresetOrChaosRuleset() {
		StartAtMainMenu();
		OpenFromMainMenu(3);
		PartyWheel wheel = UnityEngine.Object.FindObjectOfType<PartyWheel>();
		bool picked = false;
		wheel.OnPresetSelected += () => picked = true;
		wheel.OnRandomRulesetSelected += n => picked = true;
		wheel.StartSpin();	// as the game's party prep does once shown
		for (int i = 0; i < 300 && !picked; i++) {
			Play.Wait(0.1f);
		}
		Assert.True(picked);
		PartyWedge wedge = UnityEngine.Object.FindObjectsOfType<PartyWedge>().Single(w => w.IsFocused);
		float angle = wedge.transform.rotation.eulerAngles.z;
		Assert.True(angle < 1f || angle > 359f, "wedge at " + angle);
		if (wedge.IsPresetWedge) {
			Assert.Equal(Signals(Rules.GetPresetRuleset(wedge.WedgeIndex)), Signals(Data.Ruleset));
		} else {
			Assert.Equal(wedge.WedgeIndex, Data.Ruleset.Count(r => !Rules.IsRuleDefault(r)));
		}
		Play.NoErrors();
	}
}
