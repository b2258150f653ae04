using UnityEngine;

// MainMenuScene: the menus reached after the splash screen.
//
// How a menu plugs in (the helpers below do each step; MainMenuScene.Rules.cs uses them too):
// - The menu is a child of "MenuManager" named as it is pushed (IntMessage "PushMenu", value = that name); the first
//   child is the root menu. Build its children first, then FinishMenu<T>: TransitionManager (brings in its children that
//   carry a Transition or TransitionManager), FadeAudio and a menuMusic clip (MenuManager cross-fades the menu music
//   without null checks), MenuPromptManager (the button prompt texts) and the Menu class with its panelState (what the
//   panel strip shows: Hidden, Subtitle, Divider or Panel). Back pops it; "MenuTransitionedOut" brings in the next one.
// - Its options: a child "MenuOptions" (Options) holding the options in order (OptionObject, then the option's children,
//   then FinishOption<T> with msgName/msgValue), then FinishOptions: the "Cursor" last, MenuOptionManager and a
//   TransitionManager. Components go on after the children they read: Awake/OnEnable run in creation order at load.
// - Panel content (a Panel-state menu): under each "PanelManager/Panel<i>" an inactive child named as the menu, with
//   PanelData (title, index), "PanelIcon" and a PanelMenu over a child MenuOptionManager (see PresetMenu).
public static partial class MainMenuScene {
	public enum Prompt { None, Back, Reset, Save, Faves }

	private static readonly string[] Presets = { "zoom", "sync", "void", "fade" };

	// The menu blips every menu, option and carousel plays (one scene object shared through the inspector).
	public static GenericPlayerSoundManager Sounds;

	public static void Register() {
		// the main menu's option list focuses its options when it wakes, so they wake first
		Engine.SetExecutionOrder(typeof(MainMenuOption), -10);
	}

	public static void Build() {
		Make.Add<MessageManager>(Make.Obj("MessageManager"));
		Make.Add<MainMenuIntro>(Make.Obj("MainMenuIntro")).Set("masterMixerGroup", Assets.Group("Master"));
		Sounds = Make.Add<GenericPlayerSoundManager>(Make.Obj("PlayerSounds"))
			.Set("playerClips", Assets.Clips("menuBlip", 4, 0.1f)).Set("mixerGroup", Assets.Group("SFX"));

		GameObject panelManager = Make.Obj("PanelManager", null, 0f, -150f);
		for (int i = 0; i < Presets.Length; i++) {
			AddPanel(panelManager, i);
		}

		GameObject menuManager = Make.Obj("MenuManager");
		AddMainMenu(menuManager);
		AddOptionsMenu(menuManager);
		AddCreditsMenu(menuManager);
		AddRuleMenus(menuManager, panelManager);
		AddPresetMenu(menuManager, panelManager);
		FinishMenu<Menu>(Make.Obj("TransitionToLobby", menuManager), Panel.State.Hidden, music: false);
		MenuManager manager = Make.Add<MenuManager>(menuManager).Set("playerSounds", Sounds);
		Make.Add<PanelManager>(panelManager).Set("menuManager", manager);

		AddButtonPrompts(manager);
		Make.Add<MainMenuListener>(Make.Obj("MainMenuListener")).Set("playerSounds", Sounds);
		AddPauseOverlay();
		Make.Add<PauseNotifier>(Make.Obj("PauseNotifier"));
	}

	// The custom-rules, faves, stage/sector select and party menus (MainMenuScene.Rules.cs), added under the
	// MenuManager after the main, options and credits menus, with their panel content under the PanelManager.
	static partial void AddRuleMenus(GameObject menuManager, GameObject panelManager);

	// --- menus ---

