/*
 * Builds the stage pieces that rules act on and the prefabs that the ships' rule components spawn.
 * AddStageContents runs per stage and adds two walls plus the sector's piece. EquipRules runs per
 * ship. Its first call for a game, when there is no HolePool yet, creates the hole pool,
 * ManageGameRules and the root containers, and every call then wires cached prefabs into the
 * ship's existing rule components. Prefabs live in static fields filled through Asset, so each is
 * built once and rebuilt only after it is destroyed. Each Betty is kept in a static list, and
 * SeePlayer links her with the ships whichever of the two comes first.
 */
using System.Collections.Generic;
using UnityEngine;

// GameScene's rule parts: stage contents and the prefabs the ships' rule components spawn.
//   Every stage: walls ("Obstacle<i>": a "Wall" tagged BulletGuard with SelectObstacleType, Grow, GrowthTimer and
//   ManageObstacleRules, and its "Preview" sibling with GrowPreview). Sector 1 adds a mover, sector 2 telepads and a zap
//   pad, sector 3 Betty.
//   Scene-level (made with the first ship): Game/HolePool (HoleManager + holes) and ManageGameRules on Game; the root
//   containers CloneContainer, ReflectorContainer, StickyLineContainer, SplatDotContainer.
public static partial class GameScene {
	public const int NumHoles = 8;
	// Reflector orbs fly out from inside their owner's ship: their layer doesn't meet ships.
	public const int ReflectorOrbLayer = 15;
	/// <summary>
	/// Index-aligned with ObstacleSprites and the preview sprite names: 0 is the deadly red wall, 1
	/// the bounce green one.
	/// </summary>
	public static readonly Color[] ObstacleColors = { C.Red, C.Green };
	public static readonly string[] ObstacleSprites = { "wall_deadly", "wall_bounce" };

	/// <summary>
	/// Cached prefabs. Unity's overloaded null check treats a destroyed one as null, so Asset
	/// builds it again.
	/// </summary>
	private static GameObject clonePrefab, reflectorPrefab, stickyDotPrefab, splatDotPrefab, moverCarPrefab, connectorPrefab, orbExplosion;
	/// <summary>
	/// Every Betty built by AddBetty; EquipRules drops destroyed ones before using the list.
	/// </summary>
	private static readonly List<Betty> bettys = new List<Betty>();

	static partial void AddStageContents(GameObject stage, int sector, int index) {
		// two walls on every stage, their places shifted per stage
		float shift = 120f * index;
		AddWall(stage, "Obstacle0", -360f + shift, 0f, new Vector2(30f, 300f));
		AddWall(stage, "Obstacle1", 360f - shift, 0f, new Vector2(30f, 300f));
		if (sector == 1) {
			// The train has 2 + index cars, e.g. 3 on stage 1.
			AddMover(stage, new Vector2(-400f, 430f), new Vector2(400f, 430f), (ushort)(2 + index));
		} else if (sector == 2) {
			AddTelepads(stage, new Vector2(-560f, -380f), new Vector2(560f, 380f));
			// The pad sits at (0, -420) and its pit at (0, 300).
			AddZapPad(stage, new Vector2(0f, -420f), new Vector2(0f, 300f));
		} else if (sector == 3) {
			AddBetty(stage, new Vector2(0f, 380f));
		}
	}

