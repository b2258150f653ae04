/*
 * Turns obstacle contacts reported by the parent's PlayerCollision into either a bounce or a
 * crash, chosen by collisionResponse, which CollisionResponse can set. In Knockback mode both the
 * first contact and every stay contact run Bounce. Bounce mirrors PlayerThrust's velocity about
 * the contact normal, enforces a minimum speed, plays bounceClip and raises OnKnockback. In Die
 * mode the first contact calls PlayerDeath.KillByObstacle. Components are cached in Awake; the
 * handlers are attached in OnEnable and detached in OnDisable.
 */
using UnityEngine;

public class HandleObstacleHit : MonoBehaviour 
{
	public delegate void ObstacleKnockbackAction();
	public event ObstacleKnockbackAction OnKnockback;

	[SerializeField] C.PlayerCollisionResponse collisionResponse;
	[SerializeField] float minBounceSpeed = 100.0f;

	#region CACHED VARIABLES
	PlayerThrust playerThrust;
	PlayerDeath playerDeath;
	AudioSource audioSource;
	PlayerCollision playerCollision;	// the one subscribed to: a deactivated ship's parent lookup finds nothing
	[SerializeField] AudioClip bounceClip;
	#endregion

	#region CACHING
	void Awake ()
	{
		playerThrust = GetComponentInChildren<PlayerThrust>();
		playerDeath = GetComponentInChildren<PlayerDeath>();
		audioSource = GetComponentInParent<AudioSource>();
	}
	#endregion

	#region EVENT REGISTRATION
	void OnEnable ()
	{
		playerCollision = GetComponentInParent<PlayerCollision>();
		if (playerCollision != null)
		{
			playerCollision.OnObstacleHit += HandleObstacleCollision;
			playerCollision.OnObstacleStay += HandleObstacleStay;
		}
	}

	void OnDisable ()
	{
		if (playerCollision != null)
		{
			playerCollision.OnObstacleHit -= HandleObstacleCollision;
			playerCollision.OnObstacleStay -= HandleObstacleStay;
		}
	}
	#endregion

	#region PUBLIC PROPERTIES
	public C.PlayerCollisionResponse CollisionResponse
	{
		set { collisionResponse = value; }
	}
	#endregion

	#region HELPER METHODS
	void HandleObstacleCollision (Collision2D c)
	{
		switch (collisionResponse)
		{
		case C.PlayerCollisionResponse.Knockback:
			Bounce(c);
		break;
		case C.PlayerCollisionResponse.Die:
		default:
			// already dead or hidden ships don't crash again
			if (playerDeath.GetComponent<Renderer>().enabled)
			{
				playerDeath.KillByObstacle();
			}
		break;
		}
	}

	void HandleObstacleStay (Collision2D c)
	{
		// still pushing into a bouncy wall (e.g. thrusting at it): keep bouncing off it
		if (collisionResponse == C.PlayerCollisionResponse.Knockback)
		{
			Bounce(c);
		}
	}

	/// <summary>
	/// Stay contacts call this every physics step, so the early return is what stops a ship that
	/// has already bounced from being flipped back into the wall.
	/// </summary>
	void Bounce (Collision2D c)
	{
		// the contact normal points from the wall toward the ship
		Vector2 normal = c.contacts[0].normal;
		Vector2 velocity = playerThrust.Velocity;

		// The dot product is negative only when the ship heads into the wall: velocity (-200, 0)
		// against normal (1, 0) gives -200, which reflects to (200, 0). Sliding along the wall
		// gives 0 and is left alone.
		if (velocity.x * normal.x + velocity.y * normal.y >= 0)
		{
			return;	// already moving away from the wall
		}

		velocity = Vector2.Reflect(velocity, normal);
		// A slow graze is sped up along its reflected direction: a reflected speed of 40 becomes
		// 100 with the default minBounceSpeed.
		if (velocity.magnitude < minBounceSpeed)
		{
			velocity = velocity.normalized * minBounceSpeed;
			if (velocity == Vector2.zero)
			{
				velocity = normal * minBounceSpeed;
			}
		}

		playerThrust.Velocity = velocity;
		// Accleration is zeroed as well, so the ship leaves with exactly the reflected velocity.
		playerThrust.Accleration = Vector2.zero;

		if (audioSource != null && bounceClip != null)
		{
			audioSource.PlayOneShot(bounceClip);
		}

		if (OnKnockback != null)
		{
			OnKnockback();
		}
	}
	#endregion
}
