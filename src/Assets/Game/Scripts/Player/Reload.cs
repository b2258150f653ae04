/*
 * Times a reload after each shot reported by the sibling ShootBullet component and raises
 * OnReloadComplete when it ends. A sync master shot waits syncShotReload seconds, and every other
 * shot kind waits reloadTime.
 */
using UnityEngine;

public class Reload : MonoBehaviour 
{
	public delegate void ReloadAction();
	public ReloadAction OnReloadComplete;
	
	[SerializeField] private float reloadTime = 0.66f;
	[SerializeField] private float syncShotReload = 1.32f;
	
	private bool isReloading = false;
	private bool isSyncReload = false;
	private float elapsed = 0;
	private float delay;
	
	private void OnEnable()
    {
        GetComponent<ShootBullet>().OnShoot += StartReload;
        GetComponent<ShootBullet>().OnCloneShoot += StartReload;
		GetComponent<ShootBullet>().OnSyncMasterShoot += StartSyncReload;
		GetComponent<ShootBullet>().OnSyncDummyShoot += StartReload;
    }

    private void OnDisable()
    {
        GetComponent<ShootBullet>().OnShoot -= StartReload;
        GetComponent<ShootBullet>().OnCloneShoot -= StartReload;
		GetComponent<ShootBullet>().OnSyncMasterShoot -= StartSyncReload;
		GetComponent<ShootBullet>().OnSyncDummyShoot -= StartReload;
    }

    private void Update() 
	{
        if (Singleton<PauseManager>.Instance.Paused) return;

		// Check to see if the ship is reloading and not paused
		// and update the time elapsed
		if (isReloading) 
		{
			// Dividing by Time.timeScale counts real seconds, so slow motion does not stretch the
			// reload.
			elapsed += Time.deltaTime / Time.timeScale;
			
			// Check to see if we've finished reloading
			if (elapsed >= delay)
			{
				// Fires once per reload, since isReloading is cleared right after.
				if (OnReloadComplete != null) {
					OnReloadComplete();
				}
				
				isReloading = false;
			}
		}
	}
	
	private void StartReload()
	{
		isReloading = true;
		elapsed = 0.0f;
		delay = reloadTime;
	}
	
	private void StartSyncReload()
	{
		StartReload();
		// This is set after StartReload, which would otherwise leave delay at reloadTime.
		delay = syncShotReload;
	}
	
	public float ReloadTime 
	{
		// Returns the delay of the latest reload, which is zero before any shot.
		get { return delay; }
	}
}
