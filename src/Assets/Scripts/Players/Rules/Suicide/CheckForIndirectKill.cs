/*
 * Remembers which object last hit this one for killWindow seconds; each assignment to HitBy
 * restarts the timer, and when the timer runs out HitBy becomes null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckForIndirectKill : MonoBehaviour {
	[SerializeField]
	private float killWindow = 0.33f;

	private GameObject hitBy;

	public GameObject HitBy {
		get { return this.hitBy; }
		set { 
			this.hitBy = value; 
			this.StopCoroutine("ExpireHitBy");
			this.StartCoroutine("ExpireHitBy");
		}
	}

	private IEnumerator ExpireHitBy() {
		float elapsed = 0f;

		while(elapsed < this.killWindow) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		this.hitBy = null;
	}
}
