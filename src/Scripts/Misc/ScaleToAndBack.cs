/*
 * Pulses the scale. On enable it eases from the current scale to targetScale over scaleUpDuration,
 * then eases back to the scale recorded in Start over scaleDownDuration, then disables itself.
 * Each phase uses its own ease type, and each phase switch resets elapsed and starts from the
 * current scale.
 */
using UnityEngine;

public class ScaleToAndBack : MonoBehaviour {
	private enum State {
		Idle = 0, ScaleUp, ScaleDown, Finished
	}
	public float scaleUpDuration;
	public Interpolate.EaseType scaleUpEaseType;
	
	public float scaleDownDuration = 0.66f;
	public float overshoot = 1.70158f;
	public Interpolate.EaseType scaleDownEaseType;
	public Vector2 targetScale;
	
	private float elapsed = 0f;
	private Vector2 origScale;
	private EaseParams xParams;
	private EaseParams yParams;
	private Interpolate.Function easingFunction;
	
	private State state = State.Idle;

	void Start () {
		xParams = new EaseParams();
		yParams = new EaseParams();
		origScale = transform.localScale;
		state = State.Idle;
		easingFunction = Interpolate.Ease(scaleUpEaseType);
	}
	void OnEnable() {
		// Unity runs the first OnEnable before Start, while the params are still null, so the
		// pulse plays only on later enables and not on the first one.
		if (xParams == null || yParams == null)
			return;
		
		SwitchState(State.ScaleUp);
	}
	void Update () {
		switch (state) {
		case State.ScaleUp:
			UpdateScale();
			if (elapsed >= scaleUpDuration) {
				SwitchState(State.ScaleDown);
			}
			break;
		case State.ScaleDown:
			UpdateScale();
			if (elapsed >= scaleDownDuration) {
				SwitchState(State.Finished);
			}
			break;
		case State.Finished:
			enabled = false;
			break;
		}
	}
	void UpdateScale() {
		elapsed += Time.deltaTime;
		xParams.Elapsed = elapsed;
		yParams.Elapsed = elapsed;
		float x = easingFunction(xParams);
		float y = easingFunction(yParams);
		transform.localScale = new Vector3(x, y, transform.localScale.z);
	}
	void SwitchState(State newState) {
		elapsed = 0f;
		switch (newState) {
		case State.ScaleUp:
			xParams.StartValue = transform.localScale.x;
			xParams.EndValue = targetScale.x;
			xParams.Elapsed = elapsed;
			xParams.Duration = scaleUpDuration;
			yParams.StartValue = transform.localScale.y;
			yParams.EndValue = targetScale.y;
			yParams.Elapsed = elapsed;
			yParams.Duration = scaleUpDuration;
			easingFunction = Interpolate.Ease(scaleUpEaseType);
			break;
		case State.ScaleDown:
			// The down phase starts from wherever the up phase left the scale, so there is no
			// jump. For example, origScale (1, 1) and targetScale (1.5, 1.5) grow to about 1.5 and
			// then return to 1.
			xParams.StartValue = transform.localScale.x;
			xParams.EndValue = origScale.x;
			xParams.Elapsed = elapsed;
			xParams.Duration = scaleDownDuration;
			yParams.StartValue = transform.localScale.y;
			yParams.EndValue = origScale.y;
			yParams.Elapsed = elapsed;
			yParams.Duration = scaleDownDuration;
			easingFunction = Interpolate.Ease(scaleDownEaseType);
			break;
		case State.Idle:
		case State.Finished:
			break;
		}
		state = newState;
	}
}
