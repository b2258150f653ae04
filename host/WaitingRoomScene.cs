using System;
using UnityEngine;
using UnityEngine.Audio;

// WaitingRoomScene: the lobby where players join, pick names and lock in. The screen (±720 x ±540) holds four quads of
// 720 x 540, one per player, each with the player's ship, join prompt, name carousel, options and controls menus, start
// target, options bumper and control tutorial card; bullet guards keep each player's shots in their quad.
public static class WaitingRoomScene {
	public const string Name = "WaitingRoomScene";
	// Inside a quad (local to its centre): the ship spawns facing up at its start target; the options bumper is to its right.
	public static readonly Vector2 SpawnPoint = new Vector2(0f, -150f);
	public static readonly Vector2 StartTarget = new Vector2(0f, 120f);
	public static readonly Vector2 Bumper = new Vector2(260f, -150f);
	private static readonly Vector2[] quadCentres = { new Vector2(-360f, 270f), new Vector2(360f, 270f), new Vector2(-360f, -270f), new Vector2(360f, -270f) };

	// The prefabs the lobby loads are registered elsewhere: the managers in Prefabs.cs, ShootBullet's bullet (and the ship's
	// dummies, trails and explosions) in GameScene.Ships.cs.
	public static void Register() {
	}

	public static void Build() {
		AudioMixerGroup music = Assets.Group("Music"), sfx = Assets.Group("SFX");
		Make.Add<MessageManager>(Make.Obj("MessageManager"));
		GenericPlayerSoundManager sounds = Make.Add<GenericPlayerSoundManager>(Make.Obj("PlayerSounds"))
			.Set("playerClips", Assets.Clips("playerBlip", 4, 0.2f)).Set("mixerGroup", sfx);
		ObjectPooler pool = Make.Add<ObjectPooler>(Make.Obj("BulletPool"))
			.Set("pooledObject", Resources.Load(GameScene.BulletPath)).Set("poolSize", 8).Set("canGrow", true);

		GameObject lobby = Make.Obj("Lobby");
		GameObject quads = Make.Obj("PlayerQuads", lobby);
		FadeAudio[] loops = new FadeAudio[C.MaxPlayers];
		for (int i = 0; i < C.MaxPlayers; i++) {
			loops[i] = BuildQuad(quads, i, pool, sounds, music, sfx);
		}
		Make.Add<TransitionManager>(quads);

		Screens.Slide(Make.Text("Text", Make.Obj("StartPrompt", lobby), "shoot your target to start!").gameObject, 0f, -600f, 0.33f);

		GameObject timer = Make.Obj("LobbyTimer", lobby);
		tk2dTextMesh countdown = Make.Text("Countdown", timer);
		countdown.color = new Color(1f, 1f, 1f, 0f);
		Fade countdownFade = Make.Add<Fade>(countdown.gameObject);
		Make.Add<Timer>(timer).Set("duration", 3f);
		AudioSource drumroll = Make.Add<AudioSource>(timer);
		drumroll.playOnAwake = false;
		drumroll.outputAudioMixerGroup = sfx;
		Make.Add<FadeAudio>(timer);
		Make.Add<LobbyTimer>(timer).Set("fadeScripts", new Fade[] { countdownFade }).Set("drumrollClip", Assets.Clip("drumroll", 4f));

		GameObject guards = Make.Obj("BulletGuards", lobby);
		Guard(guards, "Middle", 0f, 0f, 20f, 1080f);
		Guard(guards, "Centre", 0f, 0f, 1440f, 20f);
		Guard(guards, "Top", 0f, 540f, 1440f, 20f);
		Guard(guards, "Bottom", 0f, -540f, 1440f, 20f);
		Guard(guards, "Left", -720f, 0f, 20f, 1080f);
		Guard(guards, "Right", 720f, 0f, 20f, 1080f);

		Make.Add<TransitionManager>(lobby);
		Make.Add<FadeAudio>(lobby);
		Make.Add<Lobby>(lobby).Set("musicClip", Assets.Clip("lobbyMusic", 60f)).Set("countdownClip", Assets.Clip("countdown", 2f))
			.Set("musicMixerGroup", music).Set("sfxMixerGroup", sfx).Set("playerLoopFades", loops);
	}

