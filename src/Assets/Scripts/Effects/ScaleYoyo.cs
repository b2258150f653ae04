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

	// Runs Yoyo's phase (its timing and state switches) and eases the scale alongside it.
	private IEnumerator ScaleDuring(IEnumerator phase, Vector2 to, float phaseDuration, Interpolate.EaseType easeType) {
		Vector2 from = transform.localScale;
		Interpolate.Function ease = Interpolate.Ease(easeType);
		EaseParams easeParams = new EaseParams();
		easeParams.EndValue = 1f;
		easeParams.Duration = phaseDuration;
		float elapsed = 0f;
		while (phase.MoveNext()) {
			yield return phase.Current;
			elapsed += Time.deltaTime;
			if (elapsed < phaseDuration) {
				easeParams.Elapsed = elapsed;
				float t = ease(easeParams);
				SetScale(from + (to - from) * t);
			}
		}
		SetScale(to);
	}

	private void SetScale(Vector2 scale) {
		transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
	}
}
