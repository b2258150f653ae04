using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules in a match — per-match application, ship rules, spawned rules, walls and stage rules, Betty, and
// the test bed. Most mechanics run on the test bed (GameScene with Testbed on Game, infinite rounds, rules from its flags).
public class MatchRulesTests {
	// The host's test bed on the given sector and stage with the given flags.
	internal static Testbed StartTestbed(int sector, int stage, params string[] flags) {
		// Set before Play.Start loads the scene.
		TestbedScene.Sector = sector;
		TestbedScene.Stage = stage;
		TestbedScene.Flags = flags;
		Play.Start(TestbedScene.Name);
		Play.Wait(2f);	// load wait, stage transition, round start, ships scaled in
		// Drops errors logged during the two-second wait, so a test's NoErrors covers only what it
		// does itself.
		Engine.Errors.Clear();
		return GameObject.Find("Game").GetComponent<Testbed>();
	}

	/// <summary>
	/// The ship holds the Rigidbody2D; the body holds player parts such as PlayerThrust and
	/// PlayerDeath.
	/// </summary>
	static GameObject Ship(int id) {
		return Match.Ship(id);
	}

	static GameObject Body(int id) {
		return Match.Body(id);
	}

	static bool Alive(int id) {
		// A ship counts as alive while its body's renderer is on.
		return Body(id).GetComponent<MeshRenderer>().enabled;
	}

	// Puts a ship somewhere, still, facing angle (0 = up, -90 = right).
	static void Place(int id, float x, float y, float angle) {
		Rigidbody2D body = Ship(id).GetComponent<Rigidbody2D>();
		body.position = new Vector2(x, y);
		body.rotation = angle;
		body.velocity = Vector2.zero;
		// The thrust component keeps a velocity of its own, so both are zeroed for the ship to
		// stand still.
		Body(id).GetComponent<PlayerThrust>().Velocity = Vector2.zero;
	}

	static Vector2 Pos(int id) {
		return Ship(id).transform.position;
	}

	static Bullet[] Bullets() {
		// Only bullets whose IsActive is set are returned; the others are skipped.
		return UnityEngine.Object.FindObjectsOfType<Bullet>().Where(b => b.IsActive).ToArray();
	}

	static void Hold(KeyCode key, float seconds, Action during = null) {
		Input.SetKey(key, true);
		Play.Wait(seconds);
		if (during != null) {
			// Runs while the key is still held.
			during();
		}
		Input.SetKey(key, false);
		// One more step, so the release is taken in before the caller checks anything.
		Engine.Step();
	}

