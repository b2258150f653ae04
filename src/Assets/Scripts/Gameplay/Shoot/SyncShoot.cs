/*
 * Makes this player fire a copy whenever another player shoots, by calling ForceShot on its own
 * ShootBullet. By default it listens to OnShotStarted of every other ShootBullet found under
 * Players in Awake. Once ShootOverride is set, it listens only to that script's OnShoot and
 * OnSyncMasterShoot. isActive keeps Activate and Deactivate from wiring twice and makes Shoot do
 * nothing while inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class SyncShoot : MonoBehaviour
{
	private List<ShootBullet> shootScripts;
	private ShootBullet shootScript;
	private ShootBullet shootOverride = null;
	private GameObject game;
	private bool isActive = false;

	public ShootBullet ShootOverride {
		set {
			if(shootOverride != null)
			{
				UnregisterShootOverride();
			}

			shootOverride = value;
			
			if(shootOverride != null)
			{
				RegisterShootOverride();
				UnregisterShootScripts();
			}
			else
			{
				RegisterShootScripts();
			}
		}
	}

	private void Awake()
	{
		GameObject players = GameObject.Find("Players");
		shootScript = GetComponent<ShootBullet>();
		shootScripts = new List<ShootBullet>();
		if(players != null)
		{
			ShootBullet[] scripts = players.transform.GetComponentsInChildren<ShootBullet>();
			for(int i = 0; i < scripts.Length; i++)
			{
				// Its own script is left out so that a shot does not trigger itself.
				if(scripts[i] != shootScript)
				{
					shootScripts.Add(scripts[i]);
				}
			}
		}
		game = GameObject.Find("Game");
	}

	private void OnEnable()
	{
		Activate();
		if(game != null)
		{
			PlayerDropIn p = game.GetComponent<PlayerDropIn>();
			if(p != null)
			{
				p.OnPlayerDropIn += Activate;
				// Activate does nothing if already active. ActivateForOtherPlayers also makes the
				// other players copy this player's shots.
				p.OnPlayerDropIn += ActivateForOtherPlayers;
			}
		}
	}

	private void OnDisable()
	{
		Deactivate();
		if(game != null)
		{
			PlayerDropIn p = game.GetComponent<PlayerDropIn>();
			if(p != null)
			{
				p.OnPlayerDropIn -= Activate;
				p.OnPlayerDropIn -= ActivateForOtherPlayers;
			}
		}
	}

	private void RegisterShootScripts()
	{
		if(shootScripts != null)
		{
			for(int i = 0; i < shootScripts.Count; i++)
			{
				if(shootScripts[i].gameObject.activeInHierarchy)
				{
					// Removing before adding keeps a handler from being attached twice when
					// registration runs more than once.
					shootScripts[i].OnShotStarted -= Shoot;
					shootScripts[i].OnShotStarted += Shoot;
				}
			}
		}
	}

	private void UnregisterShootScripts()
	{
		if(shootScripts != null)
		{
			for(int i = 0; i < shootScripts.Count; i++)
			{
				if(shootScripts[i].gameObject.activeInHierarchy)
				{
					shootScripts[i].OnShotStarted -= Shoot;
				}
			}
		}
	}

	private void RegisterShootOverride()
	{
		shootOverride.OnShoot += Shoot;
		shootOverride.OnSyncMasterShoot += Shoot;
	}

	private void UnregisterShootOverride()
	{
		shootOverride.OnShoot -= Shoot;
		shootOverride.OnSyncMasterShoot -= Shoot;
	}

	public void Activate()
	{
		if(!isActive)
		{
			if(shootOverride != null)
			{
				RegisterShootOverride();
			}
			else
			{
				RegisterShootScripts();
			}
			isActive = true;
		}
	}

	public void Deactivate()
	{
		if(isActive)
		{
			if(shootOverride != null)
			{
				UnregisterShootOverride();
			}
			else
			{
				UnregisterShootScripts();
			}
			isActive = false;
		}
	}

	private void ActivateForOtherPlayers()
	{
		for(int i = 0; i < shootScripts.Count; i++)
		{
			if(shootScripts[i].gameObject.activeInHierarchy)
			{
				// Each active other player must carry a SyncShoot, since the result is used
				// without a null check.
				SyncShoot other = shootScripts[i].GetComponent<SyncShoot>();
				shootScript.OnShotStarted -= other.Shoot;
				shootScript.OnShotStarted += other.Shoot;
			}
		}
	}

	public void Shoot()
	{
		if(isActive)
		{
			// ForceShot does not raise OnShotStarted, so a copied shot is not copied back to other
			// players.
			shootScript.ForceShot();
		}
	}
}
