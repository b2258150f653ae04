/*
 * Locks a clone's rigidbody rotation to a player's rotation plus a fixed offset taken when Player
 * is set; OnDisable drops the player so a pooled clone stops following.
 */
using UnityEngine;

public class SyncRotation : MonoBehaviour
{
	private float degreeOffset;
	
	private Rigidbody2D rbody;
	
	private Rigidbody2D playerRbody;

	void Awake()
	{
		rbody = GetComponentInParent<Rigidbody2D>();
	}
	
	void OnDisable()
	{
		playerRbody = null;
	}

	void Update()
	{
		if (playerRbody != null)
		{
			// clamp rotation to playerRotation
			float normalizedRotation = playerRbody.rotation + degreeOffset;
			
			// snap rotation
			if (rbody.rotation != normalizedRotation)
			{
				rbody.rotation = normalizedRotation;
			}
		}
	}

	public GameObject Player
	{
		set
		{
			if (value != null)
			{
				GameObject player = value;
				playerRbody = player.GetComponentInParent<Rigidbody2D>();
				
				float rotation = rbody.rotation;
				float playerRotation = playerRbody.rotation;
				
				// rotations may break if rotation does 3+ full turns
				if (rotation < 0)
				{
					rotation += 360;
				}
				else if (rotation >= 360)
				{
					rotation -= 360;
				}
				
				if (playerRotation < 0)
				{
					playerRotation += 360;
				}
				else if (playerRotation >= 360)
				{
					playerRotation -= 360;
				}
				
				// Both angles are shifted once by 360 into the 0 to 360 range before subtracting.
				// Example: clone 30 and player 350 give offset -320, so the clone stays at 30
				// while the player stays at 350.
				degreeOffset = rotation - playerRotation;
			}
			else
			{
				playerRbody = null;
			}
		}
	}
}
