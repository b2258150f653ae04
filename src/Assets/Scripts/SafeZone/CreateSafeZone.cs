using UnityEngine;

/// <summary>
/// Spawns a pooled safe zone at the player each time that player shoots.
/// </summary>
public class CreateSafeZone : MonoBehaviour {
	private ShootBullet shootScript;
	private SafeZonePool safeZonePool;

	// Use this for initialization
	void Awake () {
		this.shootScript = GetComponent<ShootBullet>();
		this.safeZonePool = FindHelper.FindComponentInGameObject<SafeZonePool>("SafeZoneContainer");
	}

	void OnEnable()
	{
		this.shootScript.OnShoot += SpawnSafeZone;
	}

	void OnDisable()
	{
		this.shootScript.OnShoot -= SpawnSafeZone;
	}

	private void SpawnSafeZone()
	{
		SafeZone safeZone = this.safeZonePool.GetFreeSafeZone();
		// When the pool has no free zone, the shot spawns nothing.
		if (safeZone == null)
			return;
		//Give them a reference to this empty so they can set in and out tracks and destroy themselves when that player is destroyed
		safeZone.Player = transform.parent.gameObject;
		safeZone.Spawn();
	}
}
