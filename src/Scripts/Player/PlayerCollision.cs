/*
 * Sorts this player's physics contacts and trigger overlaps by the tag of the other object. Some
 * cases are passed on as delegate events (obstacle, player, dummy, bullet, clone and clone-egg
 * hits), and others are acted on directly by calling into the other components: killing the
 * player, teleporting it, claiming zap pads, applying gravity wells and sticky lines, and counting
 * stats. Each event field is checked for null before it is raised, so having no subscribers is
 * fine. Hole captures happen both on collision enter and on trigger stay, and
 * FallIntoHole.TargetHole latches the first capture so stats are counted once per fall.
 */
using UnityEngine;

public class PlayerCollision : MonoBehaviour 
{
	#region DELEGATES
	public delegate void PlayerCollisionAction (Collision2D collision);
	public delegate void GenericPlayerCollisionAction ();
	public delegate void VaguePlayerCollisionAction ();		// called any time the player gets hit, whatever the case
	public delegate void PlayerCollisionGameObjectAction (GameObject go);
	
	/// <summary>
	/// These are public delegate fields, so subscribers use += and -=, and only the first matching
	/// tag branch in a handler raises any of them.
	/// </summary>
	public PlayerCollisionAction OnObstacleHit;
	public PlayerCollisionAction OnObstacleStay;
	public PlayerCollisionAction OnReflection;
	public PlayerCollisionAction OnPlayerCollision;
	public PlayerCollisionAction OnCloneEggHit;
	public GenericPlayerCollisionAction OnCloneHit;
	public VaguePlayerCollisionAction OnPlayerHit;
	public PlayerCollisionGameObjectAction OnBulletHit;
	#endregion
	
	#region COLLISION HANDLERS
	public void OnCollisionEnter2D (Collision2D c)
	{
		GameObject cObject = c.collider.gameObject;

		if (cObject.CompareTag("BulletGuard") || cObject.CompareTag("Mover"))
		{
			if (OnObstacleHit != null)
			{
				OnObstacleHit(c);
			}
		}
		else if (cObject.CompareTag("Player"))
		{
			if (OnPlayerCollision != null)
			{
				OnPlayerCollision(c);
			}
			if (OnPlayerHit != null)
			{
				OnPlayerHit();
			}
		}
		else if (cObject.CompareTag("Bullet"))
		{
			BulletCollision cObjectBulletCollision = cObject.GetComponent<BulletCollision>();
			Bullet cBullet = cObjectBulletCollision.Bullet;
			// A player's own bullets never hit it, and a player whose first MeshRenderer in its
			// hierarchy is disabled is skipped as well.
			if (gameObject != cBullet.Player)
			{
				if (gameObject.GetComponentInChildren<MeshRenderer>().enabled)
				{
					// The order is: this player's OnBulletHit, then the bullet's own OnPlayerHit,
					// then the bullet is destroyed.
					if (OnBulletHit != null) { OnBulletHit(cBullet.gameObject); }
					if (cObjectBulletCollision.OnPlayerHit != null) { cObjectBulletCollision.OnPlayerHit(gameObject); }
					cObjectBulletCollision.DestroyBullet(null);
				}
			}
		}
		else if (cObject.CompareTag("Betty"))
		{
			// Touching an object tagged Betty kills the player outright, with no stat counted
			// here.
			GetComponentInChildren<PlayerDeath>().Kill();
		}
		else if (cObject.CompareTag("Hole"))
		{
			Vector2 direction = (Vector2)(cObject.transform.position - transform.position);
			
			// we determine which hole to connect to by finding one we're in
			if (GetComponentInChildren<FallIntoHole>().TargetHole == null && cObject.GetComponentInParent<Hole>().IsActive)
			{
				GameObject indirectKiller = GetComponentInChildren<CheckForIndirectKill>().HitBy;
				GameObject directKiller = cObject.GetComponentInParent<Hole>().HitBy;
				
				// Credit goes first to whoever last hit the hole, then to the player's indirect
				// killer, and a fall with neither counts as a Crash for this player alone.
				if (directKiller != null)
				{
					Singleton<StatTracker>.Instance.IncrementStat(GetComponentInChildren<PlayerData>().PlayerID, "Defeats");
					Singleton<StatTracker>.Instance.IncrementStat(directKiller.GetComponentInChildren<PlayerData>().PlayerID, "Wallops");
				}
				else if (indirectKiller != null)
				{
					Singleton<StatTracker>.Instance.IncrementStat(GetComponentInChildren<PlayerData>().PlayerID, "Defeats");
					Singleton<StatTracker>.Instance.IncrementStat(indirectKiller.GetComponentInChildren<PlayerData>().PlayerID, "Wallops");
				}
				else
				{
					Singleton<StatTracker>.Instance.IncrementStat(GetComponentInChildren<PlayerData>().PlayerID, "Crashes");
				}
				
				// Input and motion are stopped before the target hole is set, so the player no
				// longer drifts or steers during the fall.
				GetComponentInChildren<PlayerInput>().enabled = false;
				GetComponentInChildren<PlayerThrust>().Velocity = Vector2.zero;
				GetComponentInChildren<PlayerThrust>().Accleration = Vector2.zero;
				GetComponentInChildren<FallIntoHole>().TargetHole = cObject;
			}
		}
		else if (cObject.CompareTag("Dummy"))
		{
			GameObject player = cObject.GetComponent<DummyCollision>().PlayerObject;
			// A player's own dummy is ignored; any other dummy raises the same pair of events as
			// touching that player directly.
			if (player != gameObject)
			{
				if (OnPlayerCollision != null)
				{
					OnPlayerCollision(c);
				}
				if (OnPlayerHit != null)
				{
					OnPlayerHit();
				}
			}
		}
		else if (cObject.CompareTag("Clone"))
		{
			if(OnCloneHit != null) { OnCloneHit(); }
		}
		else if (cObject.CompareTag("CloneEgg"))
		{
			if(OnCloneEggHit != null) { OnCloneEggHit(c); }
		}
	}
	