	[Fact]
	public void TestbedBuildsItsRulesetFromItsFlagsAndRunsInfiniteRounds() {
		StartTestbed(0, 0, "bounceWalls", "zoomWalls", "bounceBullets");
		// Flag names become rule signals: bounceWalls gives "bounce walls" and bounceBullets gives
		// "bounce bullet".
		Assert.Equal(new[] { "bounce walls", "zoom walls", "bounce bullet" }, RulesetTests.Signals(GameData.Instance.Ruleset));
		GameObject wall = GameObject.Find("Game/Sectors/Sector0/Stage0/Obstacle0/Wall");
		Assert.Equal("wall_bounce", wall.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.True(wall.GetComponent<Grow>().enabled);
		for (int i = 0; i < 4; i++) {
			Assert.True(Alive(i));
			Assert.Equal(GameScene.SpawnPositions[i], Pos(i));
		}
		// the last ship standing ties the round; the next starts 0.66 s later with everyone back
		for (int i = 1; i < 4; i++) {
			// Ships 1 to 3 die, leaving player 0 as the last one standing.
			Body(i).GetComponent<PlayerDeath>().Kill();
		}
		Play.Wait(0.4f);
		// 0.4 s after the kills the round has not restarted yet; by 1.4 s it has.
		Assert.False(Alive(1));
		Play.Wait(1f);
		Assert.True(Alive(1) && Alive(3));
		Play.NoErrors();
	}

	[Fact]
	public void SyncThrustAndSyncShotMakeTheOtherShipsThrustAndShootWithTheOne() {
		StartTestbed(0, 0, "syncThrust", "syncShot");
		Hold(KeyCode.W, 0.3f, () => {
			Assert.True(Body(0).GetComponent<PlayerThrust>().IsThrusting);
			Assert.True(Body(1).GetComponent<PlayerThrust>().SilentThrustSpeed > 0f);	// forced along at the sync speed
		});
		// Ship 1 moved even though only player 0's key was held.
		Assert.NotEqual(GameScene.SpawnPositions[1], Pos(1));
		Play.Key(KeyCode.E);
		Play.Wait(0.5f);
		// One press fired a single bullet from each of the four ships.
		Assert.Equal(new[] { 0, 1, 2, 3 }, Bullets().Select(b => b.OriginalPlayer.GetComponentInChildren<PlayerData>().PlayerID).OrderBy(i => i));
		Play.NoErrors();
	}

	[Fact]
	public void NakedShipsDieRammingEachOtherWhileShieldedShipsKnockEachOtherBack() {
		StartTestbed(0, 0);
		// Ship 0 faces right at x -100, and ship 1 faces left at the origin, so ship 0 thrusts
		// straight into it.
		Place(0, -100f, 0f, -90f);
		Place(1, 0f, 0f, 90f);
		Hold(KeyCode.W, 0.3f);
		Assert.False(Alive(0));
		Assert.False(Alive(1));
		// Player 2 was not part of the crash.
		Assert.True(Alive(2));

		// Same crash with shields on; this restart also resets the dead ships.
		StartTestbed(0, 0, "playerShield");
		Assert.True(Body(1).transform.FindChild("Shield").GetComponent<MeshRenderer>().enabled);
		Place(0, -100f, 0f, -90f);
		Place(1, 0f, 0f, 90f);
		Hold(KeyCode.W, 0.3f);
		Assert.True(Alive(0) && Alive(1));
		Assert.True(Body(1).GetComponent<PlayerThrust>().Velocity.x > 100f);	// knocked away to the right
		Play.NoErrors();
	}

	[Fact]
	public void StealthShipsFadeUntilTheyShootAndAdrenalineShotsBoostEveryShipAndReverseThrustPushesBackwards() {
		StartTestbed(0, 0, "stealth", "adrenalineShots");
		Play.Wait(1f);
		Func<int, float> alpha = id => Body(id).GetComponent<tk2dSprite>().color.a;
		// After a second both ships have faded below 0.3 alpha.
		Assert.True(alpha(0) < 0.3f && alpha(1) < 0.3f);
		Vector2 before = Pos(1);
		Play.Key(KeyCode.E);
		Play.Wait(0.2f);
		Assert.True(alpha(0) > 0.6f);	// the shooter shows
		Assert.True(alpha(1) < alpha(0));
		Play.Wait(0.4f);
		Assert.True(Pos(1).x < before.x - 50f);	// player 1 faces left and was boosted that way
		Assert.True(Body(1).transform.FindChild("AdrenalineShotFlare").gameObject.activeSelf);

		// Reverse thrust is turned on for player 2 only.
		Body(2).GetComponent<ManagePlayerRules>().EnableRule("reverse thrust");
		Place(2, 0f, -300f, 0f);
		Hold(KeyCode.I, 0.3f);
		// Placed facing up at y -300, player 2 moved down past -320 while thrusting.
		Assert.True(Pos(2).y < -320f);
		Play.NoErrors();
	}

	static GameObject[] Active(string container) {
		Transform t = GameObject.Find(container).transform;
		// Only direct children whose own activeSelf is set are listed.
		return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject).Where(go => go.activeSelf).ToArray();
	}