	// The root menu: one option list per unlock state (base, +custom and faves, +party, +chaos), picked by MainMenu.
	private static void AddMainMenu(GameObject menuManager) {
		GameObject menu = Make.Obj("MainMenu", menuManager);
		Appear(Make.Sprite("Logo", menu, "logo").gameObject, 0f, 0f, fade: 0.16f);
		string[][] lists = {
			new[] { "play", "options", "credits", "quit" },
			new[] { "play", "custom", "faves", "options", "credits", "quit" },
			new[] { "play", "custom", "faves", "party", "options", "credits", "quit" },
			new[] { "play", "custom", "faves", "party", "chaos", "options", "credits", "quit" }
		};
		GameObject[] sets = new GameObject[lists.Length];
		for (int k = 0; k < lists.Length; k++) {
			sets[k] = Options(menu, "MenuOptions" + k, -500f, 220f);
			for (int i = 0; i < lists[k].Length; i++) {
				AddMainMenuOption(sets[k], lists[k][i], -70f * i);
			}
			FinishOptions(sets[k], -90f);
			sets[k].SetActive(false);
		}
		FinishMenu<MainMenu>(menu, Panel.State.Subtitle).Set("possibleMenuOptions", sets).Set("masterMixerGroup", Assets.Group("Master"));
	}

	// An icon option with its title; the unlockable ones carry the "new" badge of their unlock.
	private static void AddMainMenuOption(GameObject options, string title, float y) {
		string msgName = "PushMenu", msgValue = null, unlock = null;
		switch (title) {
			case "play": msgValue = "PresetMenu"; break;
			case "custom": msgValue = "CustomMenu"; unlock = "CustomMenu"; break;
			case "faves": msgValue = "FavesMenu"; break;
			case "party": msgValue = "PartyMenu"; unlock = "PartyMenu"; break;
			case "chaos": msgName = "StartChaosGame"; msgValue = string.Empty; unlock = "ChaosMenu"; break;
			case "options": msgValue = "OptionsMenu"; break;
			case "credits": msgValue = "CreditsMenu"; break;
			case "quit": msgName = "ConfirmQuit"; msgValue = string.Empty; break;
		}
		GameObject go = Make.Sprite(char.ToUpper(title[0]) + title.Substring(1), options, "menuIcon_" + title).gameObject;
		go.transform.localPosition = new Vector3(0f, y, 0f);
		Appear(Make.Text("Title", go, title).gameObject, 0f, 0f, fade: 0.16f).transform.localPosition = new Vector3(80f, 0f, 0f);
		if (unlock != null) {
			GameObject badge = Make.Sprite("NewIcon", go, "newIcon").gameObject;
			badge.transform.localPosition = new Vector3(-30f, 20f, 0f);
			Appear(badge, 0f, 0f, fade: 0.16f);
			Make.Add<NewIcon>(badge).Set("associatedUnlock", unlock);
		}
		Make.Add<TransitionManager>(go);
		Make.Add<Scale>(go);
		Appear(go, 0f, 0f, fade: 0.16f, scale: 0.16f);
		FinishOption<MainMenuOption>(go, msgName, msgValue).Set("FocusScale", new Vector2(1.2f, 1.2f)).Set("UnfocusScale", Vector2.one);
	}

	// Music and sound volume sliders, resolution carousel, fullscreen and vsync toggles, clear save data; Menu1 restores defaults.
	private static void AddOptionsMenu(GameObject menuManager) {
		GameObject menu = Make.Obj("OptionsMenu", menuManager);
		Appear(Make.Text("Title", menu, "options").gameObject, 0f, 60f).transform.localPosition = new Vector3(0f, 300f, 0f);
		GameObject options = Options(menu, "MenuOptions", -300f, 180f);
		SliderMenuOption music = AddSliderOption(options, "MusicVolume", "music", "vol", 0f, 10f, 0f);
		SliderMenuOption sfx = AddSliderOption(options, "SfxVolume", "sound", "vol", 0f, 10f, -70f);
		StringCarouselMenuOption resolution = AddCarouselOption(options, "Resolution", "resolution", -140f);
		ToggleMenuOption fullscreen = AddToggleOption(options, "Fullscreen", "fullscreen", -210f);
		ToggleMenuOption vsync = AddToggleOption(options, "VSync", "vsync", -280f);
		BasicMenuOption clearData = FinishOption<BasicMenuOption>(OptionObject(options, "ClearData", "clear save data", -350f));
		FinishOptions(options, -60f);
		FinishMenu<OptionsMenu>(menu, Panel.State.Divider, Prompt.Back, Prompt.Reset)
			.Set("musicVolSlider", music).Set("sfxVolSlider", sfx).Set("resolutionCarousel", resolution)
			.Set("vsyncToggle", vsync).Set("fullscreenToggle", fullscreen).Set("clearDataMenuOption", clearData)
			.Set("masterMixerGroup", Assets.Group("Master"));
	}

