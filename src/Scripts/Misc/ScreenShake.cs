/*
 * Shakes the object it sits on by giving it a velocity that drag and a spring pulling back toward
 * originalPos wear down. In Awake it collects the children of the Players object, and OnEnable
 * subscribes shake methods to their bullet, knockback and death events. Bullets spawned later are
 * tracked through AddBullet until they are destroyed.
 */
using UnityEngine;

public class ScreenShake : MonoBehaviour {
	public float drag = 0.1f, elasticity = 0.1f;

	Vector3 velocity, originalPos;

	float elapsed;

	Transform[] players;

	float maxTime = -1f;

	void Awake() {
		velocity = new Vector3();
		originalPos = transform.position;

		maxTime = -1f;

		GameObject playersObject = GameObject.Find("Players");

		if (playersObject != null) {
			Transform parent = playersObject.transform;
			players = new Transform[parent.childCount];
			for (int i = 0; i < parent.childCount; i++) {
				players[i] = parent.GetChild(i);
			}
		}
	}
	
	void OnEnable() {
		if (players != null) {	
			for (int i = 0; i < players.Length; i++) {
				players[i].GetComponentInChildren<ShootBullet>().OnBulletSpawn += AddBullet;
				players[i].GetComponentInChildren<HandleBulletHit>().OnKnockback += SmallShake;
				players[i].GetComponentInChildren<PlayerDeath>().
					OnDirectionalDeathByBullet += MediumShake;
				players[i].GetComponentInChildren<PlayerDeath>().OnDirectionalDeathByObstacle += BigShake;
			}
		}	
	}
	
	void Update () {
		if (velocity.magnitude == 0)
			return;
		
		// A maxTime of -1 means no time limit; otherwise the shake is cut off maxTime seconds
		// after the last Shake call, because Shake resets elapsed.
		if (maxTime != -1) {
			elapsed += Time.deltaTime;
			if (elapsed >= maxTime) {
				velocity = Vector3.zero;
				transform.position = originalPos;
				return;
			}
		}


		float dt = Time.deltaTime;
		// Clamping dt to 0.033 limits how far one long frame can move the object. For example, a
		// SmallShake along (1, 0) sets velocity to (-370, 0); one 0.033 s step with drag 0.1
		// removes about 1.2 from it, plus the elastic term once the object has moved.
		dt = Mathf.Clamp(dt, 0f, 0.033f);

		Vector3 elasticDist = (transform.position - originalPos) * elasticity;
		Vector3 velocityDiff = velocity * drag;

		velocity -= velocityDiff * dt;
		velocity -= elasticDist * dt;

		if (velocity.magnitude < 0.05f) {
			velocity = new Vector3();
			transform.position = originalPos;			
		} else {
			transform.position += new Vector3(velocity.x * dt, velocity.y * dt, 0f);
		}
	}
	
	void AddBullet(Bullet b) {
		b.GetComponent<BulletCollision>().OnObstacleHit += BulletShake;
		b.GetComponent<BulletCollision>().OnBulletDestroyed += RemoveBullet;
	}

	void RemoveBullet(Bullet b) {
		b.GetComponent<BulletCollision>().OnObstacleHit -= BulletShake;
		b.GetComponent<BulletCollision>().OnBulletDestroyed -= RemoveBullet;
	}

	void BulletShake(Bullet b) {
		SmallShake(b.Direction.normalized);
	}
	
	void TinyShake(Vector2 direction) {
		// Negative factors push against the given direction; positive ones push along it.
		Shake(direction.normalized * -187.5f);
	}
	void TinyReverseShake(Vector2 direction) {
		Shake(direction.normalized * 187.5f);
	}
	void SmallShake(Vector2 direction) {
		Shake(direction.normalized * -370f);
	}
	void SmallReverseShake(Vector2 direction) {
		Shake(direction.normalized * 370f);
	}
	void MediumShake(Vector2 direction) {
		Shake(direction.normalized * -500f);
	}
	void MediumReverseShake(Vector2 direction) {
		Shake(direction.normalized * 500f);
	}
	void BigShake(Vector2 direction) {
		Shake(direction.normalized * -1000f);
	}
	
	public void Shake(Vector3 power) {
		elapsed = 0f;
		velocity += power;
	}
	
	public Vector3 OriginalPos {
		set {
			originalPos = value;
		}
	}
	public float MaxTime {
		set {
			maxTime = value;
		}
	}
}
