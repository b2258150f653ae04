/*
 * Pools the Hole children. Awake deactivates them all, and SpawnHole activates the first inactive
 * one, calls Spawn and places it at the point while keeping its z. When every hole is active, the
 * call does nothing.
 */
using UnityEngine;

public class HoleManager : MonoBehaviour {

	private Hole[] holes;

	private void Awake() {
		holes = transform.GetComponentsInChildren<Hole>();
		for (int i = 0; i < holes.Length; i++) {
			holes[i].gameObject.SetActive(false);
		}
	}

	public void SpawnHole(Vector2 spawnPoint) {
		for (int i = 0; i < holes.Length; i++) {
			Hole hole = holes[i];
			if (!hole.gameObject.activeInHierarchy) {
				hole.gameObject.SetActive(true);
				hole.Spawn();
				hole.transform.localPosition = new Vector3(spawnPoint.x, spawnPoint.y, hole.transform.localPosition.z);
				break;
			}
		}
	}
}