	[Fact]
	public void ClonesHatchFromEggsLaidOnAShotFollowTheirOwnerAndDieWhenHit() {
		StartTestbed(0, 0, "clones");
		Place(0, 0f, 0f, 0f);
		Play.Key(KeyCode.E);
		Play.Wait(0.3f);
		// A single shot lays exactly one egg.
		GameObject clone = Active("CloneContainer").Single();
		Assert.True(clone.transform.position.y < -50f);	// laid behind player 0, who faces up
		Play.Wait(2.2f);
		GameObject ship = clone.transform.FindChild("CloneShip").gameObject;
		Assert.Equal(Vector3.one, ship.transform.localScale);	// hatched
		Assert.Equal(C.PlayerColors[0], ship.GetComponent<tk2dSprite>().color);
		// By 2.5 s the clone has hatched at full size, in its owner's colour, with its collider
		// on.
		Assert.True(clone.GetComponent<PolygonCollider2D>().enabled);
		float y = clone.transform.position.y;
		Hold(KeyCode.W, 0.3f);	// the clone thrusts with its owner
		Assert.True(clone.transform.position.y > y + 5f);
		Play.Wait(1f);
		Vector2 at = clone.transform.position;
		// Player 1 goes 200 units to the clone's right, facing left (90) toward it.
		Place(1, at.x + 200f, at.y, 90f);
		Play.Key(KeyCode.Y);
		Play.Wait(0.6f);
		// Player 1's shot has removed the clone.
		Assert.False(clone.activeSelf);
		Play.NoErrors();
	}

	[Fact]
	public void AReflectorWallRisesBehindAShotReflectsBulletsAndDrainsAway() {
		StartTestbed(0, 0, "reflectors");
		Play.Key(KeyCode.E);
		Play.Wait(0.6f);
		ReflectorWall wall = Active("ReflectorContainer").Single().GetComponent<ReflectorWall>();
		Assert.Equal(new Vector2(-590f, 300f), (Vector2)wall.transform.position);
		Assert.True(wall.GetComponent<BoxCollider2D>().enabled);
		Assert.True(wall.transform.FindChild("MiddleBar").gameObject.activeSelf);
		// The ships are moved so that player 1 fires leftward, toward the wall.
		Place(0, -400f, -300f, -90f);
		Place(1, -300f, 300f, 90f);
		Play.Key(KeyCode.Y);
		Play.Wait(0.2f);
		Bullet bullet = Bullets().Single(b => b.OriginalPlayer.GetComponentInChildren<PlayerData>().PlayerID == 1);
		Assert.True(bullet.Direction.x < 0f);
		Play.Wait(0.5f);
		// 0.7 s after the shot the bullet has turned to head right.
		Assert.True(bullet.Direction.x > 0f);	// bounced back off the wall
		Play.Wait(14f);
		// Fourteen seconds later the wall has drained away and is off.
		Assert.False(wall.gameObject.activeSelf);
		Place(0, -400f, 300f, -90f);
		// Player 0 fires again from the spot of the first shot.
		Play.Key(KeyCode.E);	// the same wall again, told once of its depletion
		Play.Wait(0.6f);
		Assert.True(wall.gameObject.activeSelf);
		// The reused wall has one handler, so reusing it does not subscribe a second time.
		Assert.Single(wall.OnReflectorWallDepleted.GetInvocationList());
		Play.NoErrors();
	}

