/*
 * Same as GroupYoyo for this transform alone: each phase eases from the scale at its start, so a
 * restarted pulse does not jump.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Pulses the local scale: out to targetScale while exiting, back to the starting scale while entering.
/// </summary>
public class ScaleYoyo : Yoyo {
	[SerializeField]
	private Vector2 targetScale = new Vector2(1.1f, 1.1f);

	private Vector2 startScale;

	private void Awake() {
		startScale = transform.localScale;
	}

	public override void Activate() {
		StopAllCoroutines();
		base.Activate();
	}

	public override void ReturnToStart() {
		Deactivate();
		SetScale(startScale);
	}

	protected override IEnumerator Exit() {
		return ScaleDuring(base.Exit(), targetScale, exitDuration, exitEaseType);
	}

	protected override IEnumerator Enter() {
		return ScaleDuring(base.Enter(), startScale, enterDuration, enterEaseType);
	}

	private IEnumerator ScaleDuring(IEnumerator phase, Vector2 to, float phaseDuration, Interpolate.EaseType easeType) {
		Vector2 from = transform.localScale;
		// From 1.1 back to 1.0, t = 0.25 gives 1.075.
		return EaseDuring(phase, phaseDuration, easeType, t => SetScale(from + (to - from) * t));
	}

	private void SetScale(Vector2 scale) {
		// z is left untouched.
		transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
	}
}
