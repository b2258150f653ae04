using UnityEngine;
using UnityEngine.UI;

public class DeathmatchScoreTracker : ScoreTracker {
	
	/// <summary>
	/// Empty override, so Reset leaves this tracker unchanged.
	/// </summary>
	public override void Reset() {
		// don't do anything
	}
}