	static partial void EquipRules(GameObject ship, int playerId) {
		GameObject game = Root(ship.transform).gameObject;
		// A missing HolePool marks the first ship equipped in this game, so the shared containers
		// are made once per game.
		if (game.transform.FindChild("HolePool") == null) {
			AddRuleContainers(game);
		}
		// Added to the ship root, unlike the rule components below, which are on PlayerBehavior.
		Make.Add<ZapPadWallopCounter>(ship);
		GameObject body = ship.transform.FindChild("PlayerBehavior").gameObject;
		// PlayerBehavior must already carry DropPlayerClones, ShootBullet, CreateReflectorWall,
		// CreatePointInStickyLine and SplatEffect; the clones fire from the ship's own bullet
		// pool.
		body.GetComponent<DropPlayerClones>().Set("playerClone", Asset(ref clonePrefab, BuildPlayerClone))
			.Set("cloneBulletPool", body.GetComponent<ShootBullet>().BulletPool);
		body.GetComponent<CreateReflectorWall>().Set("reflectorWallPrefab", Asset(ref reflectorPrefab, BuildReflectorWall));
		body.GetComponent<CreatePointInStickyLine>().Set("stickyLineDot", Asset(ref stickyDotPrefab, BuildStickyLineDot));
		body.GetComponent<SplatEffect>().Set("splatDot", Asset(ref splatDotPrefab, BuildSplatDot));
		// Destroyed Bettys compare equal to null and are removed; each live one then learns this
		// ship and its id.
		bettys.RemoveAll(b => b == null);
		foreach (Betty betty in bettys) {
			SeePlayer(betty, ship.transform, playerId);
		}
	}

	/// <summary>
	/// Walks up the parents to the top; an object with no parent is its own root.
	/// </summary>
	private static Transform Root(Transform t) {
		while (t.parent != null) {
			t = t.parent;
		}
		return t;
	}

	// An asset built once and kept until the engine drops it.
	private static GameObject Asset(ref GameObject asset, System.Func<GameObject> build) {
		if (asset == null) {
			asset = Engine.BuildAsset(build);
		}
		return asset;
	}

	private static void AddRuleContainers(GameObject game) {
		// These containers sit at the scene root and are made only when no active object of that
		// name is found, since GameObject.Find skips inactive objects.
		foreach (string name in new[] { "CloneContainer", "ReflectorContainer", "StickyLineContainer", "SplatDotContainer" }) {
			if (GameObject.Find(name) == null) {
				Make.Obj(name);
			}
		}
		// The hole pool goes under the game root and gets NumHoles holes, numbered 0 to 7.
		GameObject pool = Make.Obj("HolePool", game);
		Make.Add<HoleManager>(pool);
		for (int i = 0; i < NumHoles; i++) {
			AddHole(pool, i);
		}
		// Added only when Game doesn't have one yet.
		if (game.GetComponent<ManageGameRules>() == null) {
			Make.Add<ManageGameRules>(game);
		}
	}

	// A hole: shrinking voids, the falling-in collider (tag Hole, first circle) and the wider gravity well.
	private static void AddHole(GameObject pool, int i) {
		GameObject hole = Make.Obj("Hole" + i, pool);
		Rigidbody2D body = Make.Add<Rigidbody2D>(hole);
		// Kinematic, so physics forces don't move the hole.
		body.isKinematic = true;
		Make.Add<TransitionManager>(hole);
		Make.Add<AudioSource>(hole).playOnAwake = false;
		Make.Add<Hole>(hole).Set("inactiveColor", new Color(0.2f, 0.2f, 0.2f)).Set("activeColor", Color.black)
			.Set("mixerGroup", Assets.Group("SFX")).Set("spawnStartClips", Assets.Clips("holeSpawnStart", 2))
			.Set("spawnFinishClips", Assets.Clips("holeSpawnFinish", 2)).Set("growthClips", Assets.Clips("holeGrow", 2))
			.Set("impactClip", Assets.Clip("holeImpact")).Set("collapseClip", Assets.Clip("holeCollapse"));
		foreach (string part in new[] { "OuterVoid", "InnerVoid" }) {
			tk2dSprite sprite = Make.Sprite(part, hole, part == "OuterVoid" ? "holeOuter" : "holeInner");
			// The outer void is 120 across and the inner one 90; both scale in over 0.33 s, and
			// only the inner one gets a ChangeColor.
			sprite.scale = new Vector3(part == "OuterVoid" ? 120f : 90f, part == "OuterVoid" ? 120f : 90f, 1f);
			Make.Add<Scale>(sprite.gameObject);
			Make.Add<Transition>(sprite.gameObject).Set("scaleDuration", 0.33f).Set("scaleInEaseType", Interpolate.EaseType.EaseOutBack);
			if (part == "InnerVoid") {
				Make.Add<ChangeColor>(sprite.gameObject).Set("duration", 0.33f);
			}
		}
		// Two triggers: the 40-unit HoleCollision tagged Hole, and the 180-unit GravityWell, so a
		// ship enters the well long before it reaches the hole itself.
		GameObject fall = Make.Obj("HoleCollision", hole);
		fall.tag = "Hole";
		CircleCollider2D edge = Make.Add<CircleCollider2D>(fall);
		edge.radius = 40f;
		edge.isTrigger = true;
		Make.Add<Scale>(fall);
		GameObject well = Make.Obj("GravityWell", hole);
		well.tag = "GravityWell";
		CircleCollider2D pull = Make.Add<CircleCollider2D>(well);
		pull.radius = 180f;
		pull.isTrigger = true;
		GameObject indicators = Make.Sprite("HoleIndicators", hole, "holeIndicators").gameObject;
		Make.Add<Scale>(indicators);
		Make.Add<Transition>(indicators).Set("scaleDuration", 0.33f).Set("scaleInEaseType", Interpolate.EaseType.EaseOutBack);
		Make.Sprite("SpawnPoint", hole, "holeSpawnPoint");
	}

