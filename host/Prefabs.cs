using UnityEngine;

// Prefabs more than one scene loads: the popups (Prefabs/UI/Popups/...) and the managers (Prefabs/Managers/...).
public static class Prefabs {
	public static void Register() {
	}
}
