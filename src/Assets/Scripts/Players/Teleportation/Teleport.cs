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
		if(this.OnTeleportFinished != null) {
			this.OnTeleportFinished();
		}
	}
}
