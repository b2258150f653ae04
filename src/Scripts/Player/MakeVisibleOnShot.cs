/*
 * Raises the alpha of this player's sprite and trail when something draws attention to it. When
 * this player shoots, cancels a shot, is knocked back by an obstacle or bullet, or hits a clone or
 * another player, the alpha goes up by the full shooterIncrement and ConstantFade is activated.
 * When any other active player shoots, it goes up by the smaller bystanderIncrement. The list of
 * players' ShootBullet scripts is gathered once in Awake from the "Players" object, and
 * RefreshShootScripts re-subscribes to them when a player drops in.
 */
using UnityEngine;

public class MakeVisibleOnShot : MonoBehaviour 
{
	[SerializeField] float shooterIncrement = 1.0f;
	[SerializeField] float bystanderIncrement = 0.33f;
	tk2dSprite sprite;
	ShootBullet[] shootScripts;
	ShootBullet shootScript;
	GameObject game;

	#region CACHING
	void Awake ()
	{
		GameObject players = GameObject.Find("Players");
		if (players != null)
		{
			// Only ShootBullet scripts that already exist under "Players" in Awake are ever
			// subscribed to.
			shootScripts = players.transform.GetComponentsInChildren<ShootBullet>();
		}
		shootScript = GetComponent<ShootBullet>();
		sprite = GetComponent<tk2dSprite>();
		game = GameObject.Find("Game");
	}
	#endregion

	#region EVENT REGISTRATION
	void OnEnable ()
	{
		if (shootScripts != null)
		{
			// A bystander subscription is made only for players that are active at the moment this
			// component is enabled; players activated later are picked up by RefreshShootScripts.
			for (int i = 0; i < shootScripts.Length; i++)
			{
				if (shootScripts[i] == shootScript)
				{
					shootScript.OnShoot += ShowAsShooter;
					shootScript.OnShotCancel += ShowAsShooter;
				}
				else if (shootScripts[i].gameObject.activeInHierarchy)
				{
					shootScripts[i].OnShoot +=  ShowAsBystander;
				}
			}
		}
		
		if (game != null)
		{
			PlayerDropIn drops = game.GetComponent<PlayerDropIn>();
			if (drops != null)
			{
				drops.OnPlayerDropIn += RefreshShootScripts;
			}
		}

		GetComponentInParent<HandleObstacleHit>().OnKnockback += ShowAsShooter;
		GetComponentInParent<PlayerCollision>().OnCloneHit += ShowAsShooter;
		GetComponentInParent<PlayerCollision>().OnPlayerHit += ShowAsShooter;
		GetComponentInParent<HandleBulletHit>().OnKnockback += HandleBulletKnockback;
	}

	void OnDisable ()
	{
		if (shootScripts != null)
		{
			for (int i = 0; i < shootScripts.Length; i++)
			{
				if (shootScripts[i] == shootScript)
				{
					shootScript.OnShoot -= ShowAsShooter;
					shootScript.OnShotCancel -= ShowAsShooter;
				}
				else if (shootScripts[i].gameObject.activeInHierarchy)
				{
					shootScripts[i].OnShoot -=  ShowAsBystander;
				}
			}
		}
		
		if (game != null)
		{
			PlayerDropIn drops = game.GetComponent<PlayerDropIn>();
			if (drops != null)
			{
				drops.OnPlayerDropIn -= RefreshShootScripts;
			}
		}

		if (GetComponentInParent<HandleObstacleHit>() != null)
		{
			GetComponentInParent<HandleObstacleHit>().OnKnockback -= ShowAsShooter;
		}
		
		if (GetComponentInParent<PlayerCollision>() != null)
		{
			GetComponentInParent<PlayerCollision>().OnCloneHit -= ShowAsShooter;
			GetComponentInParent<PlayerCollision>().OnPlayerHit -= ShowAsShooter;
		}
		GetComponentInParent<HandleBulletHit>().OnKnockback -= HandleBulletKnockback;
	}
	#endregion

	#region HELPER METHODS
	void RefreshShootScripts ()
	{
		for (int i = 0; i < shootScripts.Length; i++)
		{
			if (shootScripts[i] != shootScript)
			{
				// Removing the handler before adding it keeps it attached exactly once, because
				// removing a handler that is not attached does nothing.
				shootScripts[i].OnShoot -= ShowAsBystander;
				shootScripts[i].OnShoot += ShowAsBystander;
			}
		}
	}

	/// <summary>
	/// The knockback force is ignored, because any bullet knockback counts the same as a shot.
	/// </summary>
	void HandleBulletKnockback (Vector2 force)
	{
		ShowAsShooter();
	}

	void ShowAsBystander ()
	{
		IncrementAlpha(bystanderIncrement);
	}

	void ShowAsShooter ()
	{
		GetComponent<ConstantFade>().Activate();
		IncrementAlpha(shooterIncrement);
	}

	/// <summary>
	/// The alpha is clamped to between 0 and 1, so 0.8 + 0.33 = 1.13 becomes 1.0, and a negative
	/// delta cannot push it below 0.
	/// </summary>
	void IncrementAlpha (float delta)
	{
		if (sprite == null)
		{ 
			return;
		}
		
		Color color = sprite.color;
		float alpha = color.a;
		alpha += delta;
		if (alpha > 1.0f)
		{
			alpha = 1.0f;
		}
		else if (alpha < 0.0f)
		{
			alpha = 0.0f;
		}
		color.a = alpha;
		sprite.color = color;

		// The trail is found by the child name "Trail" that ManagePlayerTrail gives it, and its
		// material is set to the same alpha as the sprite.
		var trail = transform.FindChild("Trail");
		if(trail) {
			var t = trail.gameObject;
			var m = t.GetComponent<TrailRenderer>().material;
			Color c= m.GetColor("_Color");
			c.a = alpha;
			m.SetColor("_Color",c);
		}
	}
	#endregion
}
