using UnityEngine;

// Screens that no scene of the game loads any more (the older results, points and ready-up screen, the podium bar,
// the older stage select, the quit prompt, the rule exemption carousel), laid out the way their scenes held them, so
// each can be loaded and driven.
public static class Screens {
	public const string Standings = "StandingsScreen";
	public const string Podium = "PodiumScreen";
	public const string StageSelect = "StageSelectScreen";
	public const string Quit = "QuitScreen";
	public const string Exemptions = "ExemptionScreen";

	public static void Register() {
		Engine.RegisterScene(Standings, BuildStandings);
		Engine.RegisterScene(Podium, BuildPodium);
		Engine.RegisterScene(StageSelect, BuildStageSelect);
		Engine.RegisterScene(Quit, BuildQuit);
		Engine.RegisterScene(Exemptions, BuildExemptions);
		Engine.RegisterPrefab("Prefabs/UI/Stage Select/StageThumbnail", () => {
			GameObject thumbnail = Make.Sprite("StageThumbnail", null, "stageThumbnail").gameObject;
			thumbnail.GetComponent<tk2dSprite>().scale = new Vector3(400f, 300f, 1f);
			Make.Add<Scale>(thumbnail);
			Make.Add<StageThumbnail>(thumbnail);
			Make.Add<tk2dSpriteAnimator>(Make.Obj("StageOverlay", thumbnail));
			return thumbnail;
		});
	}

	// The bus every screen talks over.
	public static void Messenger() {
		if (GameObject.Find("MessageManager") == null) {
			Make.Add<MessageManager>(Make.Obj("MessageManager"));
		}
	}

	// A transition that slides the object in from offscreen by (dx, dy).
	public static Transition Slide(GameObject go, float dx, float dy, float duration = 0.33f) {
		if (go.GetComponent<Move>() == null) {
			Make.Add<Move>(go);
		}
		return Make.Add<Transition>(go).Set("offscreenPosition", new Vector2(dx, dy)).Set("moveDuration", duration)
			.Set("moveInEaseType", Interpolate.EaseType.EaseOutCubic).Set("moveOutEaseType", Interpolate.EaseType.EaseInCubic);
	}

	// The results screen: points fall into each player's bar (PlayerStandings, PointsBarManager, PlayerBar, RewardPoints),
	// then the ready-up screen (ReadyUp, ReadyUpShip, ReadyPrompts, ManagePlayerReadyState).
	public static void BuildStandings() {
		Messenger();
		Slide(Make.Text("MatchCounter", null, "match 1").gameObject, 0f, 300f);
		GameObject divider = Make.Sprite("GameDivider", null, "divider").gameObject;
		Make.Add<Scale>(divider);
		Make.Add<GameDivider>(divider).Set("subtitleScale", new Vector2(0.5f, 1f));

		GameObject standings = Make.Obj("PlayerStandings");
		Make.Add<TransitionManager>(standings);
		Make.Add<TransitionNotifier>(standings);
		Make.Add<PlayerStandings>(standings);
		GameObject bars = Make.Obj("PointsBars", standings);
		Make.Add<TransitionManager>(bars);
		Make.Add<PointsBarManager>(bars);
		GameObject rewards = Make.Obj("RewardPoints", standings);
		Make.Add<RewardPoints>(rewards);
		for (int i = 0; i < 4; i++) {
			float x = -540f + 360f * i;
			GameObject bar = Make.Obj("PlayerBar" + i, bars, x, -300f);
			Slide(bar, 0f, -600f);
			Make.Add<TransitionNotifier>(bar);
			Make.Add<Rigidbody2D>(bar).isKinematic = true;
			BoxCollider2D trigger = Make.Add<BoxCollider2D>(bar);
			trigger.size = new Vector2(120f, 200f);
			trigger.isTrigger = true;
			Make.Add<tk2dTextMesh>(bar);
			Make.Add<CountUpText>(bar);
			Make.Add<PlayerBar>(bar).Set("minY", -300f).Set("maxY", 300f).Set("secondaryColor", C.PlayerSecondaryColors[i]);
			GameObject barSprite = Make.Sprite("Bar", bar, "playerBar").gameObject;
			barSprite.GetComponent<tk2dSprite>().color = C.PlayerColors[i];
			Make.Add<Scale>(barSprite);
			Make.Add<ChangeColor>(barSprite);
			Make.Add<Move>(Make.Sprite("Points", bar, "pointsIcon").gameObject);

			GameObject points = Make.Text("Points", rewards, "+1").gameObject;
			points.transform.localPosition = new Vector3(x, 400f, 0f);
			Make.Add<Move>(points);
			Make.Add<BoxCollider2D>(points).size = new Vector2(40f, 40f);
			Make.Add<PointsWon>(points);
		}
		standings.transform.GetChild(0).gameObject.SetActive(false);
		standings.transform.GetChild(1).gameObject.SetActive(false);

		GameObject readyUp = Make.Obj("ReadyUp");
		Make.Add<TransitionManager>(readyUp);
		Make.Add<TransitionNotifier>(readyUp);
		Make.Add<ReadyUp>(readyUp);
		GameObject ships = Make.Obj("PlayerShips", readyUp);
		Make.Add<TransitionManager>(ships);
		GameObject prompts = Make.Obj("ButtonPrompts", readyUp);
		GameObject states = Make.Obj("ReadyStates", readyUp);
		for (int i = 0; i < 4; i++) {
			float x = -540f + 360f * i;
			GameObject ship = Make.Sprite("PlayerShip" + i, ships, "readyShip").gameObject;
			ship.transform.localPosition = new Vector3(x, 0f, 0f);
			Make.Add<ChangeColor>(ship);
			Make.Add<Rotate>(ship);
			Slide(ship, 0f, 700f);
			Make.Add<ReadyUpShip>(ship).Set("playerId", i);
			GameObject shipPrompts = Make.Obj("Prompts" + i, prompts, x, -200f);
			string[] texts = { "press to ready up", "press back to drop out", "ready!" };
			for (int p = 0; p < texts.Length; p++) {
				Slide(Make.Text("Prompt" + p, shipPrompts, texts[p]).gameObject, 0f, -400f, 0.16f);
			}
			Make.Add<ReadyPrompts>(shipPrompts);
			Make.Add<ManagePlayerReadyState>(Make.Obj("ReadyState" + i, states)).Set("playerId", i);
		}
		ships.SetActive(false);
		prompts.SetActive(false);
		states.SetActive(false);
	}

