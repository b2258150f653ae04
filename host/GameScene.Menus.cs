/*
 * Fills the in-game menus the scene already has and adds the visual extras around the match.
 * FillInGameMenus finds PartyPrep, MatchResults, MatchRecap and Unlock by name under InGameMenus
 * and fills each one. It then builds the camera shake, backgrounds and safe-zone pool under
 * InGameMenus' parent. The one SFX-routed player sound manager it makes is shared by every party
 * wedge. AddEffects is called per ship and needs the ship's PlayerBehavior, Shield, Icon/IconLight
 * and TrailContainer/Trail children to exist already. Pop is the common scale-from-zero transition
 * that most menu pieces use.
 */
using UnityEngine;

// GameScene's in-game menu contents and ship effects.
//   InGameMenus/PartyPrep: PartyWheel (Wedges: eight PartyWedges, presets 0-3 between random 4-7 rules), PartyBoxes and
//     PartyRules (one group per number of random rules, 4-7: boxes with TopLeft/BottomRight halves, rule icons and titles).
//   MatchResults (left active so its contents wake with the scene, hidden at Start): the winner's line, each playing
//     player's name, rank and score dots. MatchRecap (likewise): each playing player's match stats and badge.
//   Unlock: left active until it first shows, so its PopulateUnlockInfo hears the unlock at the match end; MysteryBox
//     (Shake, halves bursting), InfoContainer/UnlockInfo, Confetti.
//   Scene: the camera with its ScreenShake, the backgrounds (BackgroundManager, BackgroundShapeEmitter), SafeZoneContainer.
//   Ships (AddEffects): ShowThrustEffect, ImpactSquash, CreateSafeZone on the body; the shield's ShieldCollisionEffect, the
//     reload ring (ShotTimer on Icon/IconLight), DropShadow, TrailScaleEffect on the trail; and the rain in the holes.
public static partial class GameScene {
	static partial void FillInGameMenus(GameObject inGameMenus) {
		// The music takes up a round win after the HUD has counted it (it picks the layer by the winner's new score).
		Engine.SetExecutionOrder(typeof(ManageGameMusic), 10);
		Transform menus = inGameMenus.transform;
		GenericPlayerSoundManager sounds = Make.Add<GenericPlayerSoundManager>(Make.Obj("PlayerSounds", inGameMenus))
			.Set("playerClips", Assets.Clips("playerNote", 4, 0.2f)).Set("mixerGroup", Assets.Group("SFX"));
		// Each named child must exist: FindChild returns null, and the .gameObject read then
		// throws.
		FillPartyPrep(menus.FindChild("PartyPrep").gameObject, sounds);
		FillResults(menus.FindChild("MatchResults").gameObject);
		FillRecap(menus.FindChild("MatchRecap").gameObject);
		FillUnlock(menus.FindChild("Unlock").gameObject);
		// The effects go under the menus' parent, beside InGameMenus rather than inside it.
		BuildSceneEffects(menus.parent.gameObject);
	}

	static partial void AddEffects(GameObject ship, int playerId) {
		// The effect components go on the PlayerBehavior child, not the ship root, and the child
		// lookups below throw if a path is absent.
		GameObject body = ship.transform.FindChild("PlayerBehavior").gameObject;
		Make.Add<ShowThrustEffect>(body);
		Make.Add<ImpactSquash>(body);
		Make.Add<CreateSafeZone>(body);

		GameObject shield = body.transform.FindChild("Shield").gameObject;
		Make.Add<Scale>(shield);
		Make.Add<ShieldCollisionEffect>(shield).Set("scaleDownEasing", Interpolate.EaseType.EaseOutQuad).Set("scaleUpEasing", Interpolate.EaseType.EaseOutBack);

		GameObject iconLight = body.transform.FindChild("Icon/IconLight").gameObject;
		Make.Add<ShotTimer>(iconLight).Set("playerId", playerId).Set("fillSFX", Assets.Clips("reloadFill", 3, 0.2f))
			.Set("fillingColor", C.PlayerSecondaryColors[playerId]).Set("fullColor", Color.white)
			.Set("fillEaseType", Interpolate.EaseType.EaseOutQuad).Set("depleteEaseType", Interpolate.EaseType.EaseInQuad);

		GameObject shadow = Make.Sprite("DropShadow", body, "dropShadow").gameObject;
		shadow.GetComponent<tk2dSprite>().color = new Color(0f, 0f, 0f, 0.33f);
		// The shadow's renderer starts off; its sprite is black at 0.33 alpha and can be offset by
		// at most 12 units on each axis.
		shadow.GetComponent<MeshRenderer>().enabled = false;
		Make.Add<tk2dSpriteAnimator>(shadow);
		Make.Add<DropShadow>(shadow).Set("maxOffset", new Vector2(12f, 12f));

		Make.Add<TrailScaleEffect>(body.transform.FindChild("TrailContainer/Trail").gameObject);

		// the holes (made with the first ship's rules) rain into their void
		Transform holes = ship.transform.parent.parent.FindChild("HolePool");
		// Only player 0's call adds rain, so each hole gets a single set. The true argument
		// includes holes that are inactive at the time. Holes are looked up on the ship's
		// grandparent, and with no HolePool there nothing is added.
		if (playerId == 0 && holes != null) {
			foreach (Hole hole in holes.GetComponentsInChildren<Hole>(true)) {
				AddRain(hole.gameObject);
			}
		}
	}

