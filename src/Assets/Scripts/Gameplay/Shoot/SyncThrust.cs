/*
 * Mirrors other players' thrust onto this player: their start and stop events call ForceThrust and
 * ForceStopThrust on its own PlayerThrust. By default it follows every PlayerThrust found under
 * Players in Awake except its own. With ThrustOverride set it follows only that one, including its
 * forced start and stop events. isActive guards the wiring and makes the handlers do nothing while
 * inactive.
 */
using UnityEngine;

public class SyncThrust : MonoBehaviour
{
	private PlayerThrust[] thrustScripts;
	private PlayerThrust thrustScript;
	private TimedRespawn timedRespawn;
	private PlayerThrust thrustOverride = null;
	private bool isActive = false;

	public PlayerThrust ThrustOverride {
		set {
			if(thrustOverride != null)
			{
				UnregisterThrustOverride();
			}

			thrustOverride = value;
			
			if(thrustOverride != null)
			{
				RegisterThrustOverride();
				UnregisterThrustScripts();
			}
			else
			{
				RegisterThrustScripts();
			}
		}
	}
	
	private void Awake()
	{
		GameObject players = GameObject.Find("Players");
		if(players != null)
		{
			// The array includes this player's own PlayerThrust, which the loops below skip. It
			// stays null if no Players object exists.
			thrustScripts = players.transform.GetComponentsInChildren<PlayerThrust>();
		}
		thrustScript = GetComponent<PlayerThrust>();
		timedRespawn = GetComponent<TimedRespawn>();
	}

	private void OnEnable()
	{
		Activate();
	}

	private void OnDisable()
	{
		Deactivate();
	}

	private void StartThrust()
	{
		if(isActive)
		{
			thrustScript.ForceThrust();
		}
	}

	private void StopThrust()
	{
		if(isActive)
		{
			thrustScript.ForceStopThrust();
		}
	}

	/// <summary>
	/// Works in two directions. With an override, this player catches up to the override's thrust.
	/// Otherwise this player's thrust is pushed onto every other active player that is not a ghost.
	/// </summary>
	public void ResyncThrust()
	{
		if(thrustOverride != null)
		{
			if(thrustOverride.IsThrusting && !thrustScript.IsThrusting)
			{
				thrustScript.ForceThrust();
			}
		}
		else
		{
			for(int i = 0; i < thrustScripts.Length; i++)
			{
				if(thrustScripts[i] == thrustScript)
				{
					continue;
				}

				// Each PlayerThrust in the list must also carry a PlayerGhost.
				if(thrustScripts[i].GetComponent<PlayerGhost>().IsActive)
				{
					continue;
				}

				if(thrustScripts[i].gameObject.activeInHierarchy && thrustScript.IsThrusting)
				{
					thrustScripts[i].ForceThrust();
				}
			}
		}
	}
	
	private void RegisterThrustScripts()
	{
		if(thrustScripts != null)
		{
			for(int i = 0; i < thrustScripts.Length; i++)
			{
				if(thrustScripts[i] == thrustScript)
				{
					continue;
				}

				// Only the non-forced events are followed here, so a forced thrust on one player
				// is not passed on to the others.
				thrustScripts[i].OnThrustStart += StartThrust;
				thrustScripts[i].OnThrustStop += StopThrust;
			}
		}
	}
	
	private void UnregisterThrustScripts()
	{
		if(thrustScripts != null)
		{
			for(int i = 0; i < thrustScripts.Length; i++)
			{
				if(thrustScripts[i] == thrustScript)
				{
					continue;
				}

				thrustScripts[i].OnThrustStart -= StartThrust;
				thrustScripts[i].OnThrustStop -= StopThrust;
			}
		}
	}
	
	private void RegisterThrustOverride()
	{
		thrustOverride.OnThrustStart += StartThrust;
		thrustOverride.OnForcedThrustStart += StartThrust;
		thrustOverride.OnThrustStop += StopThrust;
		thrustOverride.OnForcedThrustStop += StopThrust;
	}
	
	private void UnregisterThrustOverride()
	{
		thrustOverride.OnThrustStart -= StartThrust;
		thrustOverride.OnForcedThrustStart -= StartThrust;
		thrustOverride.OnThrustStop -= StopThrust;
		thrustOverride.OnForcedThrustStop -= StopThrust;
	}
	
	public void Activate()
	{
		if(!isActive)
		{
			if(thrustOverride != null)
			{
				RegisterThrustOverride();
			}
			else if(thrustScripts != null)
			{
				RegisterThrustScripts();
			}

			isActive = true;
		}
	}
	
	public void Deactivate()
	{
		if(isActive)
		{
			if(thrustOverride != null)
			{
				UnregisterThrustOverride();
			}
			else
			{
				UnregisterThrustScripts();
			}
			
			isActive = false;
		}
	}
}