	// One player's quad. Components are added bottom-up, so menu options wake before the menus that list them.
	private static FadeAudio BuildQuad(GameObject quads, int id, ObjectPooler pool, GenericPlayerSoundManager sounds, AudioMixerGroup music, AudioMixerGroup sfx) {
		Vector2 centre = quadCentres[id];
		GameObject quad = Make.Obj("PlayerQuad" + id, quads, centre.x, centre.y);
		PlayerConfig config = BuildShip(quad, id, pool);
		Make.Obj("PlayerSpawn" + id, quad, SpawnPoint.x, SpawnPoint.y);
		Make.Text("PlayerPrompt", quad, "press select to join");

		GameObject carousel = Make.Obj("NameCarousel", quad);
		Make.Add<PlayerName>(Make.Text("Name", carousel).gameObject);
		Make.Add<NameCarousel>(carousel).Set("playerSounds", sounds);
		carousel.SetActive(false);

		PlayerOptionsMenu options = BuildOptionsMenu(Make.Obj("OptionsMenuContainer", quad), id, sounds);
		BuildControlsMenu(Make.Obj("ControlsMenuContainer", quad), id, config, sounds);
		Button<ShootToStart>(quad, "ShootToStart", StartTarget, new Vector2(160f, 60f), id, sfx);
		GameObject panel = Make.Sprite("QuadPanel", quad, "quadPanel").gameObject;
		Make.Add<Scale>(panel);
		Make.Add<QuadPanel>(panel);
		Button<OptionsBumper>(quad, "OptionsBumper", Bumper, new Vector2(40f, 200f), id, sfx).Set("optionsMenu", options);
		ControlTutorial tutorial = BuildControlTutorial(quad, id, config);

		Screens.Slide(quad, centre.x < 0f ? -800f : 800f, 0f, 0.5f);
		FadeAudio fade = Make.Add<FadeAudio>(quad);
		Make.Add<PlayerQuad>(quad).Set("playerId", id).Set("joinedMusic", Assets.Clip("joinedLoop" + id, 60f)).Set("mixerGroup", music)
			.Set("playerSounds", sounds).Set("controlTutorial", tutorial);
		return fade;
	}

	// The ship is GameScene's (the lobby's scripts use its spawn, hiding, input, thrust, turning and shooting); in the lobby
	// a ship that crashes into the quad's guards spawns again (AutoRespawn).
	private static PlayerConfig BuildShip(GameObject quad, int id, ObjectPooler pool) {
		GameObject ship = GameScene.BuildShip(quad, id, pool, "Player");
		ship.transform.localPosition = SpawnPoint;
		Make.Add<AutoRespawn>(ship.GetComponentInChildren<PlayerDeath>().gameObject);
		return ship.GetComponentInChildren<PlayerConfig>();
	}

	// Pause (or the options bumper) shows this list: close, and the controls menu.
	private static PlayerOptionsMenu BuildOptionsMenu(GameObject container, int id, GenericPlayerSoundManager sounds) {
		GameObject menu = Make.Obj("OptionsMenu", container);
		GameObject list = Make.Obj("MenuOptions", menu);
		Make.Add<BasicMenuOption>(Make.Text("Close", list, "back to the lobby").gameObject);
		Make.Add<BasicMenuOption>(Make.Text("Controls", list, "controls").gameObject);
		Cursor(list);
		Screens.Slide(list, 0f, -900f, 0.25f);
		Make.Add<MenuOptionManager>(list).Set("playerId", id).Set("playerSounds", sounds);
		Make.Add<TransitionManager>(menu);
		return Make.Add<PlayerOptionsMenu>(menu).Set("playerId", id);
	}

