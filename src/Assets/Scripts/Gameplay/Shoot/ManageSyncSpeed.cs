/*
 * Awake gathers every PlayerThrust under "Players". Activate, run from OnEnable or by callers,
 * subscribes to this ship's forced-thrust events, the override's silent-speed changes, and death,
 * clear or fall, which stop the sync. While forced, every event recomputes the speed with
 * SyncSpeed and writes it to SilentThrustSpeed. A result of 0 ends the forced state. TrackMaxSpeed
 * times each stretch at maxSyncSpeed for the achievement manager.
 */
using UnityEngine;

// Sync thrust: SyncThrust forces this ship to thrust while others thrust (PlayerThrust.ForceThrust);
// this gives the forced thrust its strength: the more ships thrusting, the faster everyone goes.
public class ManageSyncSpeed : MonoBehaviour
{
	/// <summary>
	/// Per number of other ships thrusting: 1 gives 1112.25, 2 gives 2224.5, and 3 would give
	/// 3336.75 but is capped at 2976.
	/// </summary>
	[SerializeField] private float minSyncSpeed = 1112.25f;
	[SerializeField] private float syncSpeedIncrement = 1112.25f;
	[SerializeField] private float maxSyncSpeed = 2976f;

	private PlayerThrust[] thrustScripts;
	private PlayerThrust thrustScript;
	/// <summary>
	/// When set, the speed follows this ship instead of counting thrusting ships.
	/// </summary>
	private PlayerThrust thrustOverride = null;
	private PlayerDeath playerDeath;
	private FallIntoHole holeFall;
	/// <summary>
	/// Guards Activate and Deactivate against subscribing or unsubscribing twice.
	/// </summary>
	private bool isActive = false;
	private bool isForced = false;
	private bool atMaxSpeed = false;
	/// <summary>
	/// Time.time when the speed first reached maxSyncSpeed in the current stretch.
	/// </summary>
	private float maxSpeedStartTime;

	public PlayerThrust ThrustOverride {
		set {
			// Handlers are only attached while active, so only then is the old override detached.
			if(isActive && thrustOverride != null)
			{
				thrustOverride.OnSilentThrustSpeedChanged -= HandleOverrideSpeedChanged;
			}

			thrustOverride = value;

			if(isActive && thrustOverride != null)
			{
				thrustOverride.OnSilentThrustSpeedChanged += HandleOverrideSpeedChanged;
			}
		}
	}

	private void Awake()
	{
		GameObject players = GameObject.Find("Players");
		if(players != null)
		{
			// Stays null without a "Players" object; SyncSpeed then counts no one.
			thrustScripts = players.transform.GetComponentsInChildren<PlayerThrust>();
		}
		thrustScript = GetComponent<PlayerThrust>();
		playerDeath = GetComponent<PlayerDeath>();
		holeFall = GetComponent<FallIntoHole>();
	}

	private void OnEnable()
	{
		Activate();
	}

	private void OnDisable()
	{
		Deactivate();
	}

	public void Activate()
	{
		if(!isActive)
		{
			thrustScript.OnForcedThrustStart += HandleForcedThrustStart;
			thrustScript.OnForcedThrustStop += HandleForcedThrustStop;

			if(thrustOverride != null)
			{
				thrustOverride.OnSilentThrustSpeedChanged += HandleOverrideSpeedChanged;
			}

			if(playerDeath != null)
			{
				playerDeath.OnPlayerDeath += StopSyncSpeed;
				playerDeath.OnPlayerClear += StopSyncSpeed;
			}

			if(holeFall != null)
			{
				holeFall.OnFallStart += StopSyncSpeed;
			}

			isActive = true;
		}
	}

	public void Deactivate()
	{
		if(isActive)
		{
			thrustScript.OnForcedThrustStart -= HandleForcedThrustStart;
			thrustScript.OnForcedThrustStop -= HandleForcedThrustStop;

			if(thrustOverride != null)
			{
				thrustOverride.OnSilentThrustSpeedChanged -= HandleOverrideSpeedChanged;
			}

			if(playerDeath != null)
			{
				playerDeath.OnPlayerDeath -= StopSyncSpeed;
				playerDeath.OnPlayerClear -= StopSyncSpeed;
			}

			if(holeFall != null)
			{
				holeFall.OnFallStart -= StopSyncSpeed;
			}

			// Zeroes any forced speed and closes an open max-speed stretch before handlers go
			// away.
			StopSyncSpeed();
			isActive = false;
		}
	}

	// Picks up a thrust that was already going on when we started following it (clones hatching)
	public void ResyncThrust()
	{
		if(!isActive)
		{
			return;
		}

		// Forces a thrust only when not already forced and the override is moving on silent speed
		// alone.
		if(!isForced && thrustOverride != null && !thrustOverride.IsThrusting && thrustOverride.SilentThrustSpeed > 0)
		{
			// SyncThrust only resyncs on the override's own thrust, not on its forced one
			thrustScript.ForceThrust();
		}
		else
		{
			RefreshSpeed();
		}
	}

	private void HandleForcedThrustStart()
	{
		isForced = true;
		RefreshSpeed();
	}

	private void HandleForcedThrustStop()
	{
		// PlayerThrust.ForceStopThrust has just zeroed the speed; others may still be thrusting
		RefreshSpeed();
	}

	private void HandleOverrideSpeedChanged()
	{
		RefreshSpeed();
	}

	private void RefreshSpeed()
	{
		// A ship that is not being forced keeps its own speed.
		if(!isForced)
		{
			return;
		}

		float speed = SyncSpeed();
		// Nobody else thrusting ends the forced state with speed 0.
		if(speed <= 0)
		{
			isForced = false;
			speed = 0;
		}

		thrustScript.SilentThrustSpeed = speed;
		TrackMaxSpeed(speed);
	}

	private void StopSyncSpeed()
	{
		if(isForced)
		{
			isForced = false;
			thrustScript.SilentThrustSpeed = 0;
		}
		// Called even when not forced, so a max-speed stretch is always closed.
		TrackMaxSpeed(0);
	}

	private float SyncSpeed()
	{
		// An owner thrusting on its own gives the top speed; otherwise the clone copies the
		// owner's silent speed.
		if(thrustOverride != null)
		{
			// a clone goes as fast as its owner
			return thrustOverride.IsThrusting ? maxSyncSpeed : thrustOverride.SilentThrustSpeed;
		}

		int numThrusting = 0;
		if(thrustScripts != null)
		{
			for(int i = 0; i < thrustScripts.Length; i++)
			{
				// Counts other, active ships only.
				if(thrustScripts[i] != thrustScript && thrustScripts[i].gameObject.activeInHierarchy && thrustScripts[i].IsThrusting)
				{
					numThrusting++;
				}
			}
		}

		if(numThrusting == 0)
		{
			return 0;
		}

		return Mathf.Min(minSyncSpeed + syncSpeedIncrement * (numThrusting - 1), maxSyncSpeed);
	}

	private void TrackMaxSpeed(float speed)
	{
		// Reaching the cap starts timing; dropping below it reports the elapsed time once.
		if(speed >= maxSyncSpeed && !atMaxSpeed)
		{
			atMaxSpeed = true;
			maxSpeedStartTime = Time.time;
		}
		else if(speed < maxSyncSpeed && atMaxSpeed)
		{
			atMaxSpeed = false;
			// Only ships with PlayerData report the stretch.
			if(GetComponent<PlayerData>() != null)
			{
				Singleton<AchievementManager>.Instance.OnMaxSpeedSyncThrustStopped(Time.time - maxSpeedStartTime);
			}
		}
	}
}
