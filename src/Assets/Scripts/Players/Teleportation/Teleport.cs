using UnityEngine;

// On a ship: a Telepad tells it when it goes in and when it comes out of the partner pad.
public class Teleport : MonoBehaviour {
	public delegate void TeleportAction();
	public event TeleportAction OnTeleportStarted;
	public event TeleportAction OnTeleportFinished;

	public void StartTeleport() {
		if(this.OnTeleportStarted != null) {
			this.OnTeleportStarted();
		}
	}

	public void FinishTeleport() {
		// no trail streaking across the screen from the pad we went in to the one we came out of
		TrailRenderer[] trails = this.GetComponentsInChildren<TrailRenderer>();
		for(int i = 0; i < trails.Length; i++) {
			trails[i].Clear();
		}

		if(this.OnTeleportFinished != null) {
			this.OnTeleportFinished();
		}
	}
}
