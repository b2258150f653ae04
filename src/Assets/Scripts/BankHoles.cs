/*
 * Bounces objects tagged "Hole" off this object: a resting hole is pushed away from the contact,
 * and a moving one has its velocity reflected and is shrunk. bankedList stops OnCollisionStay2D
 * from banking a hole again until it exits.
 */
using UnityEngine;
using System.Collections.Generic;

public class BankHoles : MonoBehaviour {

	List<GameObject> bankedList;

	void Awake() {
		bankedList = new List<GameObject>();
	}

	void Bank(Collision2D c) {
		GameObject otherHole = c.gameObject;
		Hole h = otherHole.GetComponentInParent<Hole>();
		ContactPoint2D[] cp = c.contacts;
		bool shouldShrink = true;
		for (int i = 0; i < cp.Length; i++) {
			// Only the first contact can see a resting hole. It pushes the hole by 850 against the
			// normal, later contacts reflect that new velocity, and no shrink happens.
			if (h.Velocity.magnitude == 0) {
				h.Velocity += cp[i].normal * -850f; 
				shouldShrink = false;
			} else {
				h.Velocity = Vector2.Reflect(h.Velocity, cp[i].normal);
			}
		}
		if (shouldShrink) {
			h.Shrink(0.8f);
		}
		bankedList.Add(otherHole);
	}

	public void OnCollisionEnter2D(Collision2D c) {
		GameObject g = c.gameObject;
		if (g.CompareTag("Hole")) {
			Bank(c);
		}
	}

	public void OnCollisionStay2D(Collision2D c) {
		GameObject g = c.gameObject;
		if (g.CompareTag("Hole")) {
			if (bankedList.Contains(g)) {
				return;
			}
			Bank(c);
		}
	}

	public void OnCollisionExit2D(Collision2D c) {
		GameObject g = c.gameObject;
		if (g.CompareTag("Hole")) {
			if (bankedList.Contains(g)) {
				bankedList.Remove(g);
			}
		}
	}
}
