/*
 * Awake snapshots the direct children and their starting scales. Exit and Enter wrap the base
 * phases with ScaleDuring, which records each child's scale at that moment and, in the EaseDuring
 * callback, blends from it by t. An interrupted pulse therefore continues from wherever the
 * children are instead of jumping.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Pulses the local scale of each child: out to targetScale while exiting, back to each child's starting scale while entering.
/// </summary>
public class GroupYoyo : Yoyo {
	[SerializeField]
	private Vector2 targetScale = new Vector2(1.1f, 1.1f);

	private Transform[] group;
	private Vector2[] startScales;

	private void Awake() {
		group = new Transform[transform.childCount];
		// Only children present at Awake are scaled.
		startScales = new Vector2[group.Length];
		for (int i = 0; i < group.Length; i++) {
			group[i] = transform.GetChild(i);
			startScales[i] = group[i].localScale;
		}
	}

	public override void Activate() {
		// Stops any coroutine of this component that is still easing scales before a new pulse
		// starts.
		StopAllCoroutines();
		base.Activate();
	}

	public override void ReturnToStart() {
		Deactivate();
		for (int i = 0; i < group.Length; i++) {
			SetScale(group[i], startScales[i]);
		}
	}

	protected override IEnumerator Exit() {
		return ScaleDuring(base.Exit(), false, exitDuration, exitEaseType);
	}

	protected override IEnumerator Enter() {
		return ScaleDuring(base.Enter(), true, enterDuration, enterEaseType);
	}

	private IEnumerator ScaleDuring(IEnumerator phase, bool toStart, float phaseDuration, Interpolate.EaseType easeType) {
		Vector2[] from = new Vector2[group.Length];
		for (int i = 0; i < group.Length; i++) {
			from[i] = group[i].localScale;
		}
		return EaseDuring(phase, phaseDuration, easeType, t => {
			for (int i = 0; i < group.Length; i++) {
				// From 1.0 toward 1.1, t = 0.5 gives 1.05.
				SetScale(group[i], from[i] + ((toStart ? startScales[i] : targetScale) - from[i]) * t);
			}
		});
	}

	private void SetScale(Transform t, Vector2 scale) {
		// Only x and y are eased; z is kept.
		t.localScale = new Vector3(scale.x, scale.y, t.localScale.z);
	}
}
