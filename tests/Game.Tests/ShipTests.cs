/*
 * Plays short GameScene rounds and checks thrust, turning, screen wrap, shooting, bullet
 * collisions and deaths through positions, rigidbody rotation, pooled bullets and StatTracker
 * counts. Keyboard input goes through Play.Key. Tests that aim with a stick attach a virtual PS4
 * pad for player 0 and release it in a finally block, so the pad's control states and attachment
 * do not carry into later tests. Every test calls Match.Start and then Match.ToRunning before
 * giving input.
 */
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

// Ships, bullets and deaths in a running GameScene round (player 0 at (-400, 300) facing player 1 at (400, 300)).
public class ShipTests {
	// Player 0 picks up a PS4 pad (in the round, after the intro was dismissed from the keyboard); it aims with the left
	// stick (modern aim), thrusts with Action1 and shoots with Action3.
	internal static InputDevice PadForPlayerZero() {
		// The same device object from C is attached each time, which is why Release resets it.
		InputDevice pad = C.Player0PS4Controller;
		InputManager.AttachDevice(pad);
		return pad;
	}

	internal static void Aim(InputDevice pad, float x, float y) {
		// A stick value of (0, 1) points straight up, which the wrap test expects to turn the ship
		// to rotation 0.
		pad.SetControlState(InputControlType.LeftStickX, x);
		pad.SetControlState(InputControlType.LeftStickY, y);
	}

	internal static void Release(InputDevice pad) {
		// Zeroes every control these tests set before detaching, so the next attach starts from
		// neutral.
		foreach (InputControlType c in new[] { InputControlType.LeftStickX, InputControlType.LeftStickY, InputControlType.Action1, InputControlType.Action3 }) {
			pad.SetControlState(c, 0f);
		}
		InputManager.DetachDevice(pad);
	}

	private static Bullet[] FlyingBullets() {
		// Pooled bullets stay in the scene while idle, so only those with IsActive set count as
		// flying.
		return Object.FindObjectsOfType<Bullet>().Where(b => b.IsActive).ToArray();
	}

	private static float Rotation(int id) {
		// Rigidbody2D rotation is in degrees and not wrapped, so callers take % 360 where needed.
		return Match.Ship(id).GetComponent<Rigidbody2D>().rotation;
	}

	[Fact]
	public void ThrustPushesAlongTheNoseFrictionSlowsItAndClassicAimTurnsTheShip() {
		Match.Start();
		Match.ToRunning();
		PlayerThrust thrust = Match.Body(0).GetComponent<PlayerThrust>();
		Play.Key(KeyCode.W, 0.5f);
		float speed = thrust.Velocity.magnitude;
		// Thrusting for half a second from rest moves the ship right along its nose while its
		// height stays at 300.
		Assert.InRange(speed, 400f, 720f);
		Assert.True(Match.Ship(0).transform.position.x > -300f);
		Assert.Equal(300f, Match.Ship(0).transform.position.y, 1);
		Play.Wait(0.5f);
		// Half a second with no thrust leaves 5% to 20% of the speed.
		Assert.InRange(thrust.Velocity.magnitude, speed * 0.05f, speed * 0.2f);

		float before = Rotation(0);
		Play.Key(KeyCode.D, 0.5f);
		// Holding D lowers the rotation by 60 to 150 degrees.
		Assert.InRange(before - Rotation(0), 60f, 150f);
		Play.Wait(0.2f);
		float turned = Rotation(0);
		Play.Wait(0.3f);
		// The turn ends once the key is released: after 0.2 s to settle, the rotation no longer
		// changes.
		Assert.Equal(turned, Rotation(0));
		Match.NoErrors();
	}

	[Fact]
	public void ModernAimTurnsToTheStickAndAShipLeavingTheTopComesBackAtTheBottom() {
		Match.Start();
		Match.ToRunning();
		InputDevice pad = PadForPlayerZero();
		try {
			Aim(pad, 0f, 1f);
			Play.Wait(0.6f);
			Assert.Equal(0f, Rotation(0) % 360f, 1);
			Aim(pad, 0f, 0f);
			// Eight DummyCollision objects named DummyPlayer0 exist for player 0.
			Assert.Equal(8, GameObject.FindObjectsOfType<DummyCollision>().Count(d => d.name == "DummyPlayer0"));

			pad.SetControlState(InputControlType.Action1, 1f);
			Play.Wait(0.7f);
			pad.SetControlState(InputControlType.Action1, 0f);
			Vector3 at = Match.Ship(0).transform.position;
			// After 0.7 s of thrust upward from y = 300, the ship is expected between -540 and 0,
			// having left at the top and come back at the bottom while still visible.
			Assert.InRange(at.y, -540f, 0f);
			Assert.True(Match.Visible(0));
			Play.Wait(0.2f);
			// Shortly after wrapping, all of player 0's dummies and their colliders are enabled.
			Assert.True(GameObject.FindObjectsOfType<DummyCollision>().Where(d => d.name == "DummyPlayer0").All(d => d.enabled && d.GetComponent<PolygonCollider2D>().enabled));
			Match.NoErrors();
		} finally {
			Release(pad);
		}
	}

