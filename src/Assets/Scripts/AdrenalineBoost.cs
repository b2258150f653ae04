/*
 * Gives this player a speed boost and shows an adrenaline flare whenever this player fires. It
 * also does so when another player under "Players" fires, if that player was active when this
 * component was enabled. Boost pops the flare in, hands the boost speed to PlayerThrust and
 * activates ShotCharge. When PlayerThrust raises OnBoostStop, the flare shrinks and is deactivated
 * once its Scale tween reports finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdrenalineBoost : MonoBehaviour {
	// Boost speed gotten from tweaking other hover engine values until they felt right
	[SerializeField] private float boostSpeed = 1500f;
	[SerializeField] private float hideFlareDelay = 0.16f;
	private GameObject flare;
	private ShootBullet shootScript;
	private PlayerThrust thrustScript;
    private List<ShootBullet> shootScripts;
	private Scale scaleScript;

	void Awake() {		
		shootScript = GetComponent<ShootBullet>();
		thrustScript = GetComponent<PlayerThrust>();
        // Every ShootBullet under "Players" except this object's own, which is subscribed
        // separately.
        shootScripts = FindHelper.FindComponentsInGameObjectAsList<ShootBullet>("Players");
        if(shootScripts != null) shootScripts.Remove(shootScript);
		flare = FindHelper.FindChildAsGameObject(transform, "AdrenalineShotFlare");
		scaleScript = flare.GetComponent<Scale>();
	}

	void OnEnable() {
		RegisterShootScripts();
		thrustScript.OnBoostStop += QueueFlareHide;
	}

	void OnDisable() {
		UnregisterShootScripts();
		thrustScript.OnBoostStop -= QueueFlareHide;
	}

	void RegisterShootScripts() {
        if(shootScripts != null ){
            // Players inactive in the hierarchy at enable time are skipped, so their shots will
            // not boost this object until it is enabled again.
            for(int i = 0; i < shootScripts.Count; i++)
                if(shootScripts[i].gameObject.activeInHierarchy)
                    shootScripts[i].OnShoot += Boost;
        }
            
		if (shootScript != null) {
			shootScript.OnShoot += Boost;
		}     
    }
	
    void UnregisterShootScripts() {
        if(shootScripts != null){
            // Removal runs over every script, including ones skipped at registration; removing a
            // handler that was never added leaves the event unchanged.
            for(int i = 0; i < shootScripts.Count; i++)
                shootScripts[i].OnShoot -= Boost;
        }
            
		if (shootScript != null) {
			shootScript.OnShoot -= Boost;
		}		
	}

	void Boost() {
		// No boost while this object's mesh is hidden.
		if (GetComponent<MeshRenderer>().enabled) {
			flare.SetActive(true);
			scaleScript.EaseType = Interpolate.EaseType.EaseOutBack;
			scaleScript.TargetScale = Vector2.one;
		    scaleScript.Activate();
			thrustScript.AdrenalineBoostSpeed = boostSpeed;
			GetComponent<ShotCharge>().Activate();
		}
	}

	private void QueueFlareHide() {
		scaleScript.EaseType = Interpolate.EaseType.EaseInCirc;
		scaleScript.TargetScale = Vector2.zero;
		scaleScript.Activate();
		// HideFlare unsubscribes itself, so the flare is deactivated once per shrink.
		scaleScript.OnScaleFinish += HideFlare;
	}

	IEnumerator HideFlareAfterDelay() {
		float elapsed = 0f;
		
		while (elapsed < hideFlareDelay) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		HideFlare();
	}

	private void HideFlare() {
		scaleScript.OnScaleFinish -= HideFlare;
		flare.SetActive(false);
	}
}