	// Hole/InnerVoid/SpawnPoints where drops start, Hole/Rain (RainMaker and the drops), and the Raincatcher below them.
	private static void AddRain(GameObject hole) {
		GameObject points = Make.Obj("SpawnPoints", hole.transform.FindChild("InnerVoid").gameObject);
		for (int i = 0; i < 3; i++) {
			// Three spawn points at x -30, 0 and 30, each 40 up inside the inner void.
			Make.Obj("SpawnPoint" + i, points, -30f + 30f * i, 40f);
		}
		GameObject rain = Make.Obj("Rain", hole);
		Make.Add<RainMaker>(Make.Obj("RainMaker", rain)).Set("spawnDelay", 0.33f);
		// One trail asset per hole, shared by that hole's three drops.
		GameObject trail = Engine.BuildAsset(() => Make.Sprite("RaindropTrail", null, "raindropTrail").gameObject);
		for (int i = 0; i < 3; i++) {
			GameObject drop = Make.Sprite("Raindrop" + i, rain, "raindrop").gameObject;
			// A kinematic body with a 3-unit trigger circle lets the drop raise trigger events
			// without physics forces pushing it.
			Make.Add<Rigidbody2D>(drop).isKinematic = true;
			CircleCollider2D body = Make.Add<CircleCollider2D>(drop);
			body.radius = 3f;
			body.isTrigger = true;
			Make.Add<Raindrop>(drop).Set("direction", Vector2.down).Set("speed", 120f).Set("trail", trail);
		}
		// A 120 by 6 trigger strip 30 below the hole's centre, tagged Raincatcher.
		GameObject catcher = Make.Obj("Raincatcher", hole, 0f, -30f);
		catcher.tag = "Raincatcher";
		BoxCollider2D line = Make.Add<BoxCollider2D>(catcher);
		line.size = new Vector2(120f, 6f);
		line.isTrigger = true;
	}

	// A transition that scales the object in from nothing.
	private static Transition Pop(GameObject go, float seconds = 0.16f) {
		Make.Add<Scale>(go);
		// Returns the Transition so callers can chain more settings; the hidden scale is zero on
		// both axes.
		return Make.Add<Transition>(go).Set("scaleDuration", seconds).Set("offscreenScale", Vector2.zero)
			.Set("scaleInEaseType", Interpolate.EaseType.EaseOutBack).Set("scaleOutEaseType", Interpolate.EaseType.EaseInBack);
	}

