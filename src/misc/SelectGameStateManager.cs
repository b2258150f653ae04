/*
 * Picks which game state component drives play. A Testbed on the same object takes over and is
 * enabled; otherwise the standard manager is enabled and the demo and festival managers are
 * disabled.
 */
using UnityEngine;

public class SelectGameStateManager : MonoBehaviour {
	private ManageGameState standardGameStateManager;
	private ManageDemoGameState demoGameStateManager;
	private ManageFestivalDemoGameState festivalGameStateManager;
	private Testbed testBedStateManager;


	void Awake() {

		standardGameStateManager = GetComponent<ManageGameState>();
		demoGameStateManager = GetComponent<ManageDemoGameState>();
		festivalGameStateManager = GetComponent<ManageFestivalDemoGameState>();
		testBedStateManager = GetComponent<Testbed>();
		
		if (testBedStateManager == null) {
			standardGameStateManager.enabled = true;
			
			demoGameStateManager.enabled = false;
			festivalGameStateManager.enabled = false;
			
		} else {
			testBedStateManager.enabled = true;
		}

	}

	/// <summary>
	/// Returning a Testbed as a ManageGameState means Testbed derives from it.
	/// </summary>
	public ManageGameState GetSelectedStateManager() {
		if (testBedStateManager != null)
			return testBedStateManager;

		return standardGameStateManager;
	}
}
