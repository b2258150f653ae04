/*
 * Shakes by easing out to one side of the rest position and back, with Yoyo's exit and enter
 * phases making one shake. Shakes alternate sides, and shakesDone counts them until the run ends
 * and OnShakeFinished is raised.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes the object NumShakes times along Direction: each shake goes ShakeOffset out (alternating sides)
/// while exiting and back while entering, Duration seconds in all.
/// </summary>
public class Shake : Yoyo {
	public delegate void ShakeAction();
	public event ShakeAction OnShakeFinished;

	[SerializeField]
	private Vector2 direction = Vector2.right;
	[SerializeField]
	private float shakeOffset = 10f;
	[SerializeField]
	private int numShakes = 1;

	private Vector3 startPos;
	private int shakesDone;

	public Vector2 Direction {
		get { return direction; }
		set { direction = value; }
	}

	public float ShakeOffset {
		get { return shakeOffset; }
		set { shakeOffset = value; }
	}

	public int NumShakes {
		get { return numShakes; }
		set { numShakes = value; }
	}

	// The length of one shake (out and back).
	public new float Duration {
		get { return base.Duration; }
		set {
			// Duration 0.2 gives 0.1 s out and 0.1 s back, with no hold.
			exitDuration = value * 0.5f;
			enterDuration = value * 0.5f;
			holdDuration = 0f;
		}
	}

	public override void Activate() {
		// An Activate during a shake keeps the first rest position, so a restart doesn't take the
		// displaced spot as home.
		if (!isActive) {
			startPos = transform.localPosition;
		}
		StopAllCoroutines();
		transform.localPosition = startPos;
		shakesDone = 0;
		base.Activate();
	}

	public override void ReturnToStart() {
		Deactivate();
		transform.localPosition = startPos;
	}

	protected override IEnumerator Exit() {
		// Even shakes go to +offset and odd ones to -offset: direction right with offset 10 goes
		// to x+10, then x-10.
		float side = shakesDone % 2 == 0 ? 1f : -1f;
		Vector3 offset = (Vector3)(direction.normalized * shakeOffset * side);
		return MoveDuring(base.Exit(), startPos + offset, exitDuration, exitEaseType);
	}

	protected override IEnumerator Enter() {
		IEnumerator move = MoveDuring(base.Enter(), startPos, enterDuration, enterEaseType);
		while (move.MoveNext()) {
			yield return move.Current;
		}
		// A numShakes of 0 or 1 ends after the first shake.
		if (++shakesDone >= numShakes) {
			isActive = false;
			if (OnShakeFinished != null) {
				OnShakeFinished();
			}
		}
	}

	private IEnumerator MoveDuring(IEnumerator phase, Vector3 to, float phaseDuration, Interpolate.EaseType easeType) {
		Vector3 from = transform.localPosition;
		return EaseDuring(phase, phaseDuration, easeType, t => transform.localPosition = from + (to - from) * t);
	}
}