	private static void FillPartyPrep(GameObject menu, GenericPlayerSoundManager sounds) {
		Make.Add<TransitionManager>(menu);
		GameObject wheel = Make.Obj("PartyWheel", menu);
		Make.Add<TransitionManager>(wheel);
		GameObject wedges = Make.Sprite("Wedges", wheel, "partyWheel").gameObject;
		Pop(wedges, 0.33f);
		Make.Add<Rotate>(wedges);
		Make.Add<SpinAndStop>(wedges).Set("minResistance", 240f).Set("maxResistance", 360f);
		// Wedge i sits at 45 * i degrees and carries index wedgeIndices[i], so presets 0-3
		// alternate with random counts 4-7 around the wheel: wedge 1, at 45°, is +4, and wedge 2,
		// at 90°, is preset 1.
		int[] wedgeIndices = { 0, 4, 1, 5, 2, 6, 3, 7 };
		for (int i = 0; i < wedgeIndices.Length; i++) {
			int index = wedgeIndices[i];
			GameObject wedge = Make.Obj("Wedge" + i, wedges);
			wedge.transform.localEulerAngles = new Vector3(0f, 0f, 45f * i);
			tk2dSprite background = Make.Sprite("Background", wedge, "partyWedge");
			// A random-count wedge reuses the colour of index - 4 scaled by 0.8, e.g. +5 takes
			// preset 1's colour. Unity's Color * float scales alpha as well, so these wedges are
			// less opaque as well as darker.
			background.color = index < 4 ? C.PlayerSecondaryColors[index] : C.PlayerSecondaryColors[index - 4] * 0.8f;
			Make.Text("Label", wedge, index < 4 ? C.PresetNames[index] : "+" + index);
			Make.Add<ScaleYoyo>(wedge).Set("enterDuration", 0.08f).Set("exitDuration", 0.08f).Set("targetScale", new Vector2(1.2f, 1.2f));
			// focusRadius 22.5 is half the 45° spacing between wedges.
			Make.Add<PartyWedge>(wedge).Set("colorScript", Make.Add<ChangeColor>(background.gameObject)).Set("focusRadius", 22.5f)
				.Set("focusColor", Color.white).Set("wedgeIndex", index).Set("playerSounds", sounds);
		}
		Make.Add<PartyWedgeManager>(wedges);
		PartyWheel partyWheel = Make.Add<PartyWheel>(wheel);

		GameObject boxes = Make.Obj("PartyBoxes", menu, 0f, 200f);
		GameObject rules = Make.Obj("PartyRules", menu, 0f, -100f);
		// One box group and one rule group per random-rule count, 4 to 7, each with that many
		// entries.
		for (int n = 4; n <= 7; n++) {
			GameObject boxGroup = Make.Obj("Boxes" + n, boxes);
			Make.Add<TransitionManager>(boxGroup);
			GameObject ruleGroup = Make.Obj("Rules" + n, rules);
			Make.Add<TransitionManager>(ruleGroup);
			for (int j = 0; j < n; j++) {
				// Centres the row on 0 with 180 spacing: for n = 4 the boxes sit at -270, -90, 90
				// and 270; for n = 7 they span -540 to 540.
				float x = (j - (n - 1) * 0.5f) * 180f;
				GameObject box = Make.Sprite("Box" + j, boxGroup, "partyBox").gameObject;
				box.transform.localPosition = new Vector3(x, 0f, 0f);
				Pop(box);
				Make.Add<BurstAndFall>(Make.Sprite("TopLeft", box, "partyBoxHalf").gameObject);
				Make.Add<BurstAndFall>(Make.Sprite("BottomRight", box, "partyBoxHalf").gameObject);

				// Each rule stands under its box at the same x.
				GameObject rule = Make.Obj("Rule" + j, ruleGroup, x, 0f);
				Make.Add<TransitionManager>(rule);
				GameObject icon = Make.Obj("Icon", rule);
				Pop(icon);
				Make.Sprite("Foreground", icon);
				Pop(Make.Text("Title", rule).gameObject);
			}
			Make.Add<PopulatePartyRuleInfo>(ruleGroup);
			// All eight groups start inactive.
			boxGroup.SetActive(false);
			ruleGroup.SetActive(false);
		}
		// The menu must already carry a PartyPrep, which is handed the wheel and both managers
		// here.
		menu.GetComponent<PartyPrep>().Set("partyWheel", partyWheel).Set("partyBoxManager", Make.Add<ManagePartyBoxes>(boxes))
			.Set("partyRuleInfoManager", Make.Add<ManagePartyRuleObject>(rules));
	}