	// One podium bar of the match recap (PlayerBarNew with its PodiumShip, PositionTail, PlayerRank and recap info).
	public static void BuildPodium() {
		Messenger();
		GameObject root = Make.Obj("PlayerBar0", null, -360f, -300f);
		Make.Add<Move>(root);
		GameObject bar = Make.Sprite("Bar", root, "panelBar").gameObject;
		bar.GetComponent<tk2dSprite>().scale = new Vector3(1f, 200f, 1f);
		bar.GetComponent<tk2dSprite>().color = C.PlayerColors[0];
		Make.Add<Scale>(bar);
		Make.Add<ChangeColor>(bar);
		GameObject tail = Make.Obj("Tail", root);
		Make.Add<Scale>(tail);
		Make.Sprite("TailBody", tail, "panelBody");
		Make.Sprite("TailEnd", tail, "panelBase_720");
		GameObject ship = Make.Sprite("Ship", root, "podiumShip").gameObject;
		ship.transform.localPosition = new Vector3(0f, 100f, 0f);
		Make.Add<Move>(ship);
		Make.Add<PodiumShip>(ship);
		GameObject rank = Make.Obj("Rank", root, 0f, -80f);
		Make.Add<Scale>(rank);
		Make.Add<Transition>(rank).Set("scaleDuration", 0.16f);
		Make.Text("Number", rank);
		Make.Text("Suffix", rank);
		Make.Sprite("Laurels", rank, "laurels");
		Make.Add<PlayerRank>(rank);
		GameObject recap = Make.Obj("RecapInfo", root);
		Make.Add<TransitionManager>(recap);
		Make.Add<PopulateMatchRecap>(recap).Set("playerId", 0);
		GameObject dots = Make.Obj("ScoreDots", recap);
		Make.Add<ScoreDotEffect>(dots);
		for (int i = 0; i < C.RoundsToWin; i++) {
			Make.Sprite("ScoreDot" + i, dots, "pointMarkerEmpty");
		}
		Make.Add<FillScoreDots>(dots).Set("playerId", 0);
		Make.Obj("DemoScoreDots", recap);
		GameObject finalScore = Make.Text("FinalScore", recap, "final score").gameObject;
		Make.Add<Scale>(finalScore);
		Make.Add<Transition>(finalScore).Set("scaleDuration", 0.16f);
		Make.Sprite("Starburst", finalScore, "starburst");
		recap.SetActive(false);
		Make.Add<PlayerBarNew>(root).Set("minY", -300f).Set("maxY", 300f).Set("podiumDelay", 1f)
			.Set("secondaryColor", C.PlayerSecondaryColors[0])
			.Set("cheerClip", Assets.Clip("cheer")).Set("winStingerClip", Assets.Clip("winStinger"))
			.Set("winnerRiseClip", Assets.Clip("winnerRise")).Set("loserRiseClip", Assets.Clip("loserRise"))
			.Set("sfxMixerGroup", Assets.Group("SFX")).Set("musicMixerGroup", Assets.Group("Music"));
		Make.Add<PositionTail>(root);
	}