	// A wall and its growth preview under one holder; zoom walls grow it by whole 15-unit tiles.
	private static GameObject AddWall(GameObject stage, string name, float x, float y, Vector2 size) {
		// Preview and Wall are siblings under the holder at (x, y), and both are scaled to size,
		// e.g. 30 by 300.
		GameObject holder = Make.Obj(name, stage, x, y);
		tk2dSprite look = Make.Sprite("Preview", holder, "wallPreview");
		look.scale = new Vector3(size.x, size.y, 1f);
		Make.Add<Scale>(look.gameObject).Set("duration", 0.16f);
		GrowPreview preview = Make.Add<GrowPreview>(look.gameObject);
		// The preview's sprite names follow the ObstacleSprites order, so one type index picks
		// matching preview and wall looks.
		Make.Add<SelectObstacleType>(look.gameObject).Set("spriteNames", new[] { "wallPreview_deadly", "wallPreview_bounce" }).Set("colors", ObstacleColors);
		tk2dSprite sprite = Make.Sprite("Wall", holder, ObstacleSprites[0]);
		sprite.scale = new Vector3(size.x, size.y, 1f);
		// The wall starts as type 0, deadly and red.
		sprite.color = ObstacleColors[0];
		GameObject wall = sprite.gameObject;
		wall.tag = "BulletGuard";
		// The collider takes the same size as the sprite's scale.
		Make.Add<BoxCollider2D>(wall).size = size;
		Make.Add<Scale>(wall).Set("duration", 0.33f);
		Make.Add<GrowthTimer>(wall);
		// preview ties this wall's Grow to its sibling's GrowPreview.
		Make.Add<Grow>(wall).Set("preview", preview).Set("growClips", Assets.Clips("wallGrow", 3)).Set("mixerGroup", Assets.Group("SFX"));
		Make.Add<SelectObstacleType>(wall).Set("spriteNames", ObstacleSprites).Set("colors", ObstacleColors);
		Make.Add<ManageObstacleRules>(wall);
		return wall;
	}

	// A train of cars riding back and forth between StartPoint and EndPoint once the stage has transitioned in.
	private static GameObject AddMover(GameObject stage, Vector2 from, Vector2 to, ushort cars) {
		GameObject mover = Make.Obj("Mover", stage);
		// Car and connector prefabs come from the static cache, so every mover shares them.
		Make.Add<MoverTrain>(mover).Set("moverCar", Asset(ref moverCarPrefab, BuildMoverCar)).Set("carConnector", Asset(ref connectorPrefab, BuildCarConnector));
		Make.Add<Mover>(mover).Set("numCars", cars).Set("travelTime", 1.33f).Set("restTime", 0.66f).Set("easeType", Interpolate.EaseType.EaseInOutQuad);
		// Pale colours in the same deadly, bounce order as ObstacleColors.
		Make.Add<RefreshMoverType>(mover).Set("primaryColors", ObstacleColors).Set("secondaryColors", new[] { C.PaleRed, C.PaleGreen });
		Make.Add<ManageMoverRules>(mover);
		Make.Add<TransitionManager>(mover);
		// Start and end are children of the mover, so from and to are local to it: (-400, 430) to
		// (400, 430) on sector 1.
		Make.Sprite("Sprite", Make.Obj("StartPoint", mover, from.x, from.y), "moverPoint");
		Make.Sprite("Sprite", Make.Obj("EndPoint", mover, to.x, to.y), "moverPoint");
		GameObject train = Make.Obj("TrainContainer", mover);
		Make.Add<Move>(train);
		Make.Add<TransitionManager>(train);
		return mover;
	}

