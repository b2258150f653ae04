/*
 * Applies the outcome of this player striking another player or a dummy, and pushes this player
 * back when it hits a clone egg. Update turns the player's current speed into a knockback force
 * each frame, so a collision uses the force from the most recent frame. OnEnable subscribes the
 * handlers to PlayerCollision, while dummies are hooked up separately through
 * RegisterDummyCollisionEvents. The value set through CollisionResponse decides whether a player
 * collision knocks the other player back or kills this one.
 */
using UnityEngine;

public class HandlePlayerHit : MonoBehaviour 
{
	const float MaxSpeed = 700.0f;
	/// <summary>
	/// Chooses between knocking the other player back and killing this player, and can be changed
	/// at runtime through the CollisionResponse setter.
	/// </summary>
	[SerializeField] C.PlayerCollisionResponse collisionResponse;
	float knockbackForce;

	[SerializeField] float stunDelay = 0.33f;
	[SerializeField] float minKnockback = 100.0f;
	[SerializeField] float maxKnockback = 750.0f;

	#region CACHED VARIABLES
	PlayerData playerData;
	PlayerThrust playerThrust;
	AudioSource audioSource;
	[SerializeField] AudioClip smallKnockbackClip;
	[SerializeField] AudioClip knockbackClip;
	#endregion

	#region CACHING
	void Awake ()
	{
		playerData = GetComponentInChildren<PlayerData>();
		playerThrust = GetComponentInChildren<PlayerThrust>();
		audioSource = GetComponent<AudioSource>();
	}
	#endregion

	#region EVENT REGISTRATION
	void OnEnable ()
	{
		GetComponent<PlayerCollision>().OnPlayerCollision += HandlePlayerCollision;
		GetComponent<PlayerCollision>().OnCloneEggHit += HandleCloneEggHit;
	}
	
	void OnDisable ()
	{
		PlayerCollision playerCollision = GetComponent<PlayerCollision>();
		if (playerCollision != null)
		{
			playerCollision.OnPlayerCollision -= HandlePlayerCollision;
			playerCollision.OnCloneEggHit -= HandleCloneEggHit;
		}
	}
	
	public void RegisterDummyCollisionEvents (DummyCollision dc)
	{
		dc.OnPlayerHit += HandlePlayerCollision;
	}
	
	public void UnregisterDummyCollisionEvents (DummyCollision dc)
	{
		dc.OnPlayerHit -= HandlePlayerCollision;
	}
	#endregion
	
	#region PUBLIC PROPERTIES
	public C.PlayerCollisionResponse CollisionResponse
	{
		set { collisionResponse = value; }
	}
	#endregion

	#region UPDATE
	void Update ()
	{
		// The force grows linearly with speed and is not clamped: at speed 0 it is 100, at 350 it
		// is 100 + 750 * 0.5 = 475, and above 700 it goes past maxKnockback.
		knockbackForce = minKnockback + maxKnockback * (playerThrust.Velocity.magnitude / MaxSpeed);
	}
	#endregion

	#region HELPER METHODS
	void HandlePlayerCollision (Collision2D c)
	{
		switch (collisionResponse)
		{
		case C.PlayerCollisionResponse.Knockback:
			// do knockbacky stuff
			audioSource.pitch = Random.Range(0.75f, 1.5f);
			// With the default values the cut-off is 0.33 * 750 = 247.5, which is reached at a
			// speed of about 138, so slow bumps play the smaller clip.
			if (knockbackForce < maxKnockback * 0.33f)
			{
				audioSource.PlayOneShot(smallKnockbackClip);
			}
			else
			{
				audioSource.PlayOneShot(knockbackClip);
			}
			ContactPoint2D contact = c.contacts[0];
			
			// The direction runs from the collider in contact.otherCollider toward c.collider, and
			// only its direction is used because it is normalized below.
			Vector2 direction = (Vector2)(c.collider.transform.position - contact.otherCollider.transform.position);
			
			PlayerThrust otherThrust = null;
			// A dummy has no thrust of its own, so the knockback goes to the player object it
			// stands for; the check matches on the object's name, not its tag.
			if (c.gameObject.name.Contains("Dummy"))
			{
				otherThrust = c.gameObject.GetComponent<DummyCollision>().PlayerObject.GetComponentInChildren<PlayerThrust>();
			}
			else
			{
				otherThrust = c.gameObject.GetComponentInChildren<PlayerThrust>();
			}

			otherThrust.Velocity = direction.normalized * knockbackForce;
			// Acceleration is cleared so the pushed player moves with the knockback velocity
			// alone.
			otherThrust.Accleration = Vector2.zero;

		break;
		case C.PlayerCollisionResponse.Die:
		// Any value other than Knockback, including Die, kills this player.
		default:
			// i.e. die
			GetComponentInChildren<PlayerDeath>().KillByCollision();
		break;
		}
	}

	/// <summary>
	/// The direction here is the reverse of the one in HandlePlayerCollision, and this player's own
	/// thrust is pushed at the full maxKnockback whatever its speed.
	/// </summary>
	void HandleCloneEggHit (Collision2D c)
	{
		ContactPoint2D contact = c.contacts[0];
		
		Vector2 direction = (Vector2)(contact.otherCollider.transform.position - c.collider.transform.position);
		
		PlayerThrust otherThrust = GetComponentInChildren<PlayerThrust>();
		otherThrust.Velocity = direction.normalized * maxKnockback;
		otherThrust.Accleration = Vector2.zero;
	}
	#endregion
}