	public void OnCollisionStay2D (Collision2D c)
	{
		GameObject cObject = c.collider.gameObject;

		// While contact lasts, only obstacles and bullets are handled again; player and hole
		// contacts are handled on entry only.
		if (cObject.CompareTag("BulletGuard") || cObject.CompareTag("Mover"))
		{
			if (OnObstacleStay != null)
			{
				OnObstacleStay(c);
			}
		}
		else if (cObject.CompareTag("Bullet"))
		{
			BulletCollision cObjectBulletCollision = cObject.GetComponent<BulletCollision>();
			Bullet cBullet = cObjectBulletCollision.Bullet;
			if (gameObject != cBullet.Player)
			{
				if (gameObject.GetComponentInChildren<MeshRenderer>().enabled)
				{
					if (OnBulletHit != null) { OnBulletHit(cBullet.gameObject); }
					if (cObjectBulletCollision.OnPlayerHit != null) { cObjectBulletCollision.OnPlayerHit(gameObject); }
					cObjectBulletCollision.DestroyBullet(null);
				}
			}
		}
	}
	#endregion

	#region TRIGGER HANDLERS
	public void OnTriggerEnter2D (Collider2D c)
	{
		GameObject cObject = c.gameObject;

		if (cObject.CompareTag("GravityWell"))
		{
			// Entering a well points the gravity pull at the well's hole and, if ConstantFade is
			// running, starts its gradual deactivation; leaving the well undoes both.
			GetComponentInChildren<PlayerGravityPull>().TargetHole = cObject.GetComponentInParent<Hole>();
			if (GetComponentInChildren<ConstantFade>().enabled)
			{
				GetComponentInChildren<ConstantFade>().GradualDeactivate();
			}
		}
		else if (cObject.CompareTag("ZapPad"))
		{
			ZapPad zp = cObject.GetComponent<ZapPad>();
			zp.Claim(gameObject);
		}
		else if (cObject.CompareTag("LightPit"))
		{
			// The zap pad's controlling player gets a wallop for killing someone else, or a crash
			// for falling into its own pit, and the victim always gets a Defeat.
			GameObject zapperPlayer = cObject.GetComponentInParent<ZapPad>().ControllingPlayer;
			if (zapperPlayer != gameObject)
			{
				zapperPlayer.GetComponent<ZapPadWallopCounter>().AddWallop();
			}
			else
			{
				zapperPlayer.GetComponent<ZapPadWallopCounter>().AddCrash();
			}
			
			GetComponentInChildren<PlayerDeath>().Kill();
			Singleton<StatTracker>.Instance.IncrementStat(GetComponentInChildren<PlayerData>().PlayerID, "Defeats");
		}
		else if (cObject.CompareTag("Telepad"))
		{
			// Telepad pairs with the TelepadExit branch on exit, which removes the player from the
			// telepad's received list.
			cObject.GetComponentInParent<Telepad>().Teleport(gameObject);
		}
		else if (cObject.CompareTag("StickyLine"))
		{
			GetComponentInChildren<PlayerThrust>().EnterStickyLine(cObject.GetComponentInParent<StickyLineDot>());
		}
		else if (cObject.CompareTag("PlayerDetector"))
		{
			cObject.GetComponentInParent<ReflectorWall>().AddPlayer(gameObject);
		}
	}
	
