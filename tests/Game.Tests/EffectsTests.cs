/*
 * Drives a match with scripted key presses and frame waits, then checks what players hear and see:
 * audio mixer levels, looping sources, the ship's flame, trail and shadow, the reload ring, safe
 * zones, shield, squash, camera shake, time scale, splats, backgrounds and raindrops. Volume reads
 * an exposed mixer parameter, Shoot fires and waits for the hit, and Vector3Comparer compares
 * vectors within a tolerance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class EffectsTests {
	/// <summary>
	/// Reads the exposed parameter named layer + "Vol". When GetFloat fails it returns NaN, so a
	/// missing parameter never passes an equality check against 0 or -80.
	/// </summary>
	static float Volume(string layer) {
		float db;
		return Assets.Mixer.GetFloat(layer + "Vol", out db) ? db : float.NaN;
	}

	// The shot that player 0 (or 1) fires across the top at the other ship, and the time it takes to land.
	static void Shoot(int player) {
		// Player 0 fires with E, and any other number fires with Y.
		Play.Key(player == 0 ? KeyCode.E : KeyCode.Y);
		Play.Wait(2f);
	}

	[Fact]
	public void ARoundWinFadesInTheWinnersNextLayerAndTheMatchEndFadesEveryLayerOut() {
		// With three rounds to win, player 0's first two wins don't end the match, so the layers
		// stay up until the third win.
		Match.Start(setup: data => data.RoundsToWin = 3);
		Match.ToRunning();
		Play.Wait(1f);
		// 0 dB is full volume and -80 dB is silent, so the background loops start at full volume.
		Assert.Equal(0f, Volume("BgLoops"));
		// Counts sources that are both playing and looping, so layers muted at the mixer still
		// count.
		Assert.Equal(2 + 16, GameObject.Find("Game").GetComponents<AudioSource>().Count(source => source.isPlaying && source.loop));
		Shoot(0);
		Play.Wait(1f);
		// After the first win, the winner's layer 0 is up and the loser's stays silent.
		Assert.Equal(0f, Volume("Player0Loop0"));
		Assert.Equal(-80f, Volume("Player1Loop0"));

		// three rounds to win: the second win is two layers on (the layer before it goes out, the first stays)
		Play.Wait(2f);
		Shoot(0);
		Play.Wait(1f);
		Assert.Equal(0f, Volume("Player0Loop2"));
		Assert.Equal(-80f, Volume("Player0Loop1"));
		Assert.Equal(0f, Volume("Player0Loop0"));

		Play.Wait(2f);
		Play.Key(KeyCode.E);
		// The third win; frames are stepped until BgLoops starts dropping, capped at 600 frames so
		// the test can't hang.
		for (int i = 0; i < 600 && Volume("BgLoops") == 0f; i++) {
			Engine.Step();
		}
		Play.Wait(0.5f);
		// A value strictly between the ends shows the fade is under way but not yet done.
		Assert.InRange(Volume("BgLoops"), -79f, -1f);
		Play.Wait(2f);
		Assert.Equal(-80f, Volume("BgLoops"));
		Assert.Equal(-80f, Volume("Player0Loop2"));
		Match.NoErrors();
	}

	[Fact]
	public void SuddenDeathStopsTheLayersAndPlaysItsStingThenItsOwnMusic() {
		// One win each at two rounds to win, and the test then expects sudden death.
		Match.Start(setup: data => data.RoundsToWin = 2);
		Match.ToRunning();
		Shoot(0);
		Play.Wait(3f);
		Shoot(1);
		Play.Wait(1f);
		Assert.Equal(0f, Volume("Player1Loop0"));
		// Timed so the sting has started but the music hasn't; the music is checked 1.6 s later.
		Play.Wait(1.7f);
		GameObject game = GameObject.Find("Game");
		// First throws if no source holds the clip, which fails the test.
		AudioSource sting = game.GetComponents<AudioSource>().First(source => source.clip != null && source.clip.name == "suddenDeathTrigger");
		AudioSource music = game.GetComponents<AudioSource>().First(source => source.clip != null && source.clip.name == "suddenDeathMusic");
		Assert.True(sting.isPlaying);
		Assert.False(music.isPlaying);
		Assert.Equal(-80f, Volume("BgLoops"));
		Assert.Equal(-80f, Volume("Player0Loop0"));
		Assert.Equal(-80f, Volume("Player1Loop0"));
		Assert.Equal(0f, Volume("SuddenDeath"));
		Play.Wait(1.6f);
		Assert.True(music.isPlaying);
		Match.NoErrors();
	}

	[Fact]
	public void EachPlayersSoundsComeShuffledWithoutRepeatsUntilAllHavePlayed() {
		Match.Start();
		PlayerAudioManager sounds = PlayerAudioManager.Instance;
		// At least two clips are needed, or a shuffle can't be told apart from a repeat.
		int count = sounds.shootSFX0.Count;
		Assert.True(count > 1);
		for (int round = 0; round < 2; round++) {
			// Drawing count clips and comparing them sorted by name shows each clip came exactly
			// once; the second round checks the next cycle too.
			AudioClip[] cycle = Enumerable.Range(0, count).Select(i => sounds.GetRandomShootSFX(0)).ToArray();
			Assert.Equal(sounds.shootSFX0.OrderBy(c => c.name), cycle.OrderBy(c => c.name));
		}
		Assert.Contains(sounds.GetRandomDeathSFX(1), sounds.deathSFX1);
		AudioClip[] clips = Assets.Clips("blip", 3);
		Assert.Contains(AudioHelper.Instance.SelectRandomAudioClip(clips), clips);
	}

	[Fact]
	public void AThrustingShipShowsItsFlameAndTrailItsShadowFollowsAndAShotEmptiesItsReloadRingAndLeavesASafeZone() {
		Match.Start();
		Match.ToRunning();
		Transform body = Match.Body(0).transform;
		Transform flame = body.FindChild("TrailContainer");
		Assert.Equal(0f, flame.localScale.x);
		Assert.True(body.FindChild("DropShadow").GetComponent<MeshRenderer>().enabled);
		// The shadow's local position, rotated by -90° about z, should be about (-8.333, 8.333,
		// 0), within the comparer's 0.01.
		Assert.Equal(new Vector3(-400f / 576f * 12f, 300f / 432f * 12f, 0f), Quaternion.Euler(0f, 0f, -90f) * body.FindChild("DropShadow").localPosition, new Vector3Comparer());

		TrailScaleEffect trailScale = flame.GetComponentInChildren<TrailScaleEffect>();
		// Sets a target scale of 0.5 over 0.2 s, then expects a trail start width of 8 once 0.3 s
		// have passed.
		trailScale.TargetScale = 0.5f;
		trailScale.Scale(0.2f);
		Play.Wait(0.3f);
		Assert.Equal(8f, flame.GetComponentInChildren<TrailRenderer>().startWidth);

		Input.SetKey(KeyCode.W, true);
		Play.Wait(0.5f);
		Assert.InRange(flame.localScale.x, 0.25f, 1.25f);
		Assert.True(flame.GetComponentInChildren<TrailRenderer>().enabled);
		tk2dSprite trail = body.FindChild("Trail").GetComponent<tk2dSprite>();
		// Fades the body to alpha 0.4, and the trail sprite is expected to follow within 0.1 s (to
		// 3 decimals).
		Color faded = body.GetComponent<tk2dSprite>().color;
		faded.a = 0.4f;
		body.GetComponent<tk2dSprite>().color = faded;
		Play.Wait(0.1f);
		Assert.Equal(0.4f, trail.color.a, 3);
		Input.SetKey(KeyCode.W, false);
		Play.Wait(0.5f);
		Assert.Equal(0f, flame.localScale.x);
		Assert.False(flame.GetComponentInChildren<TrailRenderer>().enabled);

		Transform ring = body.FindChild("Icon/IconLight");
		Vector3 shotFrom = Vector3.zero;
		// Captures where ship 0 stood at the moment of firing, so the safe zone's position can be
		// compared with it later.
		body.GetComponent<ShootBullet>().OnShoot += () => shotFrom = Match.Ship(0).transform.position;
		Play.Key(KeyCode.E);
		// Steps frames until the ring empties, capped at 30 frames.
		for (int i = 0; i < 30 && ring.localScale.x > 0f; i++) {
			Engine.Step();
		}
		Assert.Equal(0f, ring.localScale.x);
		Play.Wait(0.25f);
		// Partly refilled after 0.25 s and tinted with the player's secondary colour; full and
		// white after another 0.5 s.
		Assert.InRange(ring.localScale.x, 0.05f, 0.95f);
		Assert.Equal(C.PlayerSecondaryColors[0].r, ring.GetComponent<tk2dSprite>().color.r);
		Play.Wait(0.5f);
		Assert.Equal(1f, ring.localScale.x);
		Assert.Equal(Color.white, ring.GetComponent<tk2dSprite>().color);

		Transform zone = GameObject.Find("SafeZoneContainer").transform.GetChild(0);
		Assert.True(zone.gameObject.activeSelf);
		// Compared as Vector2 so that depth is ignored.
		Assert.Equal((Vector2)shotFrom, (Vector2)zone.position);
		Assert.Equal(C.PlayerSecondaryColors[0], zone.FindChild("Image").GetComponent<tk2dSprite>().color);
		Assert.Equal(Vector3.one, zone.FindChild("Image").localScale);
		Assert.False(GameObject.Find("SafeZoneContainer").transform.GetChild(1).gameObject.activeSelf);
		Match.NoErrors();
	}

	[Fact]
	public void HitsPopTheShieldSquashTheShipAndShakeTheScreen() {
		Match.Start(rules: new[] { "deadly bullet", "deadly walls", "shielded" });
		Match.ToRunning();
		Screens.Messenger();
		// Records only ImpactFinished, so exactly one is expected after the squash.
		BusRecorder bus = BusRecorder.Listen("ImpactFinished");
		Transform shield = Match.Body(1).transform.FindChild("Shield");
		// Places ship 1 30 units to the right of ship 0; the shield shrinks within 0.2 s and is
		// back to full scale by 0.9 s.
		Match.Ship(1).transform.position = Match.Ship(0).transform.position + new Vector3(30f, 0f, 0f);
		Play.Wait(0.2f);
		Assert.InRange(shield.localScale.x, 0.55f, 0.99f);
		Play.Wait(0.7f);
		Assert.Equal(1f, shield.localScale.x, 2);

		// At 0.16 s the body is stretched along x and squashed along y, and it returns to unit
		// scale by 0.56 s.
		Match.Body(0).GetComponent<ImpactSquash>().Activate(Vector2.right, false);
		Play.Wait(0.16f);
		Assert.InRange(Match.Body(0).transform.localScale.x, 1.05f, 1.1f);
		Assert.InRange(Match.Body(0).transform.localScale.y, 0.84f, 0.92f);
		Play.Wait(0.4f);
		Assert.Equal(Vector3.one, Match.Body(0).transform.localScale);
		Assert.Equal(new[] { "ImpactFinished" }, bus.Heard.ToArray());

		Transform camera = GameObject.Find("Main Camera").transform;
		Match.Ship(1).transform.position = new Vector3(400f, 300f, 0f);
		Play.Wait(0.5f);
		Play.Key(KeyCode.E);
		float shaken = 0f;
		// The shake is brief, so the furthest camera offset is tracked over 120 frames rather than
		// sampled once.
		for (int i = 0; i < 120; i++) {
			Engine.Step();
			shaken = Mathf.Max(shaken, camera.position.magnitude);
		}
		Assert.InRange(shaken, 5f, 200f);
		Play.Wait(3f);
		Assert.Equal(Vector3.zero, camera.position);
		Match.NoErrors();
	}

	[Fact]
	public void ShipsThrustingSlowTimeStickyLinesSplatAndTheBackgroundShows() {
		// on the test bed (its slow motion counts all four ships), players 0 and 2 thrust along the top and the bottom
		MatchRulesTests.StartTestbed(0, 0, "stickyLines");
		Input.SetKey(KeyCode.W, true);
		Input.SetKey(KeyCode.I, true);
		Play.Wait(0.7f);
		// Two thrusting ships give 0.75 and one gives 0.875, a step of 0.125 per ship; with none,
		// time runs at 1.
		Assert.Equal(0.75f, Time.timeScale);
		Input.SetKey(KeyCode.W, false);
		Play.Wait(0.7f);
		Assert.Equal(0.875f, Time.timeScale);
		Input.SetKey(KeyCode.I, false);
		Play.Wait(0.8f);
		Assert.Equal(1f, Time.timeScale);

		Play.Key(KeyCode.E);
		Play.Wait(0.4f);
		// At least one splat dot carries player 0's secondary red.
		Assert.Contains(GameObject.Find("SplatDotContainer").GetComponentsInChildren<SplatDot>(), dot => dot.GetComponent<tk2dSprite>().color.r == C.PlayerSecondaryColors[0].r);

		SpriteRenderer[] backgrounds = GameObject.Find("Game/Backgrounds").GetComponentsInChildren<SpriteRenderer>();
		// In hierarchy order, the first background is opaque and the other two are transparent.
		Assert.Equal(new[] { 1f, 0f, 0f }, backgrounds.Select(bg => bg.color.a).ToArray());
		Assert.InRange(GameObject.Find("Game/Backgrounds/BackgroundShapes").GetComponentsInChildren<BackgroundShape>().Length, 4, 12);
		// the round ends with three ships down; in the next the four are back and two thrusting slow time as in the first
		Play.Wait(1.5f);
		Input.SetKey(KeyCode.W, true);
		Input.SetKey(KeyCode.I, true);
		Play.Wait(0.7f);
		Assert.Equal(0.75f, Time.timeScale);
		Match.NoErrors();
	}
	[Fact]
	public void RainFallsIntoAnOpenHoleAndVanishesAtItsCatcher() {
		Match.Start(rules: new[] { "deadly bullet", "deadly walls", "naked", "holes" });
		Match.ToRunning();
		GameObject.Find("Game/HolePool").GetComponent<HoleManager>().SpawnHole(new Vector2(0f, -200f));
		Raindrop[] drops = GameObject.Find("Game/HolePool").GetComponentsInChildren<Raindrop>();
		Play.Wait(0.6f);
		// First throws if no drop is active 0.6 s after the hole opens.
		Raindrop falling = drops.First(drop => drop.IsActive);
		Assert.True(falling.GetComponent<MeshRenderer>().enabled);
		Assert.NotNull(falling.transform.FindChild("Trail"));
		Assert.InRange(falling.transform.localPosition.y, -30f, 40f);
		// Steps frames until the drop's renderer turns off, capped at 60 frames, then checks that
		// it stopped near local y -25.
		for (int i = 0; i < 60 && falling.GetComponent<MeshRenderer>().enabled; i++) {
			Engine.Step();
		}
		Assert.False(falling.GetComponent<MeshRenderer>().enabled);
		Assert.InRange(falling.transform.localPosition.y, -27f, -22f);
		Match.NoErrors();
	}
}

/// <summary>
/// Treats vectors as equal when their difference is shorter than 0.01.
/// </summary>
class Vector3Comparer : System.Collections.Generic.IEqualityComparer<Vector3> {
	public bool Equals(Vector3 a, Vector3 b) {
		return (a - b).magnitude < 0.01f;
	}

	/// <summary>
	/// A constant hash keeps vectors that Equals calls equal from landing in different buckets.
	/// </summary>
	public int GetHashCode(Vector3 v) {
		return 0;
	}
}
