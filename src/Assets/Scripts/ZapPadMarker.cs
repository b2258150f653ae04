/*
 * Zap-pad marker drawn in the player's secondary colour. Show scales it in to 0.66 with an
 * overshoot, and Hide scales it out to zero. It hides itself whenever the parent ShootBullet
 * fires, including a sync-master shot.
 */
using UnityEngine;

public class ZapPadMarker : MonoBehaviour {
	private readonly Vector2 ShowScale = new Vector2(0.66f, 0.66f);

	private tk2dSprite[] xSprites;
	private tk2dSprite[] pipSprites;
	private Scale scaleScript;
	private bool isShown;
	private ShootBullet shootBulletScript;

	void Awake() {
		xSprites = FindHelper.FindComponentsInChildren<tk2dSprite>(transform, "X");
		pipSprites = FindHelper.FindComponentsInChildren<tk2dSprite>(transform, "Pips");
		scaleScript = GetComponent<Scale>();
		MarkerColor = C.PlayerSecondaryColors[GetComponentInParent<PlayerData>().PlayerID];
		shootBulletScript = GetComponentInParent<ShootBullet>();
	}

	void OnEnable() {
		if (shootBulletScript != null) {
			shootBulletScript.OnShoot          += Hide;
			shootBulletScript.OnSyncMasterShoot += Hide;
		}
	}

	void OnDisable() {
		if (shootBulletScript != null) {
			shootBulletScript.OnShoot          -= Hide;
			shootBulletScript.OnSyncMasterShoot -= Hide;
		}
	}

	public void Show() {
		// Stopping the running tween first lets Show cut off a Hide in progress, and Hide does the
		// same for Show.
		scaleScript.Deactivate();
		scaleScript.TargetScale = ShowScale;
		scaleScript.EaseType = Interpolate.EaseType.EaseOutBack;
		scaleScript.Activate();
		// IsShown changes at once, before the tween finishes.
		isShown = true;
	}

	public void Hide() {
		scaleScript.Deactivate();
		scaleScript.TargetScale = Vector2.zero;
		scaleScript.EaseType = Interpolate.EaseType.EaseInBack;
		scaleScript.Activate();
		isShown = false;
	}

	public bool IsShown {
		get { return isShown; }
	}

	public Color MarkerColor {
		set {
			for (int i = 0; i < xSprites.Length; i++) {
				xSprites[i].color = value;
			}

			for (int j = 0; j < pipSprites.Length; j++) {
				pipSprites[j].color = value;
			}
		}
	}
}
