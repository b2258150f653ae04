/*
 * Drops rain in bursts. After spawnDelay of idle time it spawns numSpawns drops, one every
 * dropDelay, a value of 0.1 to 0.2 s picked per burst. Each drop reuses the first inactive
 * Raindrop at a random InnerVoid spawn point. With defaults: 0.66 s idle, then 3 drops, then idle
 * again.
 */
using UnityEngine;

public class RainMaker : MonoBehaviour {
	[SerializeField] private float spawnDelay = 0.66f;
	[SerializeField] private int numSpawns = 3;

	private float elapsed;
	private Raindrop[] raindrops;
	private Transform[] spawnPoints;
	private bool isSpawning;
	private float dropDelay;
	private int numToSpawn;
	private Transform innerVoid;

	void Awake() {
		raindrops = transform.parent.GetComponentsInChildren<Raindrop>();
		innerVoid = transform.parent.parent.FindChild("InnerVoid");
		Transform spawnPointHolder = innerVoid.FindChild("SpawnPoints");
		spawnPoints = new Transform[spawnPointHolder.childCount];

		for (int i = 0; i < spawnPointHolder.childCount; i++) {
			spawnPoints[i] = spawnPointHolder.GetChild(i);
		}
	}

	void Update () {
		if (!isSpawning) {
			elapsed += Time.deltaTime;
			if (elapsed >= spawnDelay) {
				isSpawning = true;
				dropDelay = Random.Range(0.1f, 0.2f);
				// Seeding elapsed with dropDelay makes the first drop of a burst fall on the next
				// frame.
				elapsed = dropDelay;
				numToSpawn = numSpawns;
			}
		} else {
			elapsed += Time.deltaTime;

			if (elapsed >= dropDelay) {
				for (int i = 0; i < raindrops.Length; i++) {
					if (!raindrops[i].IsActive) {
						int n = Random.Range(0, spawnPoints.Length);
						Transform sp = spawnPoints[n].transform;
						// The spawn point is scaled by InnerVoid's scale, so (2,1) at scale (3,3)
						// becomes (6,3).
						Vector2 coordinates = new Vector2(sp.localPosition.x * innerVoid.localScale.x, sp.localPosition.y * innerVoid.localScale.y);
						raindrops[i].Spawn(coordinates);
						break;
					}
				}

				// The count drops even when every drop is busy, so a burst can spawn fewer than
				// numSpawns.
				numToSpawn--;

				if (numToSpawn <= 0) {
					isSpawning = false;
				}
				elapsed = 0f;
			}
		}

	}

	public int NumSpawns {
		get { return numSpawns; }
		set { numSpawns = value; }
	}
}