	private static GameObject BuildMoverCar() {
		GameObject car = Make.Obj("MoverCar");
		car.tag = "Mover";
		// The collider matches the 90 by 30 body image.
		Make.Add<BoxCollider2D>(car).size = new Vector2(90f, 30f);
		Make.Add<Scale>(car);
		Make.Add<Transition>(car).Set("scaleDuration", 0.16f);
		Make.Sprite("Image", car, "moverBody_deadly").scale = new Vector3(90f, 30f, 1f);
		GameObject lights = Make.Obj("Indicators", car);
		for (int i = 0; i < 3; i++) {
			GameObject light = Make.Sprite("Indicator" + i, lights, "moverIndicator").gameObject;
			// Three indicator lights at x -20, 0 and 20.
			light.transform.localPosition = new Vector3(-20f + 20f * i, 0f, 0f);
			Make.Add<Scale>(light).Set("duration", 0.08f);
			Make.Add<ChangeColor>(light).Set("duration", 0.08f);
			Make.Add<MoverIndicator>(light);
		}
		Make.Add<MoverIndicatorManager>(lights);
		Make.Add<RefreshMoverCar>(car).Set("colors", ObstacleColors).Set("indicatorColors", new[] { C.PaleRed, C.PaleGreen });
		return car;
	}

	private static GameObject BuildCarConnector() {
		GameObject connector = Make.Obj("CarConnector");
		Make.Add<Scale>(connector);
		Make.Add<Transition>(connector).Set("scaleDuration", 0.16f);
		Make.Sprite("Foreground", connector, "connectorDot");
		Make.Sprite("Background", connector, "connectorDot");
		return connector;
	}

	// Two linked pads: a ship entering one pad ("Telepad") leaves the other; leaving its wider "TelepadExit" re-arms it.
	private static GameObject AddTelepads(GameObject stage, Vector2 a, Vector2 b) {
		GameObject link = Make.Obj("Telepads", stage);
		// Each pad gets a 30-unit entry trigger tagged Telepad and an 80-unit exit trigger tagged
		// TelepadExit, so the exit ring encloses the entry.
		foreach (Vector2 at in new[] { a, b }) {
			GameObject pad = Make.Sprite("Telepad", link, "telepad").gameObject;
			pad.transform.localPosition = at;
			Make.Add<Telepad>(pad);
			GameObject enter = Make.Obj("Pad", pad);
			enter.tag = "Telepad";
			CircleCollider2D inner = Make.Add<CircleCollider2D>(enter);
			inner.radius = 30f;
			inner.isTrigger = true;
			GameObject exit = Make.Obj("Exit", pad);
			exit.tag = "TelepadExit";
			CircleCollider2D outer = Make.Add<CircleCollider2D>(exit);
			outer.radius = 80f;
			outer.isTrigger = true;
		}
		// LinkedTelepads sits on the shared parent of both pads.
		Make.Add<LinkedTelepads>(link);
		return link;
	}