	// A slider from min to max by 1: bar (frame, cap, fill) and a button showing the value with its unit.
	private static SliderMenuOption AddSliderOption(GameObject options, string name, string text, string unit, float min, float max, float y) {
		GameObject go = OptionObject(options, name, text, y);
		GameObject slider = Make.Obj("Slider", go, 300f, 0f);
		GameObject bar = Make.Obj("Bar", slider);
		Make.Sprite("Frame", bar, "sliderFrame").scale = new Vector3(200f, 1f, 1f);
		Make.Sprite("RightCap", bar, "sliderCap").transform.localPosition = new Vector3(200f, 0f, 0f);
		Make.Add<Scale>(Make.Sprite("Fill", bar, "sliderFill").gameObject).Set("duration", 0.08f);
		Make.Add<SliderBar>(bar);
		GameObject button = Make.Obj("Button", slider);
		Make.Sprite("Foreground", button, "sliderButton");
		Make.Text("Value", button);
		Make.Text("Descriptor", button).transform.localPosition = new Vector3(0f, -30f, 0f);
		Make.Add<Move>(button).Set("duration", 0.08f);
		Make.Add<SliderButton>(button).Set("description", unit);
		Make.Add<Slider>(slider).Set("minValue", min).Set("maxValue", max).Set("incrementValue", 1f);
		return FinishOption<SliderMenuOption>(go);
	}

	// A string carousel: the current item's text between two arrows, shown with its option.
	private static StringCarouselMenuOption AddCarouselOption(GameObject options, string name, string text, float y) {
		GameObject go = OptionObject(options, name, text, y);
		GameObject carousel = Make.Obj("Carousel", go, 300f, 0f);
		GameObject item = Make.Obj("ActiveItem", carousel);
		Appear(Make.Text("Text", item).gameObject, 0f, 0f, fade: 0.16f);
		Make.Add<TransitionManager>(item);
		Make.Add<CarouselItem>(item);
		GameObject indicators = Make.Obj("Indicators", carousel);
		Appear(Make.Sprite("LeftArrow", indicators, "triangle").gameObject, 0f, 0f, fade: 0.16f).transform.localPosition = new Vector3(-120f, 0f, 0f);
		Appear(Make.Sprite("RightArrow", indicators, "triangle").gameObject, 0f, 0f, fade: 0.16f).transform.localPosition = new Vector3(120f, 0f, 0f);
		Make.Add<TransitionManager>(indicators);
		Make.Add<TransitionManager>(carousel);
		Make.Add<BasicCarousel>(carousel).Set("playerSounds", Sounds);
		Make.Add<TransitionManager>(go);
		return FinishOption<StringCarouselMenuOption>(go).Set("strings", new string[0]);
	}

	// A toggle: its check mark shows while it is on.
	private static ToggleMenuOption AddToggleOption(GameObject options, string name, string text, float y) {
		GameObject go = OptionObject(options, name, text, y);
		Make.Sprite("ToggleOnIndicator", go, "checkmark").transform.localPosition = new Vector3(300f, 0f, 0f);
		return FinishOption<ToggleMenuOption>(go);
	}

