/*
 * Makes the object arrive from startPos. Awake records the current position as the Move target,
 * copies the easing settings and jumps to startPos. Each OnEnable then starts the Move toward the
 * recorded position.
 */
using UnityEngine;

public class MoveFrom : MonoBehaviour {

	public Interpolate.EaseType easeType;
	public float duration = 0.66f;
	public float overshoot = 1.70158f;
	private Move moveScript;

	public Vector2 startPos;
	
	private void Awake() {
		moveScript = GetComponent<Move>();
		moveScript.TargetPos = transform.position;
		moveScript.EaseType = easeType;
		moveScript.duration = duration;
		moveScript.overshoot = overshoot;

		transform.position = new Vector3(startPos.x, startPos.y, transform.position.z);
	}
	
	private void OnEnable() {
		moveScript.Activate();
	}
}