	// A pad a ship claims by flying over it; the claimer's next shot lights the pit, which kills whoever is in it.
	private static GameObject AddZapPad(GameObject stage, Vector2 at, Vector2 pit) {
		tk2dSprite sprite = Make.Sprite("ZapPad", stage, "zapPad");
		GameObject pad = sprite.gameObject;
		pad.transform.localPosition = at;
		pad.tag = "ZapPad";
		CircleCollider2D area = Make.Add<CircleCollider2D>(pad);
		area.radius = 40f;
		area.isTrigger = true;
		GameObject light = Make.Sprite("LightPit", pad, "lightPit").gameObject;
		// The pit is a child of the pad, so its local position is pit - at: (0, 300) - (0, -420)
		// gives (0, 720).
		light.transform.localPosition = pit - at;
		light.tag = "LightPit";
		CircleCollider2D zone = Make.Add<CircleCollider2D>(light);
		// The pit's 150-unit trigger is far wider than the pad's 40.
		zone.radius = 150f;
		zone.isTrigger = true;
		Make.Add<ZapPad>(pad).Set("unclaimedColor", Color.white);
		return pad;
	}

	// Betty, with her face parts, the search point she sweeps and the line she draws to her target.
	private static Betty AddBetty(GameObject stage, Vector2 bed) {
		// The search point is a child of the stage, not of Betty, so it moves without following
		// her.
		GameObject search = Make.Obj("SearchPoint", stage);
		Make.Add<Move>(search).Set("duration", 1.33f);
		GameObject root = Make.Obj("Betty", stage, bed.x, bed.y);
		root.tag = "Betty";
		Make.Add<Rigidbody2D>(root).isKinematic = true;
		// Betty's circle is solid, not a trigger, with radius 60.
		Make.Add<CircleCollider2D>(root).radius = 60f;
		Make.Add<Scale>(root);
		Make.Sprite("OuterSpikes", root, "bettyOuterSpikes");
		GameObject angry = Make.Sprite("AngrySpikes", root, "bettyAngrySpikes").gameObject;
		Make.Add<ScaleYoyo>(angry);
		GameObject membraneSpikes = Make.Obj("MembraneSpikes", root);
		for (int i = 0; i < 4; i++) {
			Make.Add<ChangeColor>(Make.Sprite("Spike" + i, membraneSpikes, "bettySpike").gameObject);
		}
		Make.Add<GroupYoyo>(membraneSpikes);
		ChangeColor inner = Make.Add<ChangeColor>(Make.Sprite("InnerLayer", root, "bettyInner").gameObject);
		ChangeColor membrane = Make.Add<ChangeColor>(Make.Sprite("Membrane", root, "bettyMembrane").gameObject);
		// FacePart gives these parts a zero y scale, so they start shut.
		Scale eyebrow = FacePart(root, "Eyebrow");
		Scale eyelid = FacePart(root, "Eyelid");
		GameObject teeth = Make.Obj("Teeth", root);
		for (int i = 0; i < 2; i++) {
			GameObject tooth = Make.Sprite("Tooth" + i, teeth, "bettyTooth").gameObject;
			Make.Add<ChangeColor>(tooth);
			Make.Add<Scale>(tooth);
			Make.Add<Transition>(tooth).Set("scaleDuration", 0.16f);
		}
		// teeth is passed to Betty as a TransitionManager rather than as a transform.
		TransitionManager teethManager = Make.Add<TransitionManager>(teeth);
		GameObject icon = Make.Sprite("MorphIcon", root, "bettyIcon").gameObject;
		// Two player-icon layers, handed to MorphIcon as its primary and secondary icons.
		tk2dSprite[] icons = new tk2dSprite[2];
		for (int i = 0; i < 2; i++) {
			icons[i] = Make.Sprite(i == 0 ? "PrimaryIcon" : "SecondaryIcon", icon, "playerIcon");
			Make.Add<Scale>(icons[i].gameObject);
			Make.Add<Transition>(icons[i].gameObject).Set("scaleDuration", 0.16f);
		}
		MorphIcon morph = Make.Add<MorphIcon>(icon).Set("primaryIcon", icons[0]).Set("secondaryIcon", icons[1]);
		Make.Add<ChangeColor>(icon);
		// Starts empty; SeePlayer adds each ship.
		Make.Add<BettySight>(icon).Set("potentialTargets", new List<Transform>());
		Make.Add<FollowTargetWithinRadius>(icon);
		GameObject line = Make.Obj("TrackingLine", root);
		Make.Add<LineRenderer>(line);
		DrawLineToTarget tracking = Make.Add<DrawLineToTarget>(line);
		ChangeLineColor lineColor = Make.Add<ChangeLineColor>(line);
		Make.Add<AudioSource>(root).playOnAwake = false;
		// players is a fixed array of four, filled by id through SeePlayer.
		Betty betty = Make.Add<Betty>(root).Set("outerSpikes", root.transform.FindChild("OuterSpikes")).Set("angrySpikes", angry.transform)
			.Set("eyebrow", eyebrow).Set("eyelid", eyelid).Set("bettysBed", bed).Set("hitScale", new Vector2(0.85f, 0.85f))
			.Set("hitSFX", Assets.Clip("bettyHit")).Set("searchPoint", search.transform).Set("membraneSpikes", membraneSpikes.transform)
			.Set("innerLayer", inner.transform).Set("membrane", membrane.transform).Set("teeth", teethManager).Set("morphIcon", morph)
			.Set("iconSprites", new[] { "bettyIcon_circle", "bettyIcon_triangle", "bettyIcon_diamond", "bettyIcon_star" })
			.Set("primaryTargetColors", C.PlayerColors).Set("secondaryTargetColors", C.PlayerSecondaryColors)
			.Set("trackingLine", tracking).Set("lineColor", lineColor).Set("mixerGroup", Assets.Group("SFX"))
			.Set("players", new Transform[4]).Set("primaryIdleColor", Color.white).Set("secondaryIdleColor", Color.gray);
		// gameState reads ManageGameState from the stage's root; if that component isn't there
		// yet, SeePlayer fills the field later.
		GameObject game = Root(stage.transform).gameObject;
		betty.Set("gameState", game.GetComponent<ManageGameState>());
		Transform players = game.transform.FindChild("Players");
		// Ships under Game/Players are matched to ids by child order; with no Players object the
		// loop does nothing.
		for (int i = 0; players != null && i < players.childCount; i++) {
			SeePlayer(betty, players.GetChild(i), i);
		}
		// Registered so that ships equipped after this stage also reach her.
		bettys.Add(betty);
		return betty;
	}

