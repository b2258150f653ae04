/*
 * Delays growth after shooting. The first shot arms the timer, and after growthDelay seconds of
 * unpaused time it fires OnGrowthTimerComplete once and disarms. Shots while armed do not restart
 * it, so Grow's accumulated target is applied in one animation. Shooter subscriptions follow
 * enable, disable and player drop-ins.
 */
using UnityEngine;

public class GrowthTimer : MonoBehaviour {

	private float elapsed;
	private float growthDelay = 1f;
	private bool isActive;
	private ShootBullet[] shootScripts;

	public delegate void GrowthTimerAction();
	public GrowthTimerAction OnGrowthTimerComplete;

	private void Awake() {
		GameObject players = GameObject.Find("Players");
		if (players != null) {
			shootScripts = players.GetComponentsInChildren<ShootBullet>();
		}
	}

	private void Start() {
		elapsed = 0.0f;
		isActive = false;
	}

	private void OnEnable() {
		elapsed = 0;
		isActive = false;
		// No subscriptions are made while the object is inactive in the hierarchy.
		if (!gameObject.activeInHierarchy) {
			return;
		}

		for (int i = 0; i < shootScripts.Length; i++) {
			shootScripts[i].OnShoot += Activate;
			shootScripts[i].OnSyncMasterShoot += Activate;
		}

		GameObject game = GameObject.Find("Game");
		if (game != null) {
			PlayerDropIn drops = game.GetComponent<PlayerDropIn>();
			if (drops != null) {
				drops.OnPlayerDropIn += RefreshShootScripts;
			}
		}
	}

	private void OnDisable() {
		for (int i = 0; i < shootScripts.Length; i++) {
			shootScripts[i].OnShoot -= Activate;
			shootScripts[i].OnSyncMasterShoot -= Activate;
		}

		GameObject game = GameObject.Find("Game");
		if (game != null) {
			PlayerDropIn drops = game.GetComponent<PlayerDropIn>();
			if (drops != null) {
				drops.OnPlayerDropIn -= RefreshShootScripts;
			}
		}
	}

	/// <summary>
	/// Detaches from the old shooter array before fetching the current one, so each shooter
	/// triggers Activate once.
	/// </summary>
	private void RefreshShootScripts() {
		GameObject players = GameObject.Find("Players");

		if (players != null) {

			for (int i = 0; i < shootScripts.Length; i++) {
				shootScripts[i].OnShoot -= Activate;
				shootScripts[i].OnSyncMasterShoot -= Activate;
			}
			shootScripts = null;

			shootScripts = players.GetComponentsInChildren<ShootBullet>();

			for (int i = 0; i < shootScripts.Length; i++) {
				shootScripts[i].OnShoot += Activate;
				shootScripts[i].OnSyncMasterShoot += Activate;
			}

		}
	}

	private void Update() {
		if (Singleton<PauseManager>.Instance.Paused) {
			return;
		}

		// Time only counts while armed and unpaused; with the default 1 second delay, it fires on
		// the first frame whose summed deltaTime reaches 1.
		if (isActive) {
			elapsed += Time.deltaTime;

			if (elapsed >= growthDelay) {
				if (OnGrowthTimerComplete != null) {
					OnGrowthTimerComplete();
				}
				isActive = false;
			}
		}
	}

	private void Activate() {
		// do not reset the timer if it's still in progress of a grow.
		if (!isActive) {
			elapsed = 0.0f;
			isActive = true;
		}
	}

	/// <summary>
	/// Disarms the timer and restores the default one-second delay.
	/// </summary>
	public void Reset() {
		elapsed = 0.0f;
		isActive = false;
		growthDelay = 1f;
	}
}