	// The credits roll (pages of credits from Data/credits, built by CreditsContent from the credit prefabs); Back ends it early.
	private static void AddCreditsMenu(GameObject menuManager) {
		GameObject menu = Make.Obj("CreditsMenu", menuManager);
		GameObject content = Make.Obj("Content", menu, 0f, 250f);
		Make.Add<CreditsContent>(content)
			.Set("sectionHeadingPrefab", Engine.BuildAsset(() => Credit<CreditBehaviour>("SectionHeading", null, false)))
			.Set("shipPrefabLeft", Engine.BuildAsset(() => Credit<ShipCredit>("ShipCreditLeft", "Ship", true)))
			.Set("shipPrefabRight", Engine.BuildAsset(() => Credit<ShipCredit>("ShipCreditRight", "Ship", false)))
			.Set("companyCreditPrefab", Engine.BuildAsset(() => Credit<CreditBehaviour>("CompanyCredit", null, false)))
			.Set("pillPrefabLeft", Engine.BuildAsset(() => Credit<PillCredit>("PillCreditLeft", "Pill", true)))
			.Set("pillPrefabRight", Engine.BuildAsset(() => Credit<PillCredit>("PillCreditRight", "Pill", false)))
			.Set("omdcPrefab", Engine.BuildAsset(() => Credit<CreditBehaviour>("OmdcCredit", null, false)));
		GameObject button = Make.Sprite("ButtonImage", menu, "key_small").gameObject;
		button.transform.localPosition = new Vector3(600f, -450f, 0f);
		Make.Text("Key", button);
		Make.Add<ButtonIcon>(button).Set("action", C.InputActions.Back);
		FadeIcon(button);
		FinishMenu<CreditsMenu>(menu, Panel.State.Hidden, Prompt.Back);
	}

	// A credit prefab: title and subtitle (and a ship or pill picture) sliding in from the side, under a TransitionManager.
	private static GameObject Credit<T>(string name, string picture, bool left) where T : CreditBehaviour {
		GameObject go = Make.Obj(name);
		float side = left ? -1f : 1f;
		if (picture != null) {
			GameObject pic = Make.Sprite(picture, go, picture == "Ship" ? "creditShip" : "creditPill").gameObject;
			pic.transform.localPosition = new Vector3(-200f * side, 0f, 0f);
			if (picture == "Ship") {
				Make.Sprite("Icon", pic, "PlayerIcon_Circle");
				Make.Sprite("Trail", pic, "trail").transform.localPosition = new Vector3(0f, -40f, 0f);
				Make.Add<BabySack>(Make.Sprite("BabySack", pic, "babySack").gameObject);
			}
			Appear(pic, 900f * side, 0f, fade: 0.16f, move: 0.33f);
		}
		Appear(Make.Text("Title", go).gameObject, 900f * side, 0f, fade: 0.16f, move: 0.33f);
		GameObject subtitle = Make.Text("Subtitle", go).gameObject;
		subtitle.transform.localPosition = new Vector3(0f, -40f, 0f);
		Appear(subtitle, 900f * side, 0f, fade: 0.16f, move: 0.33f);
		Make.Add<TransitionManager>(go);
		T credit = Make.Add<T>(go);
		Color[] colors = { new Color(0.13f, 0.59f, 0.95f), new Color(0.91f, 0.12f, 0.39f), new Color(1f, 0.76f, 0.03f), new Color(0.3f, 0.69f, 0.31f) };
		if (credit is ShipCredit) {
			credit.Set("shipColors", colors).Set("trailColors", colors)
				.Set("iconSprites", new[] { "PlayerIcon_Circle", "PlayerIcon_Triangle", "PlayerIcon_Diamond", "PlayerIcon_Star" });
		} else if (credit is PillCredit) {
			credit.Set("colors", colors);
		}
		return go;
	}

	// The four preset games (zoom, sync, void, fade) as panels: left/right picks one, Select starts it.
	private static void AddPresetMenu(GameObject menuManager, GameObject panelManager) {
		for (int i = 0; i < Presets.Length; i++) {
			GameObject context = Make.Obj("PresetMenu", panelManager.transform.GetChild(i).gameObject);
			Make.Add<PanelData>(context).Set("panelTitle", Presets[i]).Set("panelIndex", i);
			Make.Sprite("PanelIcon", context, "presetIcon_" + Presets[i]);
			GameObject options = Options(context, "MenuOptions", 0f, -120f);
			FinishOption<BasicMenuOption>(Make.Text("Play", options, "play").gameObject, "StartPresetGame", Presets[i]);
			FinishOptions(options, -60f, transition: false);
			Make.Add<PanelMenu>(context);
			context.SetActive(false);
		}
		GameObject menu = Make.Obj("PresetMenu", menuManager);
		Appear(Make.Text("Title", menu, "pick a game").gameObject, 0f, 60f).transform.localPosition = new Vector3(0f, 300f, 0f);
		FinishMenu<Menu>(menu, Panel.State.Panel, Prompt.Back).GetComponent<TransitionManager>().Set("enterDelay", 0.5f);
	}