	private static Scale FacePart(GameObject root, string name) {
		GameObject part = Make.Sprite(name, root, "betty" + name).gameObject;
		part.transform.localScale = new Vector3(1f, 0f, 1f);
		Make.Add<ChangeColor>(part);
		return Make.Add<Scale>(part).Set("duration", 0.16f);
	}

	// Betty's players[id] and her sight's targets; her game-state field once Game has one.
	private static void SeePlayer(Betty betty, Transform ship, int playerId) {
		// Ids of 4 and above don't fit the four-slot array and are skipped there, but the ship is
		// still added to the sight's targets.
		Transform[] players = (Transform[])betty.Get("players");
		if (playerId < players.Length) {
			players[playerId] = ship;
		}
		List<Transform> targets = (List<Transform>)((MorphIcon)betty.Get("morphIcon")).GetComponent<BettySight>().Get("potentialTargets");
		// A ship can arrive here twice, once from AddBetty and once from EquipRules; the Contains
		// check keeps a single entry.
		if (!targets.Contains(ship)) {
			targets.Add(ship);
		}
		// Fills gameState only while it is still null.
		if (betty.Get("gameState") == null) {
			betty.Set("gameState", Root(ship).GetComponent<ManageGameState>());
		}
	}

	// PlayerClone: an egg (CloneEgg) that hatches into a clone ship (CloneShip) bound to its owner.
	private static GameObject BuildPlayerClone() {
		GameObject root = Make.Obj("PlayerClone");
		root.tag = "Clone";
		// Clones share the ships' layer, so the reflector-orb collision exclusion covers them too.
		root.layer = ShipLayer;
		Make.Add<Rigidbody2D>(root).isKinematic = true;
		// A triangle pointing up, with its base at y -24 and its tip at y 28; the collider starts
		// disabled.
		Make.Add<PolygonCollider2D>(root).points = new Vector2[] { new Vector2(-20f, -24f), new Vector2(20f, -24f), new Vector2(0f, 28f) };
		root.GetComponent<PolygonCollider2D>().enabled = false;
		Make.Add<CloneCollisionBehaviour>(root);

		GameObject ship = Make.Sprite("CloneShip", root, "playerShip").gameObject;
		// The clone ship starts at zero scale, which leaves the egg as the visible part.
		ship.transform.localScale = new Vector3(0f, 0f, 1f);
		Make.Sprite("Shield", ship, "playerShield").GetComponent<MeshRenderer>().enabled = false;
		Make.Add<PlayerShield>(ship.transform.FindChild("Shield").gameObject);
		GameObject icon = Make.Obj("Icon", ship);
		Make.Add<ShotTimer>(Make.Sprite("IconLight", icon, "playerIcon").gameObject).Set("fillSFX", Assets.Clips("reloadFill", 3, 0.2f));
		Make.Sprite("IconDark", icon, "playerIcon");
		// The bullet spawn sits at the triangle's tip, y 28.
		GameObject spawn = Make.Obj("BulletSpawn", ship, 0f, 28f);
		Make.Add<tk2dSprite>(spawn).scale = new Vector3(24f, 24f, 1f);
		spawn.GetComponent<MeshRenderer>().enabled = false;
		Make.Add<tk2dSpriteAnimator>(spawn);
		Make.Add<Scale>(spawn).Set("duration", 0.16f);
		Make.Add<BulletSpawn>(spawn).Set("colors", new Color[] { Color.white, Color.white });
		// The transform scale is zeroed after setup, so the spawn starts hidden as well as
		// unrendered.
		spawn.transform.localScale = Vector3.zero;
		Make.Sprite("SyncMarker", spawn, "syncMarker").gameObject.SetActive(false);
		GameObject thrust = Make.Obj("TrailContainer", ship, 0f, -24f);
		Make.Add<Scale>(thrust);
		Make.Sprite("SyncMarker", thrust, "syncMarker");
		Trail(thrust, 0);
		Make.Add<ThrustEffect>(thrust).Set("trailPrefabs", TrailNames);
		Make.Add<Scale>(Make.Sprite("AdrenalineShotFlare", ship, "adrenalineFlare").gameObject);
		Make.Add<PlayerThrust>(ship);
		Make.Add<Scale>(ship);
		Make.Add<ChangeColor>(ship);
		Make.Add<ShotCharge>(ship).Set("kickbackColor", Color.white);
		Make.Add<ShowDeathEffect>(ship);
		// These components are added disabled and stay off until something enables them.
		Make.Add<SpawnHole>(ship).enabled = false;
		Make.Add<AdrenalineBoost>(ship).enabled = false;
		Make.Add<ShootBullet>(ship).Set("mixerGroup", Assets.Group("SFX"));
		Make.Add<SyncThrust>(ship).enabled = false;
		Make.Add<ManageSyncSpeed>(ship).enabled = false;
		Make.Add<SyncShoot>(ship).enabled = false;
		Make.Add<ShowSyncMarker>(ship).enabled = false;
		Make.Add<ShowThrustEffect>(ship);
		Make.Add<SyncRotation>(ship);
		Make.Add<CloneDeath>(ship);
		Make.Add<CloneShip>(ship);

		GameObject egg = Make.Obj("CloneEgg", root);
		egg.tag = "CloneEgg";
		// The egg's 16-unit collider is solid, not a trigger.
		Make.Add<CircleCollider2D>(egg).radius = 16f;
		Make.Add<Scale>(egg).Set("duration", 0.16f);
		Make.Sprite("Eggshell", egg, "cloneEgg");
		Make.Sprite("PlayerIcon", egg, "playerIcon");
		Make.Add<CloneEgg>(egg);
		Make.Add<PlayerClone>(root);
		return root;
	}

