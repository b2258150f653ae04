/*
 * Collision and trigger handling for a clone. Hitting players, clones, eggs, walls, hazards or
 * another source's bullet kills it through CloneDeath. Sticky lines and telepads are passed on to
 * PlayerThrust and Telepad.
 */
using UnityEngine;

public class CloneCollisionBehaviour : MonoBehaviour {
	private CloneDeath deathScript;
	private GameObject player;

	void Awake() {
		deathScript = GetComponentInChildren<CloneDeath>();
	}

	public void OnCollisionEnter2D(Collision2D c) {
		// Unity still sends collision and trigger messages to a disabled component, so each
		// handler checks enabled itself.
		if (!enabled) {
			return;
		}
		
		GameObject o = c.gameObject;
		if (o.CompareTag("Player") ||
		    (o.CompareTag("Bullet") && o.GetComponent<Bullet>().NonPlayerSource != gameObject) ||
		   o.CompareTag("Clone") ||
		   o.CompareTag("CloneEgg") ||
		   o.CompareTag("BulletGuard") ||
		   o.CompareTag("ScreenBound") ||
		   o.CompareTag("Mover") ||
		   o.CompareTag("Hole") ||
		   o.CompareTag("Reflector") || 
		   o.CompareTag("LightPit")) {
			deathScript.KillClone();
		}
	}

	public void OnTriggerEnter2D(Collider2D c) {
        if (!enabled) {
            return;
        }

		GameObject o = c.gameObject;
		if (o.CompareTag("StickyLine")) {
			GetComponentInChildren<PlayerThrust>().EnterStickyLine(o.GetComponentInParent<StickyLineDot>());
		}

		if (o.CompareTag("Telepad")) {
			o.GetComponentInParent<Telepad>().Teleport(gameObject);
		}
	}

	public void OnTriggerExit2D(Collider2D c) {
        if (!enabled) {
            return;
        }

		GameObject o = c.gameObject;
		if (o.CompareTag("StickyLine")) {
			GetComponentInChildren<PlayerThrust>().ExitStickyLine(o.GetComponentInParent<StickyLineDot>());
		} else if (o.CompareTag("TelepadExit")) {
			// Leaving a telepad exit removes the clone from that telepad's received list.
			o.GetComponentInParent<Telepad>().RemoveFromReceivedList(gameObject);
		}
	}

	public GameObject Player {
		set { player = value; }
	}
}