	[Fact]
	public void StickyLinesAreLaidBehindShootingShipsWithASplatAndSlowShipsCrossingThem() {
		StartTestbed(0, 0, "stickyLines");
		Play.Key(KeyCode.E);
		Play.Wait(0.3f);
		GameObject dot = Active("StickyLineContainer").Single();
		// The dot lies 160 units to the right of player 0's start, in player 0's secondary colour,
		// with splat dots around it.
		Assert.Equal(new Vector2(-430f, 300f), (Vector2)dot.transform.position);
		Assert.Equal(C.PlayerSecondaryColors[0], dot.GetComponent<tk2dSprite>().color);
		Assert.NotEmpty(Active("SplatDotContainer"));
		Place(0, 0f, -400f, -90f);
		// Player 1 sits on the dot facing up, while player 0 is moved out of the way.
		Place(1, -430f, 300f, 0f);
		Play.Wait(0.5f);
		// Crossing the line has cut player 1's thrust modifier below 1.
		Assert.True((float)Body(1).GetComponent<PlayerThrust>().Get("stickyLineMod") < 1f);
		// A shot through the line flies at a quarter of its speed while in it.
		float speed = Bullets().Single().GetComponent<Rigidbody2D>().velocity.magnitude;
		// Player 1 moves 100 units below the line and shoots up through it.
		Place(1, -430f, 200f, 0f);
		Play.Key(KeyCode.Y);
		Play.Wait(0.3f);
		Bullet crossing = Bullets().Single(b => b.transform.position.x < 0f);
		// Player 1's bullet is found still inside the band around the line at y 300.
		Assert.InRange(crossing.transform.position.y, 280f, 320f);
		Assert.Equal(speed / 4f, crossing.GetComponent<Rigidbody2D>().velocity.magnitude, 0.01f);
		Play.NoErrors();
	}

	[Fact]
	public void ABulletHitOpensAHoleThatPullsGrowsWhenPushedShrinksAndSwallowsShips() {
		StartTestbed(0, 0, "holes", "bounceBullets");
		Play.Key(KeyCode.E);	// player 0 shoots player 1 across the top
		Play.Wait(1.6f);
		// The one active hole in the pool.
		Hole hole = Active("Game/HolePool").Single().GetComponent<Hole>();
		Assert.InRange(hole.transform.position.x, 330f, 400f);	// where the bullet met player 1
		// Player 1 is moved out of the way, and the hole stays open.
		Place(1, 400f, -100f, 90f);
		Play.Wait(0.3f);
		Assert.True(hole.IsActive);
		Vector2 at = hole.transform.position;
		// Player 2 goes 120 units to the left of the hole.
		Place(2, at.x - 120f, at.y, 0f);
		Play.Wait(0.3f);
		Assert.True(Pos(2).x > at.x - 119f);	// drawn in by the gravity well
		// Player 2 is moved away again, and player 0's next shot pushes the hole.
		Place(2, 0f, -400f, 90f);
		Play.Key(KeyCode.E);
		float size = 0f;
		// Records the hole's size on each step until the shot sets it moving, for at most 150
		// steps.
		for (int i = 0; i < 150 && hole.Velocity == Vector2.zero; i++) {
			size = hole.VoidScale;
			Engine.Step();
		}
		Play.Wait(0.35f);
		Assert.True(hole.VoidScale > size);	// pushed: grows and slides on
		Assert.True(hole.transform.position.x > at.x + 20f);
		// Player 2 is placed right on the moving hole, and within a second it is swallowed.
		Place(2, hole.transform.position.x, hole.transform.position.y, 0f);
		Play.Wait(1f);
		Assert.False(Alive(2));
		Play.Wait(4f);
		// Four more seconds and the hole has shrunk away and turned off.
		Assert.False(hole.gameObject.activeSelf);	// shrunk away
		Play.NoErrors();
	}

	[Fact]
	public void HolesKeepOpeningAndSwallowingShipsAfterTheFirstOnesCollapse() {
		StartTestbed(0, 0, "holes");
		HoleManager holes = GameObject.Find("Game/HolePool").GetComponent<HoleManager>();
		// One hole per ship for players 1 to 3, each spawned only after the one before has gone.
		for (int id = 1; id < 4; id++) {
			float crashes = StatTracker.Instance.GetStat(id, "Crashes");
			holes.SpawnHole(new Vector2(0f, 0f));
			Play.Wait(0.5f);
			// Half a second after the hole opens, the ship is dropped onto it.
			Place(id, 0f, 0f, 0f);
			Play.Wait(1f);
			Assert.False(Alive(id));	// swallowed
			// Being swallowed counts as one crash.
			Assert.Equal(crashes + 1f, StatTracker.Instance.GetStat(id, "Crashes"));
			Play.Wait(4f);
			Assert.Empty(Active("Game/HolePool"));	// shrunk away: the next hole reuses it
		}
		Play.NoErrors();
	}

