using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A ship (or clone) entering this pad's "Telepad" trigger comes out of partnerPad after TravelTime, keeping its speed.
// It can't be sent back until it has left the partner's "TelepadExit" trigger (which should enclose the "Telepad" one).
public class Telepad : MonoBehaviour {

	public Telepad partnerPad;
	[SerializeField] float travelTime = 0.048f;

	private List<GameObject> receivedObjects = new List<GameObject>();
	private List<GameObject> travellingObjects = new List<GameObject>();

	void OnDisable () {
		receivedObjects.Clear();
		travellingObjects.Clear();
	}

	public void Teleport (GameObject go) {
		if (partnerPad == null || go == null) {
			return;
		}

		// just came out of here, or already on its way
		if (receivedObjects.Contains(go) || travellingObjects.Contains(go)) {
			return;
		}

		travellingObjects.Add(go);
		partnerPad.Receive(go);
		StartCoroutine(Send(go));
	}

	public void RemoveFromReceivedList (GameObject go) {
		receivedObjects.Remove(go);
	}

	private void Receive (GameObject go) {
		if (!receivedObjects.Contains(go)) {
			receivedObjects.Add(go);
		}
	}

	private IEnumerator Send (GameObject go) {
		Teleport teleport = go.GetComponentInChildren<Teleport>();
		if (teleport != null) {
			teleport.StartTeleport();
		}

		float elapsed = 0f;
		while (elapsed < travelTime) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		travellingObjects.Remove(go);

		if (go != null) {
			Vector3 exit = partnerPad.transform.position;
			Vector3 pos = new Vector3(exit.x, exit.y, go.transform.position.z);
			go.transform.position = pos;

			Rigidbody2D rbody = go.GetComponentInChildren<Rigidbody2D>();
			if (rbody != null) {
				rbody.position = pos;
			}

			if (teleport != null) {
				teleport.FinishTeleport();
			}
		}
	}

	public float TravelTime {
		get { return travelTime; }
		set { travelTime = value; }
	}
}