	public void OnTriggerStay2D (Collider2D c)
	{
		GameObject cObject = c.gameObject;
		if (cObject.CompareTag("Hole"))
		{
			// This is the same capture as in OnCollisionEnter2D, but it also stops thrust and
			// rotation through SendMessage before the hole is set.
			Vector2 direction = (Vector2)(cObject.transform.position - transform.position);
			
			// we determine which hole to connect to by finding one we're in
			if (GetComponentInChildren<FallIntoHole>().TargetHole == null && cObject.GetComponentInParent<Hole>().IsActive)
			{
				GameObject indirectKiller = GetComponentInChildren<CheckForIndirectKill>().HitBy;
				GameObject directKiller = cObject.GetComponentInParent<Hole>().HitBy;

				if (directKiller != null)
				{
					Singleton<StatTracker>.Instance.IncrementStat(GetComponentInChildren<PlayerData>().PlayerID, "Defeats");
					Singleton<StatTracker>.Instance.IncrementStat(directKiller.GetComponentInChildren<PlayerData>().PlayerID, "Wallops");
				}
				else if (indirectKiller != null)
				{
					Singleton<StatTracker>.Instance.IncrementStat(GetComponentInChildren<PlayerData>().PlayerID, "Defeats");
					Singleton<StatTracker>.Instance.IncrementStat(indirectKiller.GetComponentInChildren<PlayerData>().PlayerID, "Wallops");
				}
				else
				{
					Singleton<StatTracker>.Instance.IncrementStat(GetComponentInChildren<PlayerData>().PlayerID, "Crashes");
				}
				
				GetComponentInChildren<PlayerInput>().enabled = false;
				GetComponentInChildren<PlayerThrust>().SendMessage("StopThrust", false);
				GetComponentInChildren<PlayerThrust>().Velocity = Vector2.zero;
				GetComponentInChildren<PlayerThrust>().Accleration = Vector2.zero;
				GetComponentInChildren<PlayerRotate>().SendMessage("StopRotation");
				GetComponentInChildren<FallIntoHole>().TargetHole = cObject;
			}
		}
		else if (cObject.CompareTag("LightPit"))
		{
			// The same branch runs in OnTriggerEnter2D, and here it runs again on every physics
			// step the player remains inside the pit.
			GameObject zapperPlayer = cObject.GetComponentInParent<ZapPad>().ControllingPlayer;
			if (zapperPlayer != gameObject)
			{
				zapperPlayer.GetComponent<ZapPadWallopCounter>().AddWallop();
			}
			else
			{
				zapperPlayer.GetComponent<ZapPadWallopCounter>().AddCrash();
			}
			
			GetComponentInChildren<PlayerDeath>().Kill();
			Singleton<StatTracker>.Instance.IncrementStat(GetComponentInChildren<PlayerData>().PlayerID, "Defeats");
		}
	}
	
	public void OnTriggerExit2D (Collider2D c)
	{
		GameObject cObject = c.gameObject;

		if (cObject.CompareTag("GravityWell"))
		{
			GetComponentInChildren<PlayerGravityPull>().TargetHole = null;
			if (GetComponentInChildren<ConstantFade>().enabled)
			{
				// Leaving a gravity well re-activates ConstantFade if it is still enabled.
				GetComponentInChildren<ConstantFade>().Activate();
			}
		}
		else if (cObject.CompareTag("TelepadExit"))
		{
			cObject.GetComponentInParent<Telepad>().RemoveFromReceivedList(gameObject);
		}
		else if (cObject.CompareTag("StickyLine"))
		{
			GetComponentInChildren<PlayerThrust>().ExitStickyLine(cObject.GetComponentInParent<StickyLineDot>());
		}
		else if (cObject.CompareTag("PlayerDetector"))
		{
			cObject.GetComponentInParent<ReflectorWall>().RemovePlayer(gameObject);
		}
	}
	#endregion
}
