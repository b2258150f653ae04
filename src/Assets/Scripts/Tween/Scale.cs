using UnityEngine;

/// <summary>
/// Tweens the local x/y scale to TargetScale. Sends "ScaleFinished" when done.
/// </summary>
public class Scale : Tween {
	public delegate void ScaleAction();
	public event ScaleAction OnScaleFinish;

	[SerializeField]
	private Vector2 targetScale = Vector2.one;

	private Vector2 startScale;

	public Vector2 TargetScale {
		get { return targetScale; }
		set { targetScale = value; }
	}

	// Puts the object at this scale, so the next Activate starts from it.
	public Vector2 StartScale {
		get { return startScale; }
		set {
			startScale = value;
			transform.localScale = new Vector3(value.x, value.y, transform.localScale.z);
		}
	}

	// Older spelling of EaseType.
	public Interpolate.EaseType easeType {
		get { return EaseType; }
		set { EaseType = value; }
	}

	protected override void Begin() {
		startScale = transform.localScale;
	}

	protected override void Apply(float t) {
		transform.localScale = new Vector3(Lerp(startScale.x, targetScale.x, t), Lerp(startScale.y, targetScale.y, t), transform.localScale.z);
	}

	protected override void Finish() {
		if (OnScaleFinish != null) {
			OnScaleFinish();
		}
		SendFinishedMessage("ScaleFinished");
	}
}
