using UnityEngine;

// WaitingRoomScene: the lobby where players join, pick names and lock in.
public static class WaitingRoomScene {
	public static void Register() {
	}

	public static void Build() {
	}
}
