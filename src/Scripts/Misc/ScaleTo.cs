/*
 * Tweens the local x and y scale from whatever it is at enable time to targetScale over duration
 * seconds, using the chosen easing curve and holding still while the game is paused; re-enabling
 * restarts the tween from the current scale.
 */
using UnityEngine;

public class ScaleTo : MonoBehaviour {
	public ScaleAction OnScaleFinished;
	public delegate void ScaleAction();
	
	public float duration = 0.33f;
	public float overshoot = 1.70158f;
	public Interpolate.EaseType easeType;
	public Vector2 targetScale;
	public AudioClip sfx;

	private float elapsed = 0f;
	private EaseParams xParams;
	private EaseParams yParams;
	private Interpolate.Function easingFuntion;

	private bool sfxPlayed = false;

	void OnEnable() {
		elapsed = 0f;
		sfxPlayed = false;

		// The params objects are reused across enables; only their values are refreshed.
		if (xParams == null)
			xParams = new EaseParams();

		xParams.StartValue = transform.localScale.x;
		xParams.EndValue = targetScale.x;
		xParams.Elapsed = elapsed;
		xParams.Duration = duration;
		xParams.Overshoot = overshoot;

		if (yParams == null)
			yParams = new EaseParams();
		
		yParams.StartValue = transform.localScale.y;
		yParams.EndValue = targetScale.y;
		yParams.Elapsed = elapsed;
		yParams.Duration = duration;
		yParams.Overshoot = overshoot;

		easingFuntion = Interpolate.Ease(easeType);
	}

	void Update() {
		if (Singleton<PauseManager>.Instance.Paused)
			return;

		if (sfx != null && !sfxPlayed) {
			sfxPlayed = true;
		}
	
		elapsed += Time.deltaTime;
		xParams.Elapsed = elapsed;
		yParams.Elapsed = elapsed;
		float x = easingFuntion(xParams);
		float y = easingFuntion(yParams);
		transform.localScale = new Vector3(x, y, transform.localScale.z);

		// The last frame can run past duration, so the scale is snapped to the exact target before
		// the component disables itself and raises OnScaleFinished.
		if (elapsed >= duration) {
			enabled = false;
			transform.localScale = new Vector3(xParams.EndValue, yParams.EndValue, transform.localScale.z);
			
			if (OnScaleFinished != null)
				OnScaleFinished();
		}
	}
}	