	private static void FillResults(GameObject menu) {
		menu.SetActive(true);
		menu.GetComponent<InGameMenu>().Set("hideOnStart", true);
		Make.Add<TransitionManager>(menu);
		Pop(Make.Sprite("Panel", menu, "resultsPanel").gameObject, 0.33f);
		Make.Add<MatchWinnerMessage>(Make.Text("Winner", menu, "%player").gameObject).flavourText = true;
		GameObject standings = Make.Obj("Standings", menu, 0f, -100f);
		PlayerRank[] ranks = new PlayerRank[4];
		for (int i = 0; i < 4; i++) {
			// Columns at x -540, -180, 180 and 540 for players 0 to 3.
			GameObject player = Make.Obj("Player" + i, standings, -540f + 360f * i, 0f);
			Make.Add<SubPlayerName>(Make.Text("Name", player, "%player").gameObject).Set("playerId", i);
			GameObject rank = Make.Obj("Rank", player, 0f, 100f);
			Make.Text("Number", rank);
			Make.Text("Suffix", rank);
			Make.Sprite("Laurels", rank, "laurels");
			// ranks is ordered by player id and handed whole to PopulateMatchResults.
			ranks[i] = Make.Add<PlayerRank>(rank);
			GameObject dots = Make.Obj("ScoreDots", player, 0f, -60f);
			// One empty dot per round needed to win, the first at x -64 and each one 32 further
			// right.
			for (int d = 0; d < C.RoundsToWin; d++) {
				Make.Sprite("ScoreDot" + d, dots, "pointMarkerEmpty").transform.localPosition = new Vector3(-64f + 32f * d, 0f, 0f);
			}
			Make.Add<FillScoreDots>(dots).Set("playerId", i);
		}
		Make.Add<AdjustPositionForActivePlayers>(standings);
		Make.Add<PopulateMatchResults>(menu).Set("playerRanks", ranks);
	}

	/// <summary>
	/// Object names for the recap rows, in top-to-bottom order: row s sits at y 200 - 60 * s, so
	/// Crashes ends at -100.
	/// </summary>
	private static readonly string[] StatNames = { "ShotsFired", "Accuracy", "TimeThrusting", "Wallops", "Defeats", "Crashes" };

	private static void FillRecap(GameObject menu) {
		menu.SetActive(true);
		menu.GetComponent<InGameMenu>().Set("hideOnStart", true);
		Make.Add<TransitionManager>(menu);
		Pop(Make.Sprite("Panel", menu, "recapPanel").gameObject, 0.33f);
		GameObject stats = Make.Obj("Stats", menu);
		GameObject badges = Make.Obj("Badges", menu);
		for (int i = 0; i < 4; i++) {
			GameObject collection = Make.Obj("Player" + i, stats, -540f + 360f * i, 0f);
			for (int s = 0; s < StatNames.Length; s++) {
				GameObject stat = Make.Obj(StatNames[s], collection, 0f, 200f - 60f * s);
				Make.Text("ScoreDot", stat, "0");
				// The badge icon starts hidden.
				Make.Sprite("BadgeIcon", stat, "badgeIcon").gameObject.SetActive(false);
				Make.Add<Stat>(stat);
			}
			Make.Add<StatCollection>(collection).Set("playerId", i);

			GameObject badge = Make.Obj("Badge" + i, badges, -540f + 360f * i, -240f);
			Make.Text("BadgeName", badge);
			Make.Sprite("Icon", badge, "badge_meh");
			Make.Add<PopulateBadgeData>(badge).Set("playerId", i);
		}
		Make.Add<AdjustPositionForActivePlayers>(stats);
		Make.Add<AdjustPositionForActivePlayers>(badges);
		Make.Add<PopulateMatchStats>(stats);
	}

