using UnityEngine;

public class FollowTargetWithinRadius : MonoBehaviour {

	[SerializeField] float speed = 500.0f;
	[SerializeField] float maxSpeed = 1000.0f;

	const float TimeMod = 0.016566f;
	/// <summary>
	/// Velocity is scaled by Friction^deltaTime, so damping does not depend on frame rate. At 60
	/// fps each frame keeps about 0.933, and one second keeps about 1.5%.
	/// </summary>
	const float Friction = 0.015406381f;
	const float Radius = 25.0f;

	Transform target;
	Vector2 acceleration = Vector2.zero;
	Vector2 velocity = Vector2.zero;

	void Update () {
		TrackTarget();
		UpdatePostion();
	}

	void TrackTarget () {

		if (target == null) {
			velocity = Vector2.zero;
			// With no target set, it follows its grandparent and starts from rest. It needs a
			// grandparent to exist.
			target = transform.parent.parent;
		}

		Vector2 myPos = transform.position;
		Vector2 targetPos = target.position;
		Vector2 dirVec = targetPos - myPos;
		Vector2 dirVecNorml = dirVec.normalized;

		// Acceleration always has magnitude maxSpeed toward the target, no matter how far away it
		// is.
		this.acceleration = (dirVecNorml * maxSpeed);

		// Hack to get the smaller circle to stick to the target, since Lerping
		// doesn't work perfectly.
		if (target == transform.parent.parent) {
			// Within 5 units of the grandparent it snaps onto it and stops.
			if (Mathf.Abs(dirVec.magnitude) <= 5) {
				transform.position = new Vector3(
					targetPos.x,
					targetPos.y,
					transform.position.z
				);
				acceleration = Vector2.zero;
				velocity = Vector2.zero;
			}
		}

		// Also orient the angle tracker towards the target
		Vector3 targDir = (target.position - transform.position);
		float angleInRadians = Mathf.Atan2(targDir.y, targDir.x);
		float angleInDegrees = ((angleInRadians) * Mathf.Rad2Deg);
		// Atan2 measures from +x. Subtracting 90 turns local up (+y) toward the target.
		angleInDegrees -= 90.0f;

		// Applies the rotation around target.
		transform.rotation = Quaternion.AngleAxis(angleInDegrees, transform.forward);
	}

	void UpdatePostion () {
		this.velocity += acceleration * Time.deltaTime;
		transform.position += ((Vector3)this.velocity) * Time.deltaTime;
		this.velocity *= Mathf.Pow(Friction, Time.deltaTime);

		// Keep object within the radius.
		// Grab the world position of me relative to the parent.
		Vector3 currLocalPos = (Vector2)(transform.position - transform.parent.position);

		// If currLocalPos if out of radius, bring it back into the radius.
		// Otherwise just let it move freely.
		if(Mathf.Abs(currLocalPos.magnitude) >= Radius) {
			Vector3 newLocalPos = currLocalPos.normalized * Radius;
			newLocalPos += transform.parent.position;
			transform.position = new Vector3(newLocalPos.x, newLocalPos.y, transform.position.z);
		}
	}

	public Transform Target{
		get{ return target; }
		set{ target = value; }
	}
}