	// The controls menu: grids for pads with modern aim, pads with classic aim, and keyboards (in that order); (0,0) toggles the
	// aim style, the last row's second option restores the defaults. A remap option clears the same control from its group.
	private static void BuildControlsMenu(GameObject container, int id, PlayerConfig config, GenericPlayerSoundManager sounds) {
		GameObject menu = Make.Obj("ControlsMenu", container);
		Screens.Slide(Make.Text("Title", menu, "controls").gameObject, 0f, 900f, 0.25f);
		Make.Sprite("DividerLine", menu, "dividerLine");

		GameObject modern = Make.Obj("ModernMenuOptions", menu);
		Make.Add<BasicMenuOption>(Make.Text("MenuOption0", Row(modern), "aim: modern").gameObject);
		RemapMenuOption thrust = Remap(Row(modern), "MenuOption1", "thrust", C.InputActions.Thrust, id, config);
		RemapMenuOption shoot = Remap(Row(modern), "MenuOption2", "shoot", C.InputActions.Shoot, id, config);
		RemapMenuOption select = Remap(Row(modern), "MenuOption3", "select", C.InputActions.Select, id, config);
		RemapMenuOption back = Remap(Row(modern), "MenuOption4", "back", C.InputActions.Back, id, config);
		GameObject stick = Make.Text("MenuOption5", Row(modern), "aim stick").gameObject;
		Braces(stick);
		Make.Add<Move>(stick.transform.FindChild("Braces").gameObject);
		Make.Sprite("LeftStick", stick, "leftStick").transform.localPosition = new Vector3(-40f, 0f, 0f);
		Make.Sprite("RightStick", stick, "rightStick").transform.localPosition = new Vector3(40f, 0f, 0f);
		Make.Add<ModernAimToggleMenuOption>(stick).Set("playerConfig", config);
		GameObject last = Row(modern);
		RemapMenuOption pause = Remap(last, "MenuOption6", "pause", C.InputActions.Pause, id, config);
		Make.Add<BasicMenuOption>(Make.Text("MenuOption7", last, "defaults").gameObject);
		Dependents(thrust, shoot);
		Dependents(select, back, pause);
		Grid(modern, id, sounds);

		GameObject classic = Make.Obj("ClassicMenuOptions", menu);
		Make.Add<BasicMenuOption>(Make.Text("MenuOption0", Row(classic), "aim: classic").gameObject);
		thrust = Remap(Row(classic), "MenuOption1", "thrust", C.InputActions.Thrust, id, config);
		shoot = Remap(Row(classic), "MenuOption2", "shoot", C.InputActions.Shoot, id, config);
		GameObject turns = Row(classic);
		RemapMenuOption left = Remap(turns, "MenuOption3", "turn left", C.InputActions.ClassicAimL, id, config).Set("readJoystickInput", true);
		RemapMenuOption right = Remap(turns, "MenuOption4", "turn right", C.InputActions.ClassicAimR, id, config).Set("readJoystickInput", true);
		select = Remap(Row(classic), "MenuOption5", "select", C.InputActions.Select, id, config);
		back = Remap(Row(classic), "MenuOption6", "back", C.InputActions.Back, id, config);
		last = Row(classic);
		pause = Remap(last, "MenuOption7", "pause", C.InputActions.Pause, id, config);
		Make.Add<BasicMenuOption>(Make.Text("MenuOption8", last, "defaults").gameObject);
		Dependents(thrust, shoot, left, right);
		Dependents(select, back, pause);
		Grid(classic, id, sounds);

		// RemapMenuOption finds its grid by a parent named like "ClassicMenuOptions".
		GameObject keys = Make.Obj("KeyboardClassicMenuOptions", menu);
		string[] labels = { "thrust", "shoot", "turn left", "turn right", "select", "back" };
		C.InputActions[] actions = { C.InputActions.Thrust, C.InputActions.Shoot, C.InputActions.ClassicAimL, C.InputActions.ClassicAimR, C.InputActions.Select, C.InputActions.Back };
		for (int i = 0; i < actions.Length; i++) {
			Remap(Row(keys), "MenuOption" + i, labels[i], actions[i], id, config);
		}
		GameObject misc = Row(keys);
		Remap(misc, "MenuOption6", "misc 1", C.InputActions.Menu1, id, config);
		Remap(misc, "MenuOption7", "misc 2", C.InputActions.Menu2, id, config);
		last = Row(keys);
		Remap(last, "MenuOption8", "pause", C.InputActions.Pause, id, config);
		Make.Add<BasicMenuOption>(Make.Text("MenuOption9", last, "defaults").gameObject);
		Grid(keys, id, sounds);

		Make.Add<TransitionManager>(menu);
		Make.Add<PlayerControlsMenu>(menu).Set("playerConfig", config).Set("playerId", id);
	}

	private static GameObject Row(GameObject grid) {
		return Make.Obj("Row" + grid.transform.childCount, grid, 0f, 240f - 70f * grid.transform.childCount);
	}

	private static void Grid(GameObject grid, int id, GenericPlayerSoundManager sounds) {
		Cursor(grid);
		Make.Add<MenuOptionManager2D>(grid).Set("playerId", id).Set("playerSounds", sounds);
		Make.Add<TransitionManager>(grid);
	}

	private static void Cursor(GameObject menu) {
		GameObject cursor = Make.Sprite("Cursor", menu, "cursor").gameObject;
		Make.Add<Move>(cursor);
		Make.Add<MenuCursor>(cursor);
	}

