/*
 * Pooled raindrop driven by RainMaker. Spawn places the drop, rebuilds its trail and shows it; it
 * then travels at a fixed velocity until it touches a Raincatcher. There it hides and stays
 * unavailable for 0.33 s.
 */
using UnityEngine;

public class Raindrop : MonoBehaviour {
	[SerializeField] private Vector2 direction = Vector2.zero;
	[SerializeField] private GameObject trail;
	[SerializeField] private float speed;

	private RainMaker rainmaker;
	private Vector2 velocity = Vector2.zero;
	private bool isActive;
	private bool vanishing;
	private float elapsed;

	void Awake() {
		isActive = false;
		// Velocity is fixed here, so later changes to direction or speed have no effect.
		velocity = direction * speed;
		rainmaker = transform.parent.GetComponentInChildren<RainMaker>();
		GetComponent<Renderer>().enabled = false;
	}

	void Update () {
		if (isActive) {
			transform.Translate(velocity * Time.deltaTime);
		} else if (vanishing) {
			elapsed += Time.deltaTime;
			if (elapsed >= 0.33f) {
				vanishing = false;
			}
		}
	}

	public void OnTriggerEnter2D(Collider2D c) {
		if (c.gameObject.CompareTag("Raincatcher")) {
			vanishing = true;
			isActive = false;
			GetComponent<Renderer>().enabled = false;
			elapsed = 0f;
		}
	}

	public void Spawn(Vector2 spawnPoint) {
		DestroyTrail();
		transform.localPosition = new Vector3(spawnPoint.x, spawnPoint.y, transform.localPosition.z);
		CreateTrail();
		isActive = true;
		GetComponent<Renderer>().enabled = true;
	}

	private void CreateTrail() {
		GameObject trailyBit = Object.Instantiate(trail) as GameObject;
		trailyBit.transform.parent = transform;
		// The prefab's own position is reused as the trail's offset from the drop.
		trailyBit.transform.localPosition = trail.transform.position;
		trailyBit.name = "Trail";
	}

	private void DestroyTrail() {
		Transform trailObj = transform.FindChild("Trail");

		if (trailObj) {
			Destroy(trailObj.gameObject);
		}
	}

	public bool IsActive {
		// A vanishing drop still counts as active, so RainMaker will not reuse it during the 0.33
		// s after it was caught.
		get { return isActive || vanishing; }
	}
}
