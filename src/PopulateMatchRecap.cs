using UnityEngine;

/// <summary>
/// Populates the badge Icon and Award Given text on the match recap screen
/// </summary>
public class PopulateMatchRecap : MonoBehaviour 
{
	// Stat Tracker
	private StatTracker statTracker;
	
	// Stat Collection
	private StatCollection statCollection;
	
	// Indicates the player for which we are displaying badge info
	[SerializeField]
	private int playerId = -1;

	/// <summary>
	/// Grab needed references
	/// </summary>
	private void Awake()
	{
		// Cached once in Awake.
		this.statTracker = Singleton<StatTracker>.Instance;
		// Found on this object or any child; this is null if none exists.
		this.statCollection = GetComponentInChildren<StatCollection>();
	}
	
	/// <summary>
	/// Populates the recap with the current values from the assigned player
	/// </summary>
	public void PopulateRecap()
	{
	}
}