	// The older stage select: a row of stage thumbnails (StageCollection, StageThumbnail) and the focused stage's name.
	public static void BuildStageSelect() {
		Make.Text("StageName", null, "");
		GameObject stages = Make.Obj("StageCollection");
		Make.Add<Move>(stages);
		Make.Add<StageCollection>(stages);
	}

	// The quit prompt that shows its button while quitting is allowed.
	public static void BuildQuit() {
		Messenger();
		GameObject quit = Make.Obj("QuitMessage");
		Make.Sprite("Button", quit, "button_back");
		Make.Text("PromptText", quit, "quit");
		Make.Add<QuitMessage>(quit);
	}

	// The rule exemption carousel: an expandable option (RuleCarouselMenuOption) whose divider lines part, once it is
	// focused, to show its content, a FancyCarousel of every rule's ExemptionCarouselItem (name, icon, strikethrough);
	// left/right turns it, select exempts the middle rule from random rulesets or takes the exemption back.
	public static void BuildExemptions() {
		Messenger();
		GenericPlayerSoundManager sounds = Make.Add<GenericPlayerSoundManager>(Make.Obj("PlayerSounds"))
			.Set("playerClips", Assets.Clips("menuBlip", 4, 0.1f)).Set("mixerGroup", Assets.Group("SFX"));
		GameObject menu = Make.Obj("ExemptionMenu");
		GameObject options = Make.Obj("MenuOptions", menu, -300f, 200f);
		GameObject option = Make.Text("Exemptions", options, "exempt rules").gameObject;
		GameObject lines = Make.Obj("Lines", option);
		for (int i = 0; i < 2; i++) {	// the top line stays, the bottom one moves down to open the content
			GameObject line = Make.Sprite("Line" + i, lines, "dividerLine").gameObject;
			Make.Add<Move>(line).Set("duration", 0.16f);
			Make.Add<Scale>(line).Set("duration", 0.16f);
			Make.Add<DividerLine>(line).Set("activeOffset", i == 0 ? 0f : -160f);
		}
		GameObject content = Make.Obj("Content", option, 300f, -80f);
		GameObject carousel = Make.Obj("FancyCarousel", content);
		GameObject items = Make.Obj("CarouselItems", carousel);
		for (int i = 0; i < 7; i++) {	// the middle one (3) is the active item; FancyCarousel wraps them at ±1118
			GameObject item = Make.Obj("Item" + i, items, -838.5f + 279.5f * i, 0f);
			Make.Add<Transition>(Make.Text("Text", item).gameObject);
			GameObject image = Make.Obj("Image", item, 0f, 60f);
			Make.Sprite("BackgroundSprite", image);
			Make.Add<tk2dSpriteAnimator>(Make.Sprite("ForegroundSprite", image).gameObject);
			GameObject strike = Make.Sprite("Strikethrough", item, "strikethrough").gameObject;
			Make.Add<Scale>(strike).Set("duration", 0.16f);
			Make.Add<Strikethrough>(strike);
			Make.Add<Move>(item).Set("duration", 0.16f);
			Make.Add<ExemptionCarouselItem>(item);
		}
		Make.Add<FancyCarousel>(carousel).Set("playerSounds", sounds);	// marks a select before its option undoes a refused one
		Make.Add<RuleCarouselMenuOption>(option).Set("playerSounds", sounds);
		MainMenuScene.FinishOptions(options, -60f, transition: false).Set("playerSounds", sounds);
		Make.Add<Menu>(menu).Set("isActive", true).Set("playerSounds", sounds);	// active from the start: its one option focused
	}
}
