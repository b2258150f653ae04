using UnityEngine;

/// <summary>
/// Tweens the local z rotation by DegreesToRotate from where it is. Sends "RotateFinished" when done.
/// </summary>
public class Rotate : Tween {
	public delegate void RotateAction();
	public event RotateAction OnRotateFinished;

	[SerializeField]
	private float degreesToRotate = 0f;

	private float startAngle;

	public float DegreesToRotate {
		get { return degreesToRotate; }
		set { degreesToRotate = value; }
	}

	protected override void Begin() {
		startAngle = transform.localEulerAngles.z;
	}

	protected override void Apply(float t) {
		Vector3 angles = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(angles.x, angles.y, startAngle + degreesToRotate * t);
	}

	protected override void Finish() {
		if (OnRotateFinished != null) {
			OnRotateFinished();
		}
		SendFinishedMessage("RotateFinished");
	}
}