	// --- the shared structure ---

	// A panel of the strip: scales between hidden/subtitle/divider/panel, slides and recolours on focus, plays its loop when focused.
	private static void AddPanel(GameObject panelManager, int index) {
		GameObject panel = Make.Obj("Panel" + index, panelManager);
		panel.AddComponent<tk2dSprite>().SetSprite("panel");
		Make.Text("PanelTitle", panel).transform.localPosition = new Vector3(0f, 40f, 0f);
		Make.Add<Move>(panel).Set("duration", 0.16f);
		Make.Add<Scale>(panel);
		Make.Add<ChangeColor>(panel);
		Make.Add<FadeAudio>(panel).Set("mixerGroup", Assets.Group("Panels"));
		Make.Add<Panel>(panel).Set("focusedMusic", Assets.Clip("panelLoop" + index, 8f)).Set("mixerGroup", Assets.Group("Panels"))
			.Set("subtitleScale", new Vector2(1f, 0.2f)).Set("dividerScale", new Vector2(1f, 0.05f)).Set("panelScale", Vector2.one)
			.Set("focusColor", Color.white).Set("unfocusColor", new Color(0.5f, 0.5f, 0.5f));
	}

	// Back / reset / save-or-faves prompts along the bottom, each with the controlling player's button.
	private static void AddButtonPrompts(MenuManager menuManager) {
		GameObject prompts = Make.Obj("ButtonPromptManager", null, 640f, -480f);
		C.InputActions[] actions = { C.InputActions.Back, C.InputActions.Menu1, C.InputActions.Menu2 };
		for (int i = 0; i < actions.Length; i++) {
			GameObject prompt = Make.Obj("ButtonPrompt" + i, prompts, -180f * i, 0f);
			Make.Text("Text", prompt).transform.localPosition = new Vector3(40f, 0f, 0f);
			ButtonIconObject("ButtonIcon", prompt, actions[i]);
			Appear(prompt, 0f, -120f, move: 0.16f);
			Make.Add<ButtonPrompt>(prompt);
		}
		Make.Add<ButtonPromptManager>(prompts).Set("menuManager", menuManager);
	}

	// Dims the screen while a popup pauses the menus, with the controlling player's select and back buttons.
	private static void AddPauseOverlay() {
		GameObject overlay = Make.Obj("PauseOverlay");
		GameObject background = Make.Sprite("Background", overlay, "pauseOverlay").gameObject;
		Appear(background, 0f, 0f, fade: 0.16f, pauseImmune: true).Set("onscreenAlpha", 0.66f);
		FadeIcon(ButtonIconObject("SelectIcon", overlay, C.InputActions.Select), true).transform.localPosition = new Vector3(-100f, -300f, 0f);
		FadeIcon(ButtonIconObject("BackIcon", overlay, C.InputActions.Back), true).transform.localPosition = new Vector3(100f, -300f, 0f);
		Make.Add<TransitionManager>(overlay);
		Make.Add<PauseOverlay>(overlay);
	}

	private static GameObject ButtonIconObject(string name, GameObject parent, C.InputActions action) {
		GameObject icon = Make.Sprite(name, parent, "key_small").gameObject;
		Make.Text("Key", icon);
		Make.Add<ButtonIcon>(icon).Set("action", action);
		return icon;
	}

	// A button icon (sprite with its "Key" text) that fades in and out with both.
	public static GameObject FadeIcon(GameObject icon, bool pauseImmune = false) {
		Appear(icon, 0f, 0f, fade: 0.16f, pauseImmune: pauseImmune);
		Appear(icon.transform.FindChild("Key").gameObject, 0f, 0f, fade: 0.16f, pauseImmune: pauseImmune);
		Make.Add<TransitionManager>(icon);
		return icon;
	}

