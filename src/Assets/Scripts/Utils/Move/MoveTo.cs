/*
 * Eases the position from where it was at Start to targetPos over duration, using the same easing
 * function on x and y, and then disables itself. Start builds the per-axis parameters and applies
 * isEnabled. Re-enabling replays the motion through ResetParams, which keeps the start values
 * captured in Start.
 */
using UnityEngine;

public class MoveTo : MonoBehaviour {

	public Interpolate.EaseType easeType;
	public float duration = 0.66f;
	public float overshoot = 1.70158f;
	public Vector2 targetPos;
	public AudioClip sfx;

	public bool isEnabled = true;

	private bool sfxPlayed;

	private float elapsed;
	private EaseParams xParams, yParams;
	private Interpolate.Function easingFuntion;

	private void Start() {
		sfxPlayed = false;
		elapsed = 0.0f;
		xParams = new EaseParams();
		xParams.StartValue = transform.position.x;
		xParams.EndValue = targetPos.x;
		xParams.Elapsed = elapsed;
		xParams.Duration = duration;
		xParams.Overshoot = overshoot;

		yParams = new EaseParams();
		yParams.StartValue = transform.position.y;
		yParams.EndValue = targetPos.y;
		yParams.Elapsed = elapsed;
		yParams.Duration = duration;
		yParams.Overshoot = overshoot;

		ResetParams();

		easingFuntion = Interpolate.Ease(easeType);
		// Lets the inspector leave the motion idle until something enables the component.
		enabled = isEnabled;
	}

	private void OnEnable() {
		// On the first enable, OnEnable runs before Start, when the parameters do not exist yet.
		if (xParams == null) {
			return;
		}
		ResetParams();
	}

	/// <summary>
	/// Restarts the clock and refreshes the end, duration and overshoot values, so changes to the
	/// public fields take effect on the next replay.
	/// </summary>
	public void ResetParams() {
		sfxPlayed = false;
		elapsed = 0.0f;
		xParams.EndValue = targetPos.x;
		xParams.Elapsed = elapsed;
		xParams.Duration = duration;
		xParams.Overshoot = overshoot;

		yParams.EndValue = targetPos.y;
		yParams.Elapsed = elapsed;
		yParams.Duration = duration;
		yParams.Overshoot = overshoot;
	}

	private void Update() {
		if (Singleton<PauseManager>.Instance.Paused) {
			return;
		}

		if (sfx && !sfxPlayed) {
			sfxPlayed = true;
		}

		elapsed += Time.deltaTime;

		xParams.Elapsed = elapsed;
		yParams.Elapsed = elapsed;
		float x = easingFuntion(xParams);
		float y = easingFuntion(yParams);

		transform.position = new Vector3(x, y, transform.position.z);

		// Disables on the frame where elapsed reaches duration, stopping Update until the
		// component is enabled again.
		if (elapsed >= duration) {
			enabled = false;
		}
	}
}