	[Fact]
	public void DeadlyWallsKillBounceWallsBounceShipsAndZoomWallsGrowASecondAfterEachShot() {
		StartTestbed(0, 0);
		float crashes = StatTracker.Instance.GetStat(0, "Crashes");
		Place(0, -300f, 0f, 90f);	// facing the wall at x -360
		// Player 0 thrusts for 0.4 s into a deadly wall and dies, with one more crash counted.
		Hold(KeyCode.W, 0.4f);
		Assert.False(Alive(0));
		Assert.Equal(crashes + 1f, StatTracker.Instance.GetStat(0, "Crashes"));

		StartTestbed(0, 0, "bounceWalls");
		Place(0, -300f, 0f, 90f);
		Hold(KeyCode.W, 0.4f);
		Assert.True(Alive(0));
		// With bounce walls the same thrust leaves the ship alive, moving back the other way.
		Assert.True(Body(0).GetComponent<PlayerThrust>().Velocity.x > 0f);	// bounced back off it

		StartTestbed(0, 0, "zoomWalls");
		Transform wall = GameObject.Find("Game/Sectors/Sector0/Stage0/Obstacle1/Wall").transform;
		Transform preview = wall.parent.FindChild("Preview");
		Play.Key(KeyCode.E);
		Play.Wait(0.5f);
		Assert.Equal(new Vector3(1.5f, 1.05f, 1f), preview.localScale);	// a tile (15 units) more each way
		// Right after the shot only the preview has grown; the wall itself is still at its normal
		// size.
		Assert.Equal(Vector3.one, wall.localScale);
		Play.Wait(1f);
		// A second later the wall has caught up with the preview's size.
		Assert.Equal(new Vector3(1.5f, 1.05f, 1f), wall.localScale);
		Play.NoErrors();
	}

	[Fact]
	public void MoverCarsRideBackAndForthBetweenTheirPointsLookingAndActingAsTheWalls() {
		StartTestbed(1, 0, "bounceWalls");
		Transform train = GameObject.Find("Game/Sectors/Sector1/Stage0/Mover/TrainContainer").transform;
		// The train is two cars with a connector between them, in that order.
		Assert.Equal(new[] { "MoverCar0", "CarConnector0", "MoverCar1" }, Enumerable.Range(0, train.childCount).Select(i => train.GetChild(i).name));
		Assert.Equal("moverBody_bounce", train.FindChild("MoverCar0/Image").GetComponent<tk2dSprite>().CurrentSprite.name);
		// from the start end to the far end (train centre at the end points less half its length), rest, and back
		var xs = new System.Collections.Generic.List<float>();
		// Records the train's x on each of 300 steps.
		for (int i = 0; i < 300; i++) {
			Engine.Step();
			xs.Add(train.position.x);
		}
		int there = xs.FindIndex(x => x > 300f);
		// It passes x 300 within 200 steps, heads back below x -300 later, and never goes below
		// -301.01.
		Assert.InRange(there, 1, 200);
		Assert.Contains(xs.Skip(there), x => x < -300f);
		Assert.InRange(xs.Min(), -301.01f, -300f);

		StartTestbed(1, 0);
		train = GameObject.Find("Game/Sectors/Sector1/Stage0/Mover/TrainContainer").transform;
		// Without the bounce flag the cars use the deadly look.
		Assert.Equal("moverBody_deadly", train.FindChild("MoverCar1/Image").GetComponent<tk2dSprite>().CurrentSprite.name);
		// Player 0 is placed in the train's path at y 430 and is run over.
		Place(0, 0f, 430f, 0f);
		Play.Wait(1.5f);
		Assert.False(Alive(0));	// run over
		Play.NoErrors();
	}

