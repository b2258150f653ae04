/*
 * Builds the match HUD and the pause overlay from plain GameObjects and components. BuildHud hangs
 * everything under a GameHUD child of the game object: four PlayerHud roots at the HudPositions
 * corners, then the drop-in prompts, the timer and the sudden-death banner, which it returns
 * inactive. All four HUDs share one point-marker asset and one HUD sound manager. HudPart and
 * PointMarkerPrefab give each tinted piece the same three colour components, so they all grey out
 * with DeathColor together.
 */
using UnityEngine;

// GameScene's HUD (a PlayerHUD per player, drop-in prompts, the sudden-death banner, the match timer; the intro's applied rules)
// and the pause overlay and notifier.
public static partial class GameScene {
	/// <summary>
	/// Indexed by player id: 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right. The sign of y
	/// decides which way a HUD and its round-win notice slide, so player 2 at (-560, -470) slides
	/// down to hide.
	/// </summary>
	public static readonly Vector2[] HudPositions = { new Vector2(-560f, 470f), new Vector2(560f, 470f), new Vector2(-560f, -470f), new Vector2(560f, -470f) };
	public static readonly Color DeathColor = new Color(0.4f, 0.4f, 0.4f);

	private static void BuildPause() {
		GameObject overlay = Make.Obj("PauseOverlay");
		Make.Add<TransitionManager>(overlay);
		GameObject dim = Make.Sprite("Dim", overlay, "pauseOverlay").gameObject;
		// Starts at alpha 0 to match the Transition's offscreenAlpha, so the dim is invisible
		// until the overlay transitions in, then settles at half black over 0.16 s.
		dim.GetComponent<tk2dSprite>().color = new Color(0f, 0f, 0f, 0f);
		Make.Add<Fade>(dim).PauseImmune = true;
		Make.Add<Transition>(dim).Set("fadeDuration", 0.16f).Set("onscreenAlpha", 0.5f).Set("offscreenAlpha", 0f);
		GameObject button = Make.Sprite("ResumeButton", overlay, "key_default").gameObject;
		button.transform.localPosition = new Vector3(600f, -480f, 0f);
		Make.Text("Key", button);
		MainMenuScene.FadeIcon(button, true);
		Make.Add<ButtonIcon>(button).Set("action", C.InputActions.Pause);
		Make.Add<PauseOverlay>(overlay);
		Make.Add<PauseNotifier>(Make.Obj("PauseNotifier"));
	}

	// Returns the sudden-death banner (TriggerSuddenDeath shows it).
	private static GameObject BuildHud(GameObject game, GameObject[] ships, bool timed) {
		GameObject hud = Make.Obj("GameHUD", game);
		Make.Add<GameHUD>(hud);
		// One sound manager for all four standard trackers, with blank 0.2 s clips named hudBlip0
		// to hudBlip3.
		GenericPlayerSoundManager sounds = Make.Add<GenericPlayerSoundManager>(Make.Obj("HudSounds", hud)).Set("playerClips", Assets.Clips("hudBlip", 4, 0.2f));
		// Built once and handed to every StandardScoreTracker as its pointMarker.
		GameObject marker = Engine.BuildAsset(PointMarkerPrefab);
		for (int i = 0; i < 4; i++) {
			PlayerHud(hud, i, ships[i], marker, sounds, timed);
		}

		GameObject prompts = Make.Obj("DropInPrompts", hud);
		for (int i = 0; i < 4; i++) {
			// Each prompt sits on the same corner as that player's HUD and takes the player's
			// colour.
			GameObject prompt = Make.Obj("DropInPrompt" + i, prompts, HudPositions[i].x, HudPositions[i].y);
			Make.Add<TransitionManager>(prompt);
			tk2dTextMesh text = Make.Text("Text", prompt, "press select to join");
			text.color = C.PlayerColors[i];
			Make.Add<Scale>(text.gameObject);
			Make.Add<Transition>(text.gameObject).Set("scaleDuration", 0.16f).Set("scaleInEaseType", Interpolate.EaseType.EaseOutBack);
		}

		GameObject timer = Make.Obj("Timer", hud, 0f, 500f);
		Make.Text("Time", timer);
		Make.Add<Timer>(timer).Set("duration", 60f).Set("useGameTimeLimit", true);

		GameObject banner = Make.Obj("SuddenDeath", hud);
		string[] words = { "sudden", "death" };
		for (int i = 0; i < words.Length; i++) {
			tk2dTextMesh word = Make.Text(words[i], banner, words[i]);
			word.transform.localPosition = new Vector3(0f, 60f - 120f * i, 0f);
			word.color = new Color(1f, 1f, 1f, 0.16f);
			Make.Add<Move>(word.gameObject);
			// The words fly in from opposite sides, sudden from x -1440 and death from x 1440, and
			// each lands on its own row (y 60 and -60) in 0.33 s.
			Make.Add<MoveFrom>(word.gameObject).Set("startPos", new Vector2(i == 0 ? -1440f : 1440f, 60f - 120f * i)).Set("duration", 0.33f)
				.Set("easeType", Interpolate.EaseType.EaseOutBack);
			// The fade-out and grow tweens are added disabled, so they do nothing until something
			// enables them.
			Make.Add<FadeTo>(word.gameObject).Set("targetAlpha", 0f).Set("duration", 0.66f).enabled = false;
			Make.Add<ScaleTo>(word.gameObject).Set("targetScale", new Vector2(1.5f, 1.5f)).Set("duration", 0.66f).enabled = false;
		}
		Make.Add<FadeAudio>(banner).Set("mixerGroup", Assets.Group("SuddenDeath"));
		Make.Add<DismissSuddenDeath>(banner);
		banner.SetActive(false);
		return banner;
	}

