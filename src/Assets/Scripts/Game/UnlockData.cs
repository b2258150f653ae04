using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
class UnlockData {
	// How many times the game has been played
	public UInt32 gamesPlayed;

	// Presets that have been played
	public bool zoomPlayed;
	public bool syncPlayed;
	public bool voidPlayed;
	public bool fadePlayed;

	// List of menu unlock names and their unlocked state
	public string[] menuUnlocks;
	/// <summary>
	/// Per the field comments, this is read in step with menuUnlocks, so both arrays should keep
	/// the same length.
	/// </summary>
	public bool[] menuUnlockStates;

	// List of menu unlock names and whether or not notification should be displayed
	public bool[] menuUnlockNotifications;

	// List of rule signal unlock names their unlocked state
	public string[] ruleUnlocks;
	public bool[] ruleUnlockStates;

	// List of rule signal unlock names and whether or not notification should be displayed
	public bool[] ruleUnlockNotifications;

	// List of sector unlock names and their unlocked state
	public string[] sectorUnlocks;
	public bool[] sectorUnlockStates;
}