	private static void FillUnlock(GameObject menu) {
		menu.SetActive(true);
		GameObject box = Make.Sprite("MysteryBox", menu, "mysteryBox").gameObject;
		// The halves start 60 to either side of the box's centre.
		Make.Add<BurstAndFall>(Make.Sprite("LeftHalf", box, "mysteryBoxLeft").gameObject).transform.localPosition = new Vector3(-60f, 0f, 0f);
		Make.Add<BurstAndFall>(Make.Sprite("RightHalf", box, "mysteryBoxRight").gameObject).transform.localPosition = new Vector3(60f, 0f, 0f);
		Make.Add<Shake>(box);
		Make.Add<MysteryBox>(box).Set("shakeClip", Assets.Clip("boxShake", 0.2f)).Set("mixerGroup", Assets.Group("SFX"));

		GameObject info = Make.Obj("UnlockInfo", Make.Obj("InfoContainer", menu));
		Make.Add<TransitionManager>(info);
		GameObject icon = Make.Obj("UnlockIcon", info, 0f, 120f);
		Pop(icon, 0.33f);
		Make.Sprite("Background", icon);
		Make.Sprite("Image", icon);
		Pop(Make.Text("UnlockName", info).gameObject, 0.33f);
		Pop(Make.Text("UnlockDescription", info).gameObject, 0.33f).transform.localPosition = new Vector3(0f, -80f, 0f);
		Make.Add<PopulateUnlockInfo>(info);

		GameObject confetti = Make.Obj("Confetti", menu, 0f, 300f);
		for (int i = 0; i < 2; i++) {
			ParticleSystem particles = Make.Add<ParticleSystem>(Make.Obj("Burst" + i, confetti));
			// Two one-shot bursts, 2 s each.
			particles.loop = false;
			particles.duration = 2f;
		}
		Make.Add<Confetti>(confetti);

		// The menu must already carry an UnlockMenu. The drumroll gets its own Drumroll group,
		// which shares its name with the Drumroll layer whose volume the Assets mixer declares;
		// the other clips go to SFX.
		menu.GetComponent<UnlockMenu>().Set("drumrollClip", Assets.Clip("drumroll", 3f)).Set("cymbalClip", Assets.Clip("cymbal", 1f))
			.Set("applauseClip", Assets.Clip("applause", 2f)).Set("fireworksClip", Assets.Clip("fireworks", 2f))
			.Set("mixerGroup", Assets.Group("SFX")).Set("drumrollMixerGroup", Assets.Group("Drumroll"));
	}

	// The camera that shakes, the backgrounds behind the stages, and the pool that safe zones come from.
	private static void BuildSceneEffects(GameObject game) {
		// Spring settings for the shake: drag 10, elasticity 200.
		Make.Add<ScreenShake>(Make.Obj("Main Camera")).Set("drag", 10f).Set("elasticity", 200f);

		GameObject backgrounds = Make.Obj("Backgrounds", game);
		for (int i = 0; i < 3; i++) {
			// Three sprite renderers for BackgroundManager, which is given a 2 s crossfadeDelay.
			Make.Add<SpriteRenderer>(Make.Obj("Background" + i, backgrounds));
		}
		Make.Add<BackgroundManager>(backgrounds).Set("crossfadeDelay", 2f);

		GameObject shape = Engine.BuildAsset(() => {
			GameObject root = Make.Sprite("BgShape", null, "bgShape").gameObject;
			Make.Sprite("Shadow0", Make.Obj("Shadows", root), "bgShapeShadow");
			Make.Add<BackgroundShape>(root);
			return root;
		});
		// At most 12 shapes. Each starts along y -600 between x -720 and 720, with a velocity
		// between (-20, 10) and (20, 40) and a scale of 0.5 to 1.5. It is tinted with player 0's
		// or player 2's secondary colour.
		Make.Add<BackgroundShapeEmitter>(Make.Obj("BackgroundShapes", backgrounds)).Set("shapePrefab", shape).Set("maxShapes", 12)
			.Set("minScale", 0.5f).Set("maxScale", 1.5f).Set("minVelocity", new Vector2(-20f, 10f)).Set("maxVelocity", new Vector2(20f, 40f))
			.Set("minStartPos", new Vector2(-720f, -600f)).Set("maxStartPos", new Vector2(720f, -600f))
			.Set("colors", new Color[] { C.PlayerSecondaryColors[0], C.PlayerSecondaryColors[2] });

		GameObject safeZone = Engine.BuildAsset(() => {
			GameObject root = Make.Obj("SafeZone");
			Make.Add<Scale>(Make.Sprite("Image", root, "safeZone").gameObject);
			Make.Add<SafeZone>(root).Set("colors", C.PlayerSecondaryColors).Set("spawnEaseType", Interpolate.EaseType.EaseOutBack);
			return root;
		});
		// The pool sits at the scene root and holds up to 16 safe zones made from the asset above.
		Make.Add<SafeZonePool>(Make.Obj("SafeZoneContainer")).Set("safeZone", safeZone).Set("maxSafeZones", 16);
	}
}