	[Fact]
	public void TelepadsSendAShipOutOfTheirPartnerAndAClaimedZapPadsPitKillsOthersOnItsClaimersShot() {
		StartTestbed(2, 0);
		// Placed on the telepad at the lower left, player 0 comes out of its partner at the upper
		// right.
		Place(0, -560f, -380f, 0f);
		Play.Wait(0.2f);
		Assert.Equal(new Vector2(560f, 380f), Pos(0));
		Play.Wait(0.5f);
		// The ship stays on the partner pad instead of being sent straight back.
		Assert.Equal(new Vector2(560f, 380f), Pos(0));	// stays: it arrived there

		GameObject pad = GameObject.Find("Game/Sectors/Sector2/Stage0/ZapPad");
		// Placed on the zap pad facing down, player 0 claims it and the pad takes player 0's
		// colour.
		Place(0, 0f, -420f, 180f);
		Play.Wait(0.1f);
		Assert.Equal(C.PlayerColors[0], pad.GetComponent<tk2dSprite>().color);
		Assert.Equal(Ship(0), pad.GetComponent<ZapPad>().ControllingPlayer);
		// Player 1 goes above, and player 0's shot sets off the pad, killing player 1 and counting
		// as player 0's wallop.
		Place(1, 0f, 300f, 90f);
		Play.Key(KeyCode.E);
		Play.Wait(0.3f);
		Assert.False(Alive(1));
		Assert.True(Alive(0));
		Assert.Equal(1, Ship(0).GetComponent<ZapPadWallopCounter>().NumWallops);
		Assert.Equal(1f, StatTracker.Instance.GetStat(0, "Wallops"));
		Play.Wait(0.5f);
		// After the kill the pad has no controlling player.
		Assert.Null(pad.GetComponent<ZapPad>().ControllingPlayer);	// used up
		Play.NoErrors();
	}

	internal static GameObject ActiveStage {
		// Reads the match state's private field for the current stage.
		get { return (GameObject)Match.State.Get("activeStage"); }
	}