	// The match's rules, one icon and name each (ShowAppliedRules fills them when the intro shows): as many as a
	// ruleset can hold, one rule of each mandatory group and every optional rule.
	private static void AppliedRules(GameObject parent) {
		GameObject rules = Make.Obj("AppliedRules", parent, 0f, -200f);
		// Two rows of seven: x = (i % 7 - 3) * 160 runs from -480 to 480 and y = -(i / 7) * 160,
		// so icon 9 lands at (-160, -160).
		for (int i = 0; i < 14; i++) {
			GameObject icon = Make.Obj("RuleIcon" + i, rules, (i % 7 - 3) * 160f, -(i / 7) * 160f);
			Make.Add<tk2dSpriteAnimator>(Make.Sprite("Image", icon, "ruleIcon").gameObject);
			Make.Text("Text", icon);
			Make.Add<RuleIcon>(icon);
		}
		Make.Add<ShowAppliedRules>(rules);
	}

	// PlayerHUD<i>: name, background, bar and the score trackers (standard point markers with the round-win notification,
	// timed score dot), sliding in from its corner; its parts take the death colour while its ship is down.
	private static void PlayerHud(GameObject hud, int id, GameObject ship, GameObject marker, GenericPlayerSoundManager sounds, bool timed) {
		Vector2 at = HudPositions[id];
		GameObject root = Make.Obj("PlayerHUD" + id, hud, at.x, at.y);
		Make.Add<PlayerHUD>(root).Set("player", ship);
		Make.Add<AudioSource>(root).playOnAwake = false;
		Make.Add<Move>(root);
		// The hidden offset is 200 up for top HUDs and 200 down for bottom ones, so each HUD
		// leaves the screen past its own edge.
		Make.Add<Transition>(root).Set("offscreenPosition", new Vector2(0f, at.y > 0f ? 200f : -200f)).Set("moveDuration", 0.33f)
			.Set("moveInEaseType", Interpolate.EaseType.EaseOutBack).Set("moveOutEaseType", Interpolate.EaseType.EaseInBack)
			.Set("enterClip", Assets.Clip("hudIn", 0.2f)).Set("exitClip", Assets.Clip("hudOut", 0.2f));

		HudPart(Make.Text("PlayerName", root).gameObject, C.PlayerColors[id]);
		HudPart(Make.Sprite("Background", root, "hudBackground").gameObject, C.PlayerSecondaryColors[id]);
		HudPart(Make.Sprite("HUDBar", root, "hudBar").gameObject, C.PlayerColors[id]);

		GameObject trackers = Make.Obj("ScoreTrackers", root);
		// Both trackers sit at the same spot; only their child order under ScoreTrackers changes,
		// with the mode's own tracker first.
		if (timed) {
			TimedTracker(trackers, id);
			StandardTracker(trackers, id, marker, sounds);
		} else {
			StandardTracker(trackers, id, marker, sounds);
			TimedTracker(trackers, id);
		}
	}

	/// <summary>
	/// Sets the part's starting colour on its sprite, or on its text mesh when it has no sprite, so
	/// a part must carry one of the two. It then adds the colour-component trio it shares with the
	/// point marker.
	/// </summary>
	private static void HudPart(GameObject part, Color color) {
		tk2dSprite sprite = part.GetComponent<tk2dSprite>();
		if (sprite != null) {
			sprite.color = color;
		} else {
			part.GetComponent<tk2dTextMesh>().color = color;
		}
		Make.Add<SetColor>(part);
		Make.Add<ChangeColorOnPlayerDeath>(part).Set("deathColor", DeathColor);
		Make.Add<ResetColorOnHudHidden>(part);
	}

	private static void StandardTracker(GameObject trackers, int id, GameObject marker, GenericPlayerSoundManager sounds) {
		GameObject tracker = Make.Obj("StandardScoreTracker", trackers, 0f, -40f);
		// Starts 200 beyond the HUD (above for top players, below for bottom ones) and is shown
		// for 1.5 s at y ±330 with the HUD's x, e.g. (-560, 330) for player 0.
		GameObject note = Make.Obj("RoundWinNotification", tracker, 0f, HudPositions[id].y > 0f ? 200f : -200f);
		Make.Sprite("Background", note, "notificationBackground").color = C.PlayerColors[id];
		Make.Text("Text", note, "round win!");
		Make.Add<ShowNotification>(note).Set("shownPosition", new Vector2(HudPositions[id].x, HudPositions[id].y > 0f ? 330f : -330f)).Set("showDuration", 1.5f);
		Make.Add<StandardScoreTracker>(tracker).Set("pointMarker", marker).Set("playerSounds", sounds);
	}

	private static void TimedTracker(GameObject trackers, int id) {
		GameObject tracker = Make.Obj("TimedScoreTracker", trackers, 0f, -40f);
		GameObject dot = Make.Sprite("ScoreDot", tracker, "scoreDot").gameObject;
		HudPart(dot, C.PlayerColors[id]);
		Make.Text("Score", dot, "0");
		Make.Add<TimedScoreTracker>(tracker);
	}

	/// <summary>
	/// The marker carries the same death-colour trio as HudPart, plus an animator that starts on
	/// the PointMarker_Empty clip.
	/// </summary>
	private static GameObject PointMarkerPrefab() {
		GameObject marker = Make.Sprite("PointMarker", null, "pointMarker").gameObject;
		Make.Add<tk2dSpriteAnimator>(marker).Set("defaultClipName", "PointMarker_Empty");
		Make.Add<Scale>(marker);
		Make.Add<SetColor>(marker);
		Make.Add<ChangeColorOnPlayerDeath>(marker).Set("deathColor", DeathColor);
		Make.Add<ResetColorOnHudHidden>(marker);
		Make.Add<PointMarker>(marker);
		return marker;
	}
}
