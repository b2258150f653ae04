/*
 * Forced thrust start shows the marker. Forced thrust stop keeps it only while the sync source
 * still thrusts, and disabling hides it. The source is the override when one is set, otherwise any
 * other active ship under "Players" that is thrusting on its own.
 */
using UnityEngine;

// Sync thrust: lights the "SyncMarker" on the ship's thrust flame while the ship is being
// thrust along by someone else (a clone: by its owner).
public class ShowSyncMarker : MonoBehaviour
{
	private PlayerThrust[] thrustScripts;
	private PlayerThrust thrustScript;
	private PlayerThrust thrustOverride = null;
	private GameObject syncMarker;

	// (sic) spelled as CloneShip sets it
	public PlayerThrust ThurstOverride {
		set { thrustOverride = value; }
	}

	private void Awake()
	{
		GameObject players = GameObject.Find("Players");
		if(players != null)
		{
			thrustScripts = players.transform.GetComponentsInChildren<PlayerThrust>();
		}
		thrustScript = GetComponent<PlayerThrust>();

		// Without a ThrustEffect child holding "SyncMarker", ShowMarker does nothing.
		ThrustEffect thrustEffect = GetComponentInChildren<ThrustEffect>();
		if(thrustEffect != null)
		{
			Transform marker = thrustEffect.transform.FindChild("SyncMarker");
			if(marker != null)
			{
				syncMarker = marker.gameObject;
			}
		}
	}

	private void OnEnable()
	{
		thrustScript.OnForcedThrustStart += HandleForcedThrustStart;
		thrustScript.OnForcedThrustStop += HandleForcedThrustStop;
	}

	private void OnDisable()
	{
		thrustScript.OnForcedThrustStart -= HandleForcedThrustStart;
		thrustScript.OnForcedThrustStop -= HandleForcedThrustStop;

		ShowMarker(false);
	}

	private void HandleForcedThrustStart()
	{
		ShowMarker(true);
	}

	private void HandleForcedThrustStop()
	{
		// The forced thrust can stop while another source still drives this ship.
		ShowMarker(IsSyncSourceThrusting());
	}

	private bool IsSyncSourceThrusting()
	{
		if(thrustOverride != null)
		{
			// An override counts as a source while thrusting itself or while it has silent speed.
			return thrustOverride.IsThrusting || thrustOverride.SilentThrustSpeed > 0;
		}

		if(thrustScripts != null)
		{
			for(int i = 0; i < thrustScripts.Length; i++)
			{
				// Skips this ship and inactive ones, like ManageSyncSpeed's count.
				if(thrustScripts[i] != thrustScript && thrustScripts[i].gameObject.activeInHierarchy && thrustScripts[i].IsThrusting)
				{
					return true;
				}
			}
		}

		return false;
	}

	private void ShowMarker(bool show)
	{
		if(syncMarker != null)
		{
			syncMarker.SetActive(show);
		}
	}
}