	[Fact]
	public void EachMatchSwitchesTheRuleComponentsOnForItsRulesetAndTheNextMatchResetsThem() {
		string[] rules = { "bounce bullet", "bounce walls", "shielded", "holes", "stealth", "zoom walls" };
		// Sector 1 is used because it holds the mover that is checked below.
		Match.Start(rules: rules, setup: d => d.SectorNumber = 1);
		Match.ToRunning();
		// True when the body's component of that type is enabled; the cast assumes each of these
		// types is a Behaviour.
		Func<Type, bool> on = t => ((Behaviour)Body(0).GetComponent(t)).enabled;
		Type[] stealthAndHoles = { typeof(ConstantFade), typeof(MakeVisibleOnShot), typeof(FallIntoHole), typeof(SpawnHole), typeof(PlayerGravityPull) };
		Type[] sync = { typeof(SyncThrust), typeof(ManageSyncSpeed), typeof(ShowSyncMarker), typeof(SyncShoot) };
		// The stealth and hole parts are on and the sync parts are off, matching this ruleset.
		Assert.All(stealthAndHoles, t => Assert.True(on(t)));
		Assert.All(sync, t => Assert.False(on(t)));
		Assert.Equal(C.BulletCollisionResponse.Knockback, Body(0).GetComponent<HandleBulletHit>().Get("collisionResponse"));
		Assert.Equal(C.PlayerCollisionResponse.Knockback, Ship(0).GetComponent<HandleObstacleHit>().Get("collisionResponse"));
		Assert.Equal(C.PlayerCollisionResponse.Knockback, Ship(0).GetComponent<HandlePlayerHit>().Get("collisionResponse"));
		Assert.True(Body(0).transform.FindChild("Shield").GetComponent<MeshRenderer>().enabled);
		Assert.False(Body(0).transform.FindChild("Icon/RefillEffect").gameObject.activeSelf);
		Assert.Equal("Stage0", ActiveStage.name);
		Transform wall = ActiveStage.transform.FindChild("Obstacle0/Wall");
		Assert.Equal("wall_bounce", wall.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("wallPreview_bounce", wall.parent.FindChild("Preview").GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.True(wall.GetComponent<Grow>().enabled && wall.GetComponent<GrowthTimer>().enabled);
		Assert.Equal("moverBody_bounce", ActiveStage.transform.FindChild("Mover/TrainContainer/MoverCar0/Image").GetComponent<tk2dSprite>().CurrentSprite.name);
		// The hole pool is found with FindChild, so it is also reached while inactive.
		Assert.True(GameObject.Find("Game").transform.FindChild("HolePool").gameObject.activeSelf);

		// the pause menu's "change game" to the sync preset: the next match starts from a reset
		Match.State.HandleGameAction(C.GameAction.ChangeToPreset, 1);
		// The game changes to preset 1, and this match's rule parts are rebuilt from scratch.
		Play.Wait(1f);
		Match.ToRunning();
		Assert.Equal(new[] { "sync thrust", "sync shot", "deadly bullet", "bounce walls", "shielded" }, RulesetTests.Signals(GameData.Instance.Ruleset));
		// The stealth and hole parts are now off, and the sync parts are on.
		Assert.All(stealthAndHoles, t => Assert.False(on(t)));
		Assert.All(sync, t => Assert.True(on(t)));
		Assert.True(Body(0).GetComponent<ShootBullet>().SyncShotsEnabled);
		Assert.Equal(C.BulletCollisionResponse.Die, Body(0).GetComponent<HandleBulletHit>().Get("collisionResponse"));
		Assert.True(Body(0).transform.FindChild("Icon/RefillEffect").gameObject.activeSelf);
		wall = ActiveStage.transform.FindChild("Obstacle0/Wall");
		// The zoom-wall growth is off for the new ruleset, and the hole pool is off.
		Assert.False(wall.GetComponent<Grow>().enabled);
		Assert.False(GameObject.Find("Game").transform.FindChild("HolePool").gameObject.activeSelf);
		Play.NoErrors();
	}

	[Fact]
	public void BettySleepsUntilAShotHuntsWhoeverHitsHerKillsOnContactAndGoesBackToBedWhenTheRoundEnds() {
		Match.Start(setup: d => d.SectorNumber = 3);
		Match.ToRunning();
		Betty betty = ActiveStage.GetComponentInChildren<Betty>();
		// She starts asleep at (0, 380).
		Assert.Equal(new Vector2(0f, 380f), (Vector2)betty.transform.position);
		Assert.Equal("Sleeping", betty.Get("state").ToString());
		// Player 1 is placed below her, facing up.
		Place(1, 0f, 150f, 0f);
		Play.Key(KeyCode.Y);	// player 1 shoots her from below: the shot wakes her, the hit makes player 1 her target
		Play.Wait(0.3f);
		Assert.NotEqual("Sleeping", betty.Get("state").ToString());
		Play.Wait(0.3f);
		// The ship that hit her becomes her target.
		Assert.Equal(Ship(1), betty.Get("target"));
		Play.Wait(2f);
		Assert.False(Alive(1));	// caught
		Play.Wait(4f);
		Assert.Equal("Sleeping", betty.Get("state").ToString());	// the round is over: back in bed
		// After the round ends she is back asleep within 5 units of her start.
		Assert.True(((Vector2)betty.transform.position - new Vector2(0f, 380f)).magnitude <= 5f);
		Play.NoErrors();
	}

	[Fact]
	public void BettyHearsEachShotOnceWhenHerStageComesBackForTheNextMatch() {
		Match.Start(setup: d => d.SectorNumber = 3);
		Match.ToRunning();
		Match.State.HandleGameAction(C.GameAction.ChangeToPreset, 0);	// her stage goes away and comes back
		Play.Wait(1f);
		Match.ToRunning();
		// Looked up again after the preset change, since the active stage may have changed.
		Betty betty = ActiveStage.GetComponentInChildren<Betty>();
		ShootBullet gun = Body(0).GetComponent<ShootBullet>();
		Assert.Equal(1, gun.OnBulletSpawn.GetInvocationList().Count(d => (object)d.Target == betty));	// not once per match played
		Play.NoErrors();
	}
}
