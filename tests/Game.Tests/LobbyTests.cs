using System.Collections.Generic;
using InControl;
using UnityEngine;
using Xunit;

// The lobby (WaitingRoomScene) as players drive it. Keys: P0 E select/shoot, Q back, A/D turn, S down, Esc pause;
// P1 Y select/shoot, R back, 5 pause; P2 O select, U back. Pads: Cross (Action1) select, Circle (Action2) back,
// Triangle (Action4) switch aim, Options pause, left stick to move in menus and aim.
public class LobbyTests {
	private static void Enter() {
		Play.Start(WaitingRoomScene.Name);
		Play.Wait(0.6f);
	}

	// Select to open the name carousel, select again to take the name shown.
	private static void Join(KeyCode select) {
		Play.Key(select);
		Play.Wait(0.1f);
		Play.Key(select);
		Play.Wait(0.4f);
	}

	// One frame of a pad button (or a stick pushed one way), then let go.
	private static void Press(InputDevice pad, InputControlType control, float value = 1f) {
		pad.SetControlState(control, value);
		Engine.Step();
		pad.SetControlState(control, 0f);
		Engine.Step();
	}

	private static GameObject Find(string path) {
		return GameObject.Find(path);
	}

	private static string Text(string path) {
		return Find(path).GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>
	/// A ship counts as shown while its PlayerSpawn mesh renderer is enabled.
	/// </summary>
	private static bool ShipShown(int id) {
		return Find("PlayerQuad" + id + "/Player").GetComponentInChildren<PlayerSpawn>().GetComponent<MeshRenderer>().enabled;
	}

	private static bool LockedIn(int id) {
		// Locking in shrinks the ShootToStart target; below 0.8 counts as locked.
		return Find("PlayerQuad" + id + "/ShootToStart").transform.localScale.x < 0.8f;
	}

	private static bool OptionsShown(int id) {
		return Find("PlayerQuad" + id + "/OptionsMenuContainer/OptionsMenu").GetComponent<PlayerOptionsMenu>().IsShown;
	}

	private static string ControlsPath(int id) {
		return "PlayerQuad" + id + "/ControlsMenuContainer/ControlsMenu/";
	}

	private static string Icon(string option) {
		return Find(option + "/ButtonIcon").GetComponent<tk2dSprite>().CurrentSprite.name;
	}

	private static float CountdownAlpha() {
		return Find("Lobby/LobbyTimer/Countdown").GetComponent<tk2dTextMesh>().color.a;
	}

	// Records the scene loads and the errors logged before each, so another scene's builder can't fail a lobby test.
	private sealed class Loads : System.IDisposable {
		/// <summary>
		/// ErrorsBefore gathers the errors logged up to each load. At is the time of the last load,
		/// and −1 until there is one.
		/// </summary>
		public readonly List<string> Scenes = new List<string>(), ErrorsBefore = new List<string>();
		public float At = -1f;

		public Loads() {
			// The event is on Engine, which outlives this object, so it must be disposed (as the
			// using blocks do) or later tests would keep recording.
			Engine.SceneLoading += Loaded;
		}

		private void Loaded(string scene) {
			Scenes.Add(scene);
			// Errors logged after the load come from the next scene and are deliberately left out.
			ErrorsBefore.AddRange(Engine.Errors);
			At = Time.time;
		}

		public void Dispose() {
			Engine.SceneLoading -= Loaded;
		}
	}

	[Fact]
	public void KeyboardsDriveTheirOwnQuadsAndAPluggedInPadTakesOverTheFirst() {
		Enter();
		Play.Key(KeyCode.Y);
		Play.Wait(0.1f);
		// The second keyboard (Y) opens quad 1's carousel and leaves quad 0 alone.
		Assert.NotNull(Find("PlayerQuad1/NameCarousel"));
		Assert.Null(Find("PlayerQuad0/NameCarousel"));

		InputDevice pad = C.Player0PS4Controller;
		InputManager.AttachDevice(pad);
		Play.Wait(0.1f);
		Play.Key(KeyCode.E);
		// Once a pad is attached, E no longer drives quad 0.
		Assert.Null(Find("PlayerQuad0/NameCarousel"));
		Press(pad, InputControlType.Action1);
		Play.Wait(0.1f);
		string shown = Text("PlayerQuad0/NameCarousel/Name");
		Press(pad, InputControlType.LeftStickX, 1f);
		Assert.NotEqual(shown, Text("PlayerQuad0/NameCarousel/Name"));
		Press(pad, InputControlType.Action1);
		Play.Wait(0.4f);
		Assert.True(ShipShown(0));

		// Modern aim: the ship turns to where the stick points (right = 270°).
		pad.SetControlState(InputControlType.LeftStickX, 1f);
		Play.Wait(0.6f);
		pad.SetControlState(InputControlType.LeftStickX, 0f);
		Assert.Equal(270f, Find("PlayerQuad0/Player").GetComponent<Rigidbody2D>().rotation, 1);

		// A PS4 pad pauses with Options; Circle closes the menu.
		Press(pad, InputControlType.Options);
		Play.Wait(0.4f);
		Assert.True(OptionsShown(0));
		Press(pad, InputControlType.Action2);
		Play.Wait(0.4f);
		Assert.False(OptionsShown(0));

		// Unplugged: the first keyboard is player 0's again.
		InputManager.DetachDevice(pad);
		Play.Wait(0.1f);
		Play.Key(KeyCode.Escape);
		Play.Wait(0.4f);
		Assert.True(OptionsShown(0));
		Play.NoErrors();
	}

	[Fact]
	public void APlayerPicksANameToJoinBacksOutAndTheLastOneOutLeavesForTheMainMenu() {
		Enter();
		Play.Key(KeyCode.E);
		Play.Wait(0.1f);
		// The join prompt is gone once the carousel opens.
		Assert.Null(Find("PlayerQuad0/PlayerPrompt"));
		string first = Text("PlayerQuad0/NameCarousel/Name");
		Play.Key(KeyCode.D);
		string picked = Text("PlayerQuad0/NameCarousel/Name");
		Assert.NotEqual(first, picked);
		Assert.Contains(first, C.Names);
		Assert.Contains(picked, C.Names);
		Play.Key(KeyCode.E);
		Play.Wait(0.4f);
		GameData data = Singleton<GameData>.Instance;
		Assert.Equal(1, data.NumPlayers);
		Assert.True(data.IsPlayerEnabled(0));
		Assert.Equal(picked, data.GetPlayerName(0));
		Assert.True(ShipShown(0));
		Assert.Equal(Find("PlayerQuad0/PlayerSpawn0").transform.position, Find("PlayerQuad0/Player").transform.position);
		Assert.True(Find("Lobby/StartPrompt/Text").GetComponent<Transition>().IsOnScreen);

		Play.Key(KeyCode.Q);
		Play.Wait(0.1f);
		Assert.NotNull(Find("PlayerQuad0/NameCarousel"));
		Assert.False(ShipShown(0));
		// Backing out of the ship reopens the carousel, drops the player count and clears the
		// name.
		Assert.Equal(0, data.NumPlayers);
		Assert.Equal(string.Empty, data.GetPlayerName(0));
		Play.Key(KeyCode.Q);
		// A second back closes the carousel and brings the prompt back.
		Assert.NotNull(Find("PlayerQuad0/PlayerPrompt"));

		using (Loads loads = new Loads()) {
			// Nobody leaves while someone is choosing a name.
			Play.Key(KeyCode.Y);
			Play.Key(KeyCode.Q);
			Play.Wait(1f);
			Assert.Empty(loads.Scenes);
			// Player 1 backs out of the carousel, so nobody is choosing and Q may leave.
			Play.Key(KeyCode.R);
			Play.Key(KeyCode.Q);
			Play.Wait(1f);
			Assert.Equal(new[] { "MainMenuScene" }, loads.Scenes);
			Assert.Empty(loads.ErrorsBefore);
		}
	}

	[Fact]
	public void AShipThatCrashesIntoTheGuardsSpawnsAgain() {
		Enter();
		Join(KeyCode.E);
		bool crashed = false;
		// Holds thrust for up to 180 frames until the ship crashes and is hidden.
		for (int i = 0; i < 180 && !crashed; i++) {
			Input.SetKey(KeyCode.W, true);
			Engine.Step();
			crashed = !ShipShown(0);
		}
		Input.SetKey(KeyCode.W, false);
		Assert.True(crashed);
		// The crash is counted exactly once.
		Assert.Equal(1f, Singleton<StatTracker>.Instance.GetStat(0, "Crashes"));
		Play.Wait(0.5f);
		Assert.True(ShipShown(0));
		Assert.Equal(Find("PlayerQuad0/PlayerSpawn0").transform.position, Find("PlayerQuad0/Player").transform.position);
		Play.NoErrors();
	}

	[Fact]
	public void TwoPlayersShootTheirTargetsAndTheCountdownStartsTheGameWithThem() {
		Enter();
		Join(KeyCode.E);
		Join(KeyCode.Y);
		GameData data = Singleton<GameData>.Instance;
		string[] names = { data.GetPlayerName(0), data.GetPlayerName(1) };
		Play.Key(KeyCode.E);
		Play.Wait(0.8f);
		Assert.True(LockedIn(0));
		Assert.False(LockedIn(1));
		// One player locked in alone shows no countdown.
		Assert.Equal(0f, CountdownAlpha());

		using (Loads loads = new Loads()) {
			Play.Key(KeyCode.Y);
			float pressedAt = Time.time;
			Play.Wait(1f);
			Assert.True(LockedIn(1));
			Assert.Equal(1f, CountdownAlpha());
			Assert.Equal("3", Text("Lobby/LobbyTimer/Countdown"));
			Play.Wait(2.2f);
			Assert.Equal("2", Text("Lobby/LobbyTimer/Countdown"));
			Play.Wait(1f);
			Assert.Equal("1", Text("Lobby/LobbyTimer/Countdown"));
			Play.Wait(0.8f);
			// Out of time: the guards drop and the quads leave.
			Assert.Null(Find("Lobby/BulletGuards"));
			Assert.False(Find("PlayerQuad0").GetComponent<Transition>().IsOnScreen);
			Assert.Empty(loads.Scenes);
			Play.Wait(2.3f);
			Assert.Equal(new[] { "GameScene" }, loads.Scenes);
			// The waits after pressedAt add up to 1 + 2.2 + 1 + 0.8 + 2.3 = 7.3 s, so the load
			// must have come between 6.5 and 7.2 s after the second lock-in.
			Assert.InRange(loads.At - pressedAt, 6.5f, 7.2f);
			Assert.Empty(loads.ErrorsBefore);
		}
		Assert.Equal(2, data.NumPlayers);
		// The names picked in the lobby carry into the game unchanged.
		Assert.Equal(names, new[] { data.GetPlayerName(0), data.GetPlayerName(1) });
	}

	[Fact]
	public void APadPlayerSwitchesAimRemapsShootingOntoThrustAndRestoresTheDefaults() {
		Play.Start(WaitingRoomScene.Name);
		InputDevice pad = C.Player0PS4Controller;
		Play.Wait(0.6f);
		InputManager.AttachDevice(pad);	// plugged in while the lobby is up
		Play.Wait(0.1f);
		// Two selects, as in Join: open the carousel, then take the name shown.
		Press(pad, InputControlType.Action1);
		Press(pad, InputControlType.Action1);
		Play.Wait(0.4f);
		string card = "PlayerQuad0/ControlTutorial/Content/AimStyle/CurrentAimStyle";
		Assert.Equal("modern", Text(card));
		// Triangle switches the aim style on the tutorial card.
		Press(pad, InputControlType.Action4);
		Assert.Equal("classic", Text(card));
		Assert.NotNull(Find("PlayerQuad0/ControlTutorial/Content/ClassicControls"));
		Assert.Null(Find("PlayerQuad0/ControlTutorial/Content/ModernControls"));

		Press(pad, InputControlType.Options);
		Play.Wait(0.4f);
		Press(pad, InputControlType.LeftStickY, -1f);
		// Options, then down once and select, opens the controls menu.
		Press(pad, InputControlType.Action1);
		Play.Wait(0.8f);
		string classic = ControlsPath(0) + "ClassicMenuOptions/";
		Assert.Equal("aim: classic", Text(classic + "Row0/MenuOption0"));

		// Turn left onto the stick pushed right: turn right loses it until it takes the stick pushed left.
		for (int i = 0; i < 3; i++) {
			Press(pad, InputControlType.LeftStickY, -1f);
		}
		Press(pad, InputControlType.Action1);
		Press(pad, InputControlType.LeftStickX, 1f);
		Assert.NotNull(Find(classic + "Row3/MenuOption4/NilPrompt"));
		Press(pad, InputControlType.LeftStickX, 1f);
		Press(pad, InputControlType.Action1);
		Press(pad, InputControlType.LeftStickX, -1f);
		Assert.Null(Find(classic + "Row3/MenuOption4/NilPrompt"));
		// After the swap, the left turn takes the stick pushed right and the right turn takes the
		// stick pushed left.
		Assert.Equal(new Vector2(1f, 0f), PlayerConfigManager.Instance.GetClassicAimVectorL(0));
		Assert.Equal(new Vector2(-1f, 0f), PlayerConfigManager.Instance.GetClassicAimVectorR(0));
		for (int i = 0; i < 3; i++) {
			Press(pad, InputControlType.LeftStickY, 1f);
		}
		// Back up on row 0, select flips the aim style to modern, and the card follows it.
		Press(pad, InputControlType.Action1);
		string grid = ControlsPath(0) + "ModernMenuOptions/";
		Assert.Equal("aim: modern", Text(grid + "Row0/MenuOption0"));
		Assert.Null(Find(ControlsPath(0) + "ClassicMenuOptions"));
		Assert.Equal("modern", Text(card));
		// One press, one switch, either way.
		Press(pad, InputControlType.Action1);
		Assert.Equal("classic", Text(card));
		Press(pad, InputControlType.Action1);
		Assert.Equal("modern", Text(card));

		// Shoot onto Cross, which thrust holds: thrust is cleared and the menu stays until it has a button again.
		Press(pad, InputControlType.LeftStickY, -1f);
		Press(pad, InputControlType.LeftStickY, -1f);
		Press(pad, InputControlType.Action1);
		Press(pad, InputControlType.Action1);
		Assert.Equal("ps4_Action1", Icon(grid + "Row2/MenuOption2"));
		Assert.NotNull(Find(grid + "Row1/MenuOption1/NilPrompt"));
		Press(pad, InputControlType.Action2);
		Play.Wait(0.5f);
		Assert.NotNull(Find(grid + "Row1/MenuOption1"));
		Press(pad, InputControlType.LeftStickY, 1f);
		Press(pad, InputControlType.Action1);
		// Square gives thrust a button again, which clears its NilPrompt.
		Press(pad, InputControlType.Action3);
		Assert.Null(Find(grid + "Row1/MenuOption1/NilPrompt"));
		Assert.Equal("ps4_Action3", Icon(grid + "Row1/MenuOption1"));

		// Defaults: thrust on Cross, shoot on Square.
		for (int i = 0; i < 5; i++) {
			Press(pad, InputControlType.LeftStickY, -1f);
		}
		Press(pad, InputControlType.LeftStickX, 1f);
		Press(pad, InputControlType.Action1);
		Assert.Equal("ps4_Action1", Icon(grid + "Row1/MenuOption1"));
		Assert.Equal("ps4_Action3", Icon(grid + "Row2/MenuOption2"));

		// Thrust onto R1; once the menus are closed, Options still pauses.
		for (int i = 0; i < 5; i++) {
			Press(pad, InputControlType.LeftStickY, 1f);
		}
		Press(pad, InputControlType.Action1);
		Press(pad, InputControlType.RightBumper);
		Assert.Equal("ps4_RightBumper", Icon(grid + "Row1/MenuOption1"));
		// Two backs close the controls menu and then the options menu.
		Press(pad, InputControlType.Action2);
		Play.Wait(0.8f);
		Press(pad, InputControlType.Action2);
		Play.Wait(0.5f);
		Assert.False(OptionsShown(0));
		Assert.True(ShipShown(0));
		Press(pad, InputControlType.Options);
		Play.Wait(0.4f);
		Assert.True(OptionsShown(0));
		Play.NoErrors();
	}

	[Fact]
	public void AKeyboardPlayerShootsTheOptionsBumperAndRebindsShooting() {
		Enter();
		Join(KeyCode.E);
		// Turn right (D) until facing the bumper, and shoot it.
		Rigidbody2D body = Find("PlayerQuad0/Player").GetComponent<Rigidbody2D>();
		Input.SetKey(KeyCode.D, true);
		// Turns while the rotation is still 0 or above 270. The 300-frame bound keeps a turn that
		// never gets there from hanging the test.
		for (int i = 0; i < 300 && (body.rotation == 0f || body.rotation > 270f); i++) {
			Engine.Step();
		}
		Input.SetKey(KeyCode.D, false);
		Assert.InRange(body.rotation, 1f, 270f);
		Play.Key(KeyCode.E);
		Play.Wait(1.2f);
		Assert.True(OptionsShown(0));
		// Shooting the bumper opens the options menu without locking the player in.
		Assert.False(LockedIn(0));

		Play.Key(KeyCode.S);
		Play.Key(KeyCode.E);
		Play.Wait(0.8f);
		string shoot = ControlsPath(0) + "KeyboardClassicMenuOptions/Row1/MenuOption1";
		Assert.Equal("e", Text(shoot + "/ButtonIcon/Key"));
		Play.Key(KeyCode.S);
		Play.Key(KeyCode.E);
		Play.Wait(0.1f);
		Assert.NotNull(Find(shoot + "/AddNewPrompt"));
		Play.Key(KeyCode.K);
		Play.Wait(0.1f);
		Assert.Null(Find(shoot + "/AddNewPrompt"));
		Assert.Equal("k", Text(shoot + "/ButtonIcon/Key"));
		// The tutorial card shows the new shoot key too.
		Assert.Equal("k", Text("PlayerQuad0/ControlTutorial/Content/ClassicControls/Shoot/ButtonImage/Key"));

		Play.Key(KeyCode.Q);
		Play.Wait(0.8f);
		Play.Key(KeyCode.Q);
		Play.Wait(0.8f);
		Assert.True(ShipShown(0));
		Play.Key(KeyCode.E);
		Play.Wait(0.3f);
		// The old key no longer fires; only the newly bound K does.
		Assert.DoesNotContain(Object.FindObjectsOfType<Bullet>(), b => b.IsActive);
		Play.Key(KeyCode.K);
		Play.Wait(0.3f);
		Assert.Contains(Object.FindObjectsOfType<Bullet>(), b => b.IsActive);
		Play.NoErrors();
	}

	[Fact]
	public void TheCountdownWaitsForEveryoneJoiningAndStopsWhenALockedPlayerBacksOut() {
		Enter();
		Join(KeyCode.E);
		Join(KeyCode.Y);
		Play.Key(KeyCode.O);
		Play.Key(KeyCode.E);
		Play.Key(KeyCode.Y);
		// Player 2 is still choosing a name, so the countdown stays hidden even though players 0
		// and 1 are locked in.
		Play.Wait(2f);
		Assert.True(LockedIn(0) && LockedIn(1));
		Assert.Equal(0f, CountdownAlpha());

		// Player 2 stops choosing a name: everyone left is locked in.
		Play.Key(KeyCode.U);
		Play.Wait(2.5f);
		// 2.5 s after everyone left is locked in, the countdown reads 2.
		Assert.Equal("2", Text("Lobby/LobbyTimer/Countdown"));

		// Back unlocks first (the player stays in), and the countdown hides and starts over.
		Play.Key(KeyCode.Q);
		Play.Wait(0.5f);
		Assert.False(LockedIn(0));
		Assert.True(ShipShown(0));
		Assert.Equal(2, Singleton<GameData>.Instance.NumPlayers);
		Assert.Equal(0f, CountdownAlpha());
		Assert.Equal("3", Text("Lobby/LobbyTimer/Countdown"));
		Play.Key(KeyCode.Q);
		Play.Wait(0.1f);
		Assert.False(ShipShown(0));
		Assert.Equal(1, Singleton<GameData>.Instance.NumPlayers);

		// A locked player in the options menu holds the countdown too.
		Play.Key(KeyCode.E);
		Play.Wait(0.4f);
		Play.Key(KeyCode.E);
		Play.Wait(2f);
		Assert.Equal("3", Text("Lobby/LobbyTimer/Countdown"));
		Play.Key(KeyCode.Alpha5);
		Play.Wait(1.5f);
		Assert.True(OptionsShown(1));
		Assert.Equal("3", Text("Lobby/LobbyTimer/Countdown"));
		Play.Key(KeyCode.R);
		// Closing the menu lets the countdown run; 2.7 s later it reads 2.
		Play.Wait(2.7f);
		Assert.Equal("2", Text("Lobby/LobbyTimer/Countdown"));

		// Locked in again, then back to the lobby's prompt before the countdown starts: it doesn't start for the one left.
		Play.Key(KeyCode.R);
		Play.Wait(1f);
		Play.Key(KeyCode.Y);
		Play.Wait(0.65f);
		Play.Key(KeyCode.R);
		Play.Wait(0.4f);
		Play.Key(KeyCode.R);
		Play.Wait(0.1f);
		Play.Key(KeyCode.R);
		Play.Wait(3f);
		Assert.Equal(1, Singleton<GameData>.Instance.NumPlayers);
		Assert.Equal("3", Text("Lobby/LobbyTimer/Countdown"));
		Play.NoErrors();
	}
}