	// ReflectorWall: two orbs fly out to the wall's ends, the side bars grow, then the middle bar holds and drains.
	private static GameObject BuildReflectorWall() {
		// Runs each time the reflector prefab is built and sets a global physics rule: the orb
		// layer ignores ShipLayer, clones included.
		Physics2D.IgnoreLayerCollision(ReflectorOrbLayer, ShipLayer);
		GameObject wall = Make.Obj("ReflectorWall");
		wall.tag = "Reflector";
		Make.Add<BoxCollider2D>(wall).size = new Vector2(220f, 15f);
		// The blocking collider starts disabled.
		wall.GetComponent<BoxCollider2D>().enabled = false;
		foreach (string side in new[] { "LeftOrb", "RightOrb" }) {
			GameObject orb = Make.Sprite(side, wall, "reflectorOrb").gameObject;
			orb.layer = ReflectorOrbLayer;
			Make.Add<Move>(orb);
			Make.Add<Transition>(orb).Set("moveDuration", 0.16f);
			Make.Add<ChangeColor>(orb).Set("duration", 0.16f);
			Make.Add<CircleCollider2D>(orb).radius = 12f;
			// Every orb shares one cached explosion prefab, built with 0.33.
			Make.Add<ReflectorOrb>(orb).Set("explosionPrefab", Asset(ref orbExplosion, () => Explosion("OrbExplosion", 0.33f)));
			Make.Sprite("Icon", orb, "playerIcon");
		}
		foreach (string bar in new[] { "LeftBar", "RightBar", "MiddleBar" }) {
			tk2dSprite sprite = Make.Sprite(bar, wall, "reflectorBar");
			// The side bars are 110 wide at x -55 and 55, so together they cover the same -110 to
			// 110 as the 220-wide middle bar and the collider.
			sprite.scale = new Vector3(bar == "MiddleBar" ? 220f : 110f, 15f, 1f);
			sprite.transform.localPosition = new Vector3(bar == "LeftBar" ? -55f : bar == "RightBar" ? 55f : 0f, 0f, 0f);
			Make.Add<Scale>(sprite.gameObject);
			// offscreenScale (0, 1) collapses only the width.
			Make.Add<Transition>(sprite.gameObject).Set("scaleDuration", 0.16f).Set("offscreenScale", new Vector2(0f, 1f));
			Make.Add<ChangeColor>(sprite.gameObject).Set("duration", 0.16f);
			if (bar == "MiddleBar") {
				// The middle bar starts inactive.
				sprite.gameObject.SetActive(false);
			}
		}
		foreach (string effect in new[] { "ReflectEffectTop", "ReflectEffectBottom" }) {
			Make.Add<Scale>(Make.Sprite(effect, wall, "reflectEffect").gameObject);
		}
		GameObject life = Make.Obj("LifeBar", wall, 0f, -20f);
		Make.Add<Scale>(Make.Sprite("Bar", life, "lifeBar").gameObject);
		Make.Sprite("LeftCap", life, "lifeBarCap");
		Make.Sprite("RightCap", life, "lifeBarCap");
		Make.Add<ReflectorLifeBar>(life);
		GameObject detector = Make.Obj("PlayerDetector", wall);
		detector.tag = "PlayerDetector";
		BoxCollider2D near = Make.Add<BoxCollider2D>(detector);
		// The detector trigger has the wall's 220 by 15 size.
		near.size = new Vector2(220f, 15f);
		near.isTrigger = true;
		Make.Add<TransitionManager>(wall);
		Make.Add<ReflectorWall>(wall).Set("activeColor", Color.white).Set("inactiveColor", Color.gray);
		return wall;
	}

	// StickyLineDot: one dot of a sticky line, a small trigger tagged StickyLine.
	private static GameObject BuildStickyLineDot() {
		// A null parent makes the dot a loose root object, which is used as the prefab.
		GameObject dot = Make.Sprite("StickyLineDot", null, "stickyDot").gameObject;
		dot.tag = "StickyLine";
		CircleCollider2D area = Make.Add<CircleCollider2D>(dot);
		area.radius = 10f;
		area.isTrigger = true;
		Make.Add<StickyLineDot>(dot);
		return dot;
	}

	private static GameObject BuildSplatDot() {
		GameObject dot = Make.Sprite("SplatDot", null, "splatDot").gameObject;
		Make.Add<SplatDot>(dot);
		return dot;
	}
}
