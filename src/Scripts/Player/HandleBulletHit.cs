using UnityEngine;

public class HandleBulletHit : MonoBehaviour 
{
	public delegate void KnockbackAction(Vector2 force);
	public event KnockbackAction OnKnockback;

	[SerializeField] C.BulletCollisionResponse collisionResponse;
	[SerializeField] float knockbackForce = 750.0f;

	#region CACHED VARIABLES
	PlayerDeath playerDeath;
	AudioSource audioSource;
	PlayerCollision playerCollision;	// the one subscribed to: a deactivated ship's parent lookup finds nothing
	[SerializeField] AudioClip knockbackClip;
	#endregion

	#region CACHING
	void Awake ()
	{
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
			playerCollision.OnBulletHit += HandleBulletCollision;
		}
	}

	void OnDisable ()
	{
		if (playerCollision != null)
		{
			playerCollision.OnBulletHit -= HandleBulletCollision;
		}
	}
	#endregion

	#region PUBLIC PROPERTIES
	public C.BulletCollisionResponse CollisionResponse
	{
		set { collisionResponse = value; }
	}
	#endregion

	#region INTERFACE
	// Called for hits on the ship itself (through PlayerCollision) and on its screen-wrap dummies (by BulletCollision)
	public void HandleBulletCollision (GameObject bullet)
	{
		Vector2 direction = BulletDirection(bullet);

		switch (collisionResponse)
		{
		case C.BulletCollisionResponse.Knockback:
			if (audioSource != null && knockbackClip != null)
			{
				audioSource.PlayOneShot(knockbackClip);
			}

			// PlayerThrust takes this as the ship's new velocity
			if (OnKnockback != null)
			{
				OnKnockback(direction * knockbackForce);
			}
		break;
		case C.BulletCollisionResponse.Die:
		default:
			// a visible ship going down is a landed shot and a wallop for the shooter (Bullet raises OnPlayerHit → ShootBullet.OnWallop)
			Bullet b = bullet.GetComponent<Bullet>();
			if (b != null && b.OriginalPlayer != null && playerDeath.GetComponent<Renderer>().enabled)
			{
				b.HandlePlayerHit();
			}
			playerDeath.KillByBullet(direction);
		break;
		}
	}
	#endregion

	#region HELPER METHODS
	Vector2 BulletDirection (GameObject bullet)
	{
		Bullet b = bullet.GetComponent<Bullet>();
		Vector2 direction = Vector2.zero;

		if (b != null)
		{
			direction = b.Velocity;
			if (direction == Vector2.zero)
			{
				direction = b.Direction;
			}
		}

		// a bullet standing still (e.g. paused) pushes away from where it touched us
		if (direction == Vector2.zero)
		{
			direction = (Vector2)(transform.position - bullet.transform.position);
		}

		return direction.normalized;
	}
	#endregion
}
