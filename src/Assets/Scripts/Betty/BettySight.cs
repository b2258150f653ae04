/*
 * Tracks which of a list of target transforms is the nearest one inside a forward view cone, and
 * reports each change through OnNewClosestVisiblePlayer. Activate turns scanning on and seeds the
 * current closest target without raising the event. While active, Update rescans every frame.
 * Deactivate stops scanning but keeps the last closest target. AddTarget and RemoveTarget edit the
 * candidate list without allowing duplicates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BettySight : MonoBehaviour {

	[SerializeField]
	List<Transform> potentialTargets;
	[SerializeField]
	float fieldOfViewAngle = 50.0f;

	public delegate void BettySightAction(Transform t);
	public BettySightAction OnNewClosestVisiblePlayer;

	Transform closestVisiblePlayer;
	bool canSee;
	GameObject bullet;

	void Awake () {
		if (potentialTargets == null) {
			potentialTargets = new List<Transform>();
		}
	}

	void Update () {
		if (this.canSee) {
			RefreshClosestVisiblePlayer();
		}
	}


	/// <summary>
	/// The closest target is replaced inside the loop, so later candidates are measured against the
	/// new one, and the event can fire more than once in a single frame.
	/// </summary>
	void RefreshClosestVisiblePlayer () {
		Vector2 targetDir;
		Vector2 myDir = this.transform.up;
		float angleFromGaze;

		
		for (int i = 0; i < potentialTargets.Count; i++) {
			Transform target = potentialTargets[i];
			// Every candidate needs a MeshRenderer on itself or a child. A disabled renderer
			// excludes the candidate, and a missing one throws.
			if (target == null || target == closestVisiblePlayer || !target.gameObject.activeInHierarchy 
			    || !target.GetComponentInChildren<MeshRenderer>().enabled) {
				continue;
			}

			targetDir = target.position - this.transform.position;
			// Vector2.Angle is unsigned, so half the field of view applies on each side of
			// transform.up: with 50, a target 24° off is seen and one 26° off is not.
			angleFromGaze = Vector2.Angle(targetDir, myDir);

			if (angleFromGaze < fieldOfViewAngle * 0.5f && IsCloserTarget(target)) {
				closestVisiblePlayer = target;
				if (OnNewClosestVisiblePlayer != null) {
					OnNewClosestVisiblePlayer(closestVisiblePlayer);
				}
			}
		}
	}

	bool IsCloserTarget (Transform player) {
		bool closer = false;
		if (closestVisiblePlayer == null) {
			closer = true; 
		} else {

			Vector2 closestDir = closestVisiblePlayer.position - this.transform.position;
			Vector2 targetDir = player.position - this.transform.position;
			float closestDist = closestDir.magnitude;
			float targetDist = targetDir.magnitude;
			if (targetDist < closestDist) {
				closer = true;
			}
		}
		return closer;
	}

	public void Activate (Transform t) {
		this.canSee = true;
		closestVisiblePlayer = t;
	}

	public void Deactivate () {
		this.canSee = false;
	}

	public void AddTarget (Transform target) {
		if (!potentialTargets.Contains(target)) {
			potentialTargets.Add(target);
		}
	}

	public void RemoveTarget (Transform target) {
		if (potentialTargets.Contains(target)) {
			potentialTargets.Remove(target);
		}
	}
}