	private static void Braces(GameObject option) {
		GameObject braces = Make.Obj("Braces", option);
		Make.Text("Open", braces, "[");
		Make.Text("Close", braces, "]");
	}

	private static RemapMenuOption Remap(GameObject row, string name, string label, C.InputActions action, int id, PlayerConfig config) {
		GameObject option = Make.Text(name, row, label).gameObject;
		option.transform.localPosition = new Vector3(-150f + 300f * (row.transform.childCount - 1), 0f, 0f);
		Make.Sprite("DirectionIcon", Icon(option, "ButtonIcon", action, id).gameObject);
		Make.Text("AddNewPrompt", option, "press a button");
		Make.Text("NilPrompt", option, "nil");
		Braces(option);
		return Make.Add<RemapMenuOption>(option).Set("buttonAction", action).Set("playerConfig", config).Set("dependentInputs", new RemapMenuOption[0]);
	}

	// Remapping one of these to a control another of them holds clears the other's.
	private static void Dependents(params RemapMenuOption[] group) {
		foreach (RemapMenuOption option in group) {
			option.Set("dependentInputs", Array.FindAll(group, o => o != option));
		}
	}

	// The button or key a player has on an action: a sprite, with the key's name as text.
	private static ButtonIcon Icon(GameObject parent, string name, C.InputActions action, int id) {
		GameObject icon = Make.Sprite(name, parent).gameObject;
		Make.Text("Key", icon);
		return Make.Add<ButtonIcon>(icon).Set("action", action).Set("playerId", id);
	}

	// The card shown once a player joins: the controls of their aim style (keyboards: classic) and how to switch it.
	private static ControlTutorial BuildControlTutorial(GameObject quad, int id, PlayerConfig config) {
		GameObject card = Make.Obj("ControlTutorial", quad, 0f, -40f);
		GameObject content = Make.Obj("Content", card);
		GameObject modern = Make.Obj("ModernControls", content);
		Prompt(modern, "Thrust", C.InputActions.Thrust, id);
		Prompt(modern, "Shoot", C.InputActions.Shoot, id);
		ButtonIcon aim = Prompt(modern, "Aim", C.InputActions.ModernAim, id);
		GameObject classic = Make.Obj("ClassicControls", content);
		Prompt(classic, "Thrust", C.InputActions.Thrust, id);
		Prompt(classic, "Shoot", C.InputActions.Shoot, id);
		ButtonIcon left = Prompt(classic, "TurnLeft", C.InputActions.ClassicAimL, id);
		ButtonIcon right = Prompt(classic, "TurnRight", C.InputActions.ClassicAimR, id);
		GameObject style = Make.Obj("AimStyle", content);
		Make.Text("CurrentAimStyle", style);
		Make.Text("AltAimStyle", style);
		ButtonIcon toggle = Prompt(style, "Switch", C.InputActions.Menu2, id);
		Screens.Slide(card, 0f, -900f, 0.33f);
		return Make.Add<ControlTutorial>(card).Set("playerConfig", config).Set("modernAimButton", aim).Set("turnLButton", left)
			.Set("turnRButton", right).Set("switchAimButton", toggle);
	}

	private static ButtonIcon Prompt(GameObject parent, string name, C.InputActions action, int id) {
		return Icon(Make.Text(name, parent, name.ToLower()).gameObject, "ButtonImage", action, id);
	}

	// A target the player shoots (tag LobbyTrigger: BulletCollision hands it the shooter).
	private static T Button<T>(GameObject quad, string name, Vector2 at, Vector2 size, int id, AudioMixerGroup sfx) where T : LobbyButton {
		GameObject button = Make.Sprite(name, quad, name).gameObject;
		button.transform.localPosition = at;
		button.tag = "LobbyTrigger";
		BoxCollider2D box = Make.Add<BoxCollider2D>(button);
		box.size = size;
		box.isTrigger = true;
		Make.Add<Scale>(button);
		AudioSource source = Make.Add<AudioSource>(button);
		source.playOnAwake = false;
		source.clip = Assets.Clip(name + "Hit", 0.5f);
		return Make.Add<T>(button).Set("playerId", id).Set("mixerGroup", sfx);
	}

	private static void Guard(GameObject guards, string name, float x, float y, float width, float height) {
		GameObject guard = Make.Obj(name, guards, x, y);
		guard.tag = "BulletGuard";
		Make.Add<BoxCollider2D>(guard).size = new Vector2(width, height);
	}
}
