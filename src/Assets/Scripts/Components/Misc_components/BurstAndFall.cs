using UnityEngine;

/// <summary>
/// Breaks a piece off: it bursts away from its parent's centre, spins and falls under gravity,
/// and once it has fallen fallDistance below where it burst it is put back and deactivated.
/// </summary>
public class BurstAndFall : MonoBehaviour {
	[SerializeField]
	private float burstSpeed = 400f;
	[SerializeField]
	private float gravity = 2000f;
	[SerializeField]
	private float spinSpeed = 180f;
	[SerializeField]
	private float fallDistance = 1400f;

	private bool isActive = false;
	private Vector2 velocity;
	private float spin;
	private float startY;
	private Vector3 startLocalPos;
	private Quaternion startLocalRot;

	public void Activate() {
		Vector2 outward = transform.parent != null ? (Vector2)(transform.position - transform.parent.position) : Vector2.zero;
		outward = outward.sqrMagnitude > 0f ? outward.normalized : Vector2.up;

		velocity = outward * burstSpeed;
		spin = outward.x > 0f ? -spinSpeed : spinSpeed;
		startY = transform.position.y;
		startLocalPos = transform.localPosition;
		startLocalRot = transform.localRotation;
		isActive = true;
	}

	private void Update() {
		if (!isActive || Singleton<PauseManager>.Instance.Paused) {
			return;
		}

		float dt = Time.deltaTime;
		velocity.y -= gravity * dt;
		transform.position += new Vector3(velocity.x * dt, velocity.y * dt, 0f);
		transform.Rotate(new Vector3(0f, 0f, spin * dt));

		if (transform.position.y < startY - fallDistance) {
			isActive = false;
			transform.localPosition = startLocalPos;
			transform.localRotation = startLocalRot;
			gameObject.SetActive(false);
		}
	}
}
