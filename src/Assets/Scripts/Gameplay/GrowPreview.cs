/*
 * Drives a second Scale component that previews where the growing sprite is headed. Setting
 * TargetScale retargets and restarts its animation, and SetToGrow restores the duration and easing
 * captured in Awake after SetToShrink changed them.
 */
using UnityEngine;

public class GrowPreview : MonoBehaviour {

	private Scale scaleScript;
	private float scaleDuration;
	private Interpolate.EaseType scaleEase;

	private void Awake() {
		scaleScript = GetComponent<Scale>();

		scaleDuration = scaleScript.duration;
		scaleEase = scaleScript.EaseType;
	}

	public Vector2 TargetScale {
		set {
			scaleScript.TargetScale = value;
			scaleScript.Activate();
		}
	}

	public void SetToShrink(float duration) {
		scaleScript.duration = duration;
		scaleScript.easeType = Interpolate.EaseType.EaseOutQuart;
	}

	public void SetToGrow() {
		scaleScript.EaseType = Interpolate.EaseType.EaseOutCirc;
		scaleScript.duration = scaleDuration;
		scaleScript.easeType = scaleEase;
	}

	public void Deactivate() {
		scaleScript.Deactivate();
	}
}