	[Fact]
	public void AShotChargesThenFliesFromThePoolAndTheShipMustReloadBeforeTheNext() {
		Match.Start();
		Match.ToRunning();
		Transform pool = GameObject.Find("BulletPool").transform;
		// The pool starts with 24 bullets as its children.
		Assert.Equal(24, pool.childCount);
		Play.Key(KeyCode.E);
		// Pressing E starts a charge on BulletSpawn, and no bullet flies until the charge ends.
		Assert.True(Match.Body(0).transform.FindChild("BulletSpawn").GetComponent<BulletSpawn>().IsActive);
		Assert.Empty(FlyingBullets());
		Play.Wait(0.2f);
		Bullet shot = Assert.Single(FlyingBullets());
		Assert.Same(pool, shot.transform.parent);
		Assert.Equal(1f, StatTracker.Instance.GetStat(0, "ShotsFired"));
		// The shot pushes the ship back, leaving its x velocity below -150.
		Assert.True(Match.Body(0).GetComponent<PlayerThrust>().Velocity.x < -150f);
		// A second press 0.2 s after firing is ignored; another shot only comes after a further
		// 0.4 s.
		Play.Key(KeyCode.E);
		Play.Wait(0.2f);
		Assert.Single(FlyingBullets());
		Play.Wait(0.4f);
		Play.Key(KeyCode.E);
		Play.Wait(0.2f);
		Assert.Equal(2, FlyingBullets().Length);
		Match.NoErrors();
	}

	[Fact]
	public void BulletsBreakOnEachOtherAndOnWalls() {
		Match.Start(stage: 2);
		Match.ToRunning();
		Assert.False(GameObject.Find("Game").transform.FindChild("ScreenBounds").gameObject.activeSelf);
		// Holding E while tapping Y fires both ships together. Their bullets are gone 1.1 s later
		// with both ships still visible.
		Input.SetKey(KeyCode.E, true);
		Play.Key(KeyCode.Y);
		Input.SetKey(KeyCode.E, false);
		Play.Wait(0.5f);
		Assert.Equal(2, FlyingBullets().Length);
		Play.Wait(0.6f);
		Assert.Empty(FlyingBullets());
		Assert.True(Match.Visible(0) && Match.Visible(1));

		InputDevice pad = PadForPlayerZero();
		try {
			// Facing up on stage 2, the shot breaks within 0.4 s and leaves a BulletExplosion
			// clone.
			Aim(pad, 0f, 1f);
			Play.Wait(0.6f);
			pad.SetControlState(InputControlType.Action3, 1f);
			Play.Wait(0.3f);
			pad.SetControlState(InputControlType.Action3, 0f);
			Assert.Single(FlyingBullets());
			Play.Wait(0.4f);
			Assert.Empty(FlyingBullets());
			Assert.NotNull(GameObject.Find("BulletExplosion(Clone)"));
			Match.NoErrors();
		} finally {
			Release(pad);
		}
	}

	[Fact]
	public void AShotALittleOffCurvesOntoItsTargetAndABouncyBulletKnocksTheShipBack() {
		Match.Start();
		Match.ToRunning();
		InputDevice pad = PadForPlayerZero();
		try {
			Aim(pad, 1f, -0.15f);
			Play.Wait(0.3f);
			// A stick at (1, -0.15) turns the ship to between 260 and 265 degrees, slightly off
			// the line to player 1. The shot still removes player 1 within 2 s.
			Assert.InRange(Rotation(0), 260f, 265f);
			pad.SetControlState(InputControlType.Action3, 1f);
			Play.Wait(2f);
			pad.SetControlState(InputControlType.Action3, 0f);
			Assert.False(Match.Visible(1));
		} finally {
			Release(pad);
		}

		Match.Start(rules: new[] { "bounce bullet", "deadly walls", "naked" });
		Match.ToRunning();
		Play.Key(KeyCode.E);
		Play.Wait(0.5f);
		Assert.Equal(C.BulletType.Bouncy, FlyingBullets().Single().BulletType);
		Play.Wait(1.4f);
		// A bouncy bullet leaves player 1 alive, pushed past x = 450 from its start at 400, with
		// no defeat recorded.
		Assert.True(Match.Visible(1));
		Assert.True(Match.Ship(1).transform.position.x > 450f);
		Assert.Equal(0f, StatTracker.Instance.GetStat(1, "Defeats"));
		Match.NoErrors();
	}

	[Fact]
	public void AHitKillsTheShipCountsTheStatsBlowsItUpAndTakesItsTrail() {
		Match.Start();
		Match.ToRunning();
		Assert.NotNull(Match.Body(1).transform.FindChild("Trail"));
		Match.ZeroShootsOne();
		Assert.False(Match.Visible(1));
		Assert.False(Match.Ship(1).GetComponent<PolygonCollider2D>().enabled);
		Assert.False(Match.Body(1).GetComponent<PlayerInput>().enabled);
		Assert.False(Match.Body(1).transform.FindChild("Icon").gameObject.activeSelf);
		// FindChild returning null shows the trail is no longer a child of the body after the hit.
		Assert.Null(Match.Body(1).transform.FindChild("Trail"));
		Assert.NotNull(GameObject.Find("PlayerExplosion1(Clone)"));
		Assert.Equal(1f, StatTracker.Instance.GetStat(1, "Defeats"));
		Assert.Equal(1f, StatTracker.Instance.GetStat(0, "Wallops"));
		Assert.Equal(1f, StatTracker.Instance.GetStat(0, "ShotsLanded"));
		// A bullet kill counts a defeat for the victim and a wallop and a landed shot for the
		// shooter, and no crash for either.
		Assert.Equal(0f, StatTracker.Instance.GetStat(0, "Crashes") + StatTracker.Instance.GetStat(1, "Crashes"));
		Play.Wait(1f);
		Assert.Null(GameObject.Find("PlayerExplosion1(Clone)"));
		Match.NoErrors();
	}
}
