/*
 * Begin captures the world position, and Apply moves x/y toward TargetPos by the eased fraction
 * while keeping the current z. On finish, OnMoveFinish is raised before MoveFinished is posted.
 */
using UnityEngine;

/// <summary>
/// Tweens the world x/y position to TargetPos (z is kept). Sends "MoveFinished" when done.
/// </summary>
public class Move : Tween {
	public delegate void MoveAction();
	public event MoveAction OnMoveFinish;

	public float overshoot = Interpolate.DefaultOvershoot;

	[SerializeField]
	private Vector2 targetPos = Vector2.zero;

	private Vector2 startPos;

	public Vector2 TargetPos {
		get { return targetPos; }
		set { targetPos = value; }
	}

	/// <summary>
	/// The inspector-set overshoot drives the overshooting eases instead of the default.
	/// </summary>
	protected override float Overshoot {
		get { return overshoot; }
	}

	protected override void Begin() {
		startPos = transform.position;
	}

	protected override void Apply(float t) {
		transform.position = new Vector3(Lerp(startPos.x, targetPos.x, t), Lerp(startPos.y, targetPos.y, t), transform.position.z);
	}

	protected override void Finish() {
		if (OnMoveFinish != null) {
			OnMoveFinish();
		}
		SendFinishedMessage("MoveFinished");
	}
}
