/*
 * Keeps a clone's egg tinted and faded like its player, and bounces the parent clone off guards,
 * screen bounds and movers. Update does nothing until Player is assigned, since Player supplies
 * the sprite whose colour and alpha are copied.
 */
using UnityEngine;

public class CloneEgg : MonoBehaviour {
	private tk2dSprite shell;
	private tk2dSprite icon;
	private PlayerClone parentClone;
	private GameObject player;
	private tk2dSprite playerSprite;

	// Knockback from clone collisions
	private float knockback = 400f;

	void Awake() {
		shell = FindHelper.FindComponentInChild<tk2dSprite>(transform, "Eggshell");
		icon = FindHelper.FindComponentInChild<tk2dSprite>(transform, "PlayerIcon");
		parentClone = GetComponentInParent<PlayerClone>();
	}

	void Update() {
		if (playerSprite != null) {
			// Only alpha is synced each frame, so the egg fades with the player while keeping the
			// colour set in Player.
			if (shell.color.a != playerSprite.color.a) {
				Color t = shell.color;
				t.a = playerSprite.color.a;
				shell.color = t;
			}

			if (icon.color.a != playerSprite.color.a) {
				{
					Color tt = icon.color;
					tt.a = playerSprite.color.a;
					icon.color = tt;
				}
			}
		}
	}

	public GameObject Player {
		set { 
			player = value;
			playerSprite = player.GetComponentInChildren<tk2dSprite>();
			shell.color = playerSprite.color;
			MatchPlayerIcon();
		}
	}

	private void MatchPlayerIcon() {
		tk2dSprite icn = FindHelper.FindComponentInChild<tk2dSprite>(player.transform, "IconLight");
		icon.SetSprite(icn.spriteId);
	}

	private void OnCollisionEnter2D(Collision2D c) {
		GameObject o = c.gameObject;

		if (o.CompareTag("BulletGuard") ||
		    o.CompareTag("ScreenBound") ||
		    o.CompareTag("Mover")) {
			Bounce(c);
		}
	}

	private void Bounce(Collision2D c) {		
		// Each contact on this egg's collider adds a 400-unit push. For example, velocity (100,0)
		// against normal (-1,0) reflects to (-100,0), giving (-400,0). Several contacts add up,
		// and if none match, the clone's velocity becomes zero.
		ContactPoint2D[] contactPoints = c.contacts;
		int len = contactPoints.Length;
		Vector2 newVelocity = Vector2.zero;

		for (int i = 0; i < len; i++) {
			ContactPoint2D cp = contactPoints[i];
			
			if (cp.otherCollider == gameObject.GetComponent<Collider2D>()) {
				if (parentClone.Velocity.magnitude > 0) {
					Vector2 reflectedVelocity = Vector2.Reflect(parentClone.Velocity, cp.normal);
					newVelocity += reflectedVelocity.normalized * knockback;
				} else {
					newVelocity += cp.normal * knockback;
				}
			}
		}
		
		parentClone.Velocity = newVelocity;
	}
}