	// --- helpers for menus and options ---

	// The menu's components, once its children are built (see the top comment).
	public static T FinishMenu<T>(GameObject menu, Panel.State panelState, Prompt action2 = Prompt.None, Prompt action3 = Prompt.None, Prompt action4 = Prompt.None, bool music = true) where T : Menu {
		if (music) {
			Make.Add<TransitionManager>(menu);
			Make.Add<FadeAudio>(menu).Set("mixerGroup", Assets.Group("Music"));
		}
		Make.Add<MenuPromptManager>(menu).Set("promptAction2", (int)action2).Set("promptAction3", (int)action3).Set("promptAction4", (int)action4);
		T m = Make.Add<T>(menu).Set("panelState", panelState).Set("playerSounds", Sounds);
		if (music) {
			m.Set("menuMusic", Assets.Clip(menu.name + "Music", 8f)).Set("mixerGroup", Assets.Group("Music"));
		}
		return m;
	}

	// An option list's object (its options go in as children, top to bottom).
	public static GameObject Options(GameObject parent, string name, float x, float y) {
		return Make.Obj(name, parent, x, y);
	}

	// The option list's cursor (last child), MenuOptionManager and TransitionManager.
	public static MenuOptionManager FinishOptions(GameObject options, float cursorOffsetX, bool transition = true) {
		GameObject cursor = Make.Sprite("Cursor", options, "cursor").gameObject;
		Make.Add<Move>(cursor);
		Make.Add<Rotate>(cursor);
		if (transition) {
			Appear(cursor, 0f, 0f, fade: 0.16f);
		}
		Make.Add<MenuCursor>(cursor).Set("positionOffset", new Vector2(cursorOffsetX, 0f)).Set("easeType", Interpolate.EaseType.EaseOutCubic);
		if (transition) {
			Make.Add<TransitionManager>(options);
		}
		return Make.Add<MenuOptionManager>(options).Set("playerSounds", Sounds);
	}

	// A text option sliding in from the left with its menu; add its children, then FinishOption.
	public static GameObject OptionObject(GameObject options, string name, string text, float y) {
		GameObject go = Make.Text(name, options, text).gameObject;
		go.transform.localPosition = new Vector3(0f, y, 0f);
		Appear(go, -60f, 0f, fade: 0.16f, move: 0.16f);
		return go;
	}

	public static T FinishOption<T>(GameObject option, string msgName = "", string msgValue = "") where T : MenuOption {
		return Make.Add<T>(option).Set("msgName", msgName).Set("msgValue", msgValue).Set("playerSounds", Sounds);
	}

	// A Transition (with the Move/Fade/Scale it drives) bringing the object in from offscreen (dx, dy away) and back out;
	// with no durations given it slides and fades.
	public static Transition Appear(GameObject go, float dx, float dy, float fade = 0f, float move = 0f, float scale = 0f, bool pauseImmune = false) {
		if (move == 0f && fade == 0f && scale == 0f) {
			move = fade = 0.16f;
		}
		if (move > 0f && go.GetComponent<Move>() == null) {
			Make.Add<Move>(go).Set("pauseImmune", pauseImmune);
		}
		if (fade > 0f) {
			Make.Add<Fade>(go).Set("pauseImmune", pauseImmune);
		}
		if (scale > 0f && go.GetComponent<Scale>() == null) {
			Make.Add<Scale>(go).Set("pauseImmune", pauseImmune);
		}
		return Make.Add<Transition>(go).Set("offscreenPosition", new Vector2(dx, dy))
			.Set("moveDuration", move).Set("fadeDuration", fade).Set("scaleDuration", scale)
			.Set("moveInEaseType", Interpolate.EaseType.EaseOutCubic).Set("moveOutEaseType", Interpolate.EaseType.EaseInCubic)
			.Set("scaleInEaseType", Interpolate.EaseType.EaseOutBack).Set("scaleOutEaseType", Interpolate.EaseType.EaseInCubic);
	}
}
