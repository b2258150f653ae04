/*
 * Keeps a player reference set through a write-only property, and tests objects staying inside its
 * trigger for the "Player" tag.
 */
using UnityEngine;

public class GuidanceSystem : MonoBehaviour {
	private GameObject player;
	
	public void OnTriggerStay(Collider c) {
		GameObject go = c.gameObject;
		
		if (go.CompareTag("Player")) {
		}
	}

	public GameObject Player {
		set {
			player = value;
		}
	}
}
