using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the locked or unlocked state of every entry in the unlock criteria XML, split into menu,
/// rule and sector dictionaries keyed by entry name, and stores it as JSON at dataPath. Menu and
/// rule entries also carry a "notification visible" flag. Every menu or rule key is added together
/// with its notification key, so Save can read both by the same key.
/// </summary>
public class UnlockManager : Singleton<UnlockManager> {
	private string dataPath = string.Empty;
	private string user = string.Empty;

	public delegate void ClearUnlocksAction();

	public delegate void UnlockAction( UnlockCriteriaData data );

	public UnlockAction OnUnlock;
	public ClearUnlocksAction OnClearData;

	private UInt32 gamesPlayed; // How many times the game has been played
	private bool zoomPlayed; // is true if zoom preset has been played
	private bool syncPlayed; // is true if sync preset has been played
	private bool voidPlayed; // is true if void preset has been played
	private bool fadePlayed; // is true if fade preset has been played

	private UnlockCriteriaContainer unlockCriteria = null; // Object holding unlock criteria from XML

	// List of menu unlock names and their unlocked state
	private Dictionary<string, bool> menuUnlocks = null;

	// List of menu unlock names and whether or not notification should be displayed
	private Dictionary<string, bool> menuNotifications = null;

	// List of rule signal unlock names their unlocked state
	private Dictionary<string, bool> ruleUnlocks = null;

	//List of rule signal unlock names and whether or not notification should be displayed
	private Dictionary<string, bool> ruleNotifications = null;

	// List of sector unlock names and their unlocked state
	private Dictionary<string, bool> sectorUnlocks = null;

	// Total number of rule signal unlocks
	public int TotalRuleUnlocks { get { return ruleUnlocks.Count; } }

	// Total number of sector unlocks
	public int TotalSectorUnlocks { get { return sectorUnlocks.Count; } }

	/// <summary>
	/// Unity runs Awake before OnEnable, so the dictionaries exist before OnEnable fills them. They
	/// start empty and are only filled by RestoreDefaults and Load.
	/// </summary>
	void Awake() {
		// Load the unlock criteria XML text asset from resources
		TextAsset textAsset = Resources.Load( "Data/unlocks" ) as TextAsset;

		// Load the unlock data from XML file
		unlockCriteria = UnlockCriteriaContainer.Load( textAsset.text );

		// Initialize unlock dictionaries
		menuUnlocks			= new Dictionary<string, bool>();
		menuNotifications	= new Dictionary<string, bool>();
		ruleUnlocks			= new Dictionary<string, bool>();
		ruleNotifications	= new Dictionary<string, bool>();
		sectorUnlocks		= new Dictionary<string, bool>();
	}

	/// <summary>
	/// Called when object is enabled in Unity.
  /// </summary>
	void OnEnable() {
		// The path is built only once, so later enables keep the same file. With user empty, the
		// file is persistentDataPath + "/unlocks.dat".
		if ( dataPath == string.Empty ) {
			dataPath = Application.persistentDataPath + "/unlocks" + user + ".dat";
			Debug.Log( dataPath );
		}

		// Restore to the default state.
		RestoreDefaults();

		// Load unlock info
		Load();

		// Correct invalid data just in case it was saved that way.
		ValidateData();
	}

	/// <summary>
	/// Restores unlock manager to default playing state.
  /// </summary>
	void RestoreDefaults() {
		// Every criteria entry is set to locked, and menu and rule notifications are set visible.
		// Existing keys are overwritten rather than added again, so a second call never throws on
		// a duplicate key. Entry types other than menu, rule and sector are ignored.
		gamesPlayed		= 0;
		zoomPlayed		= syncPlayed		= voidPlayed		= fadePlayed	= false;

		// Go through list and make sure everything is locked
		for ( int i = 0; i < unlockCriteria.data.Count; i++ ) {
			UnlockCriteriaData ucData = unlockCriteria.data[i];
			switch( ucData.Type ) {
				case "menu":
					if ( menuUnlocks.ContainsKey( ucData.Name ) ) {
						menuUnlocks[ucData.Name] = false;
					}
					else { menuUnlocks.Add( ucData.Name, false ); }

					if ( menuNotifications.ContainsKey( ucData.Name ) ) {
						menuNotifications[ucData.Name] = true;
					}
					else { menuNotifications.Add( ucData.Name, true ); }
					break;
				case "rule":
					if ( ruleUnlocks.ContainsKey( ucData.Name ) ) {
						ruleUnlocks[ucData.Name] = false;
					}
					else { ruleUnlocks.Add( ucData.Name, false ); }
					
					// Make rule notification visible
					if ( ruleNotifications.ContainsKey( ucData.Name ) ) {
						ruleNotifications[ucData.Name] = true;
					}
					else { ruleNotifications.Add( ucData.Name, true ); }
					break;
				case "sector":
					if ( sectorUnlocks.ContainsKey( ucData.Name ) ) {
						sectorUnlocks[ucData.Name] = false;
					}
					else { sectorUnlocks.Add( ucData.Name, false ); }
					break;
			}
		}
	}

	/// <summary>
	/// Increments the games played count and checks for unlocks.
  /// </summary>
	public void IncrementGamesPlayed() {
		// If all presets have been played, count this as a game played
		if ( zoomPlayed && syncPlayed && voidPlayed && fadePlayed ) {
			// gamesPlayed only starts counting once all four presets have been played. The game
			// that completes the fourth preset is not counted itself, so "gamesPlayed" thresholds
			// count games played after that point.
			gamesPlayed++;
		}
		else if ( Singleton<GameData>.Instance.GameType == C.GameType.Preset ) {
			// Panels 0 to 3 map to the four presets. Any other panel index marks nothing.
			switch ( Singleton<GameData>.Instance.PanelSelected ) {
				case 0:
					zoomPlayed = true;
					break;
				case 1:
					syncPlayed = true;
					break;
				case 2:
					voidPlayed = true;
					break;
				case 3:
					fadePlayed = true;
					break;
				default:
					break;
			}
		}

		// See if any unlocks are met
		CheckForUnlock();
	
		// Save game progress
		Save();
	}

	/// <summary>
	/// Loops through unlock criteria list looking for unlockables that meet their criteria.
  /// </summary>
	void CheckForUnlock() {
		// Entries are checked in XML order. Each one that is still locked and meets its criterion
		// is unlocked in this same pass.
		for ( int i = 0; i < unlockCriteria.data.Count; i++ ) {
			UnlockCriteriaData data = unlockCriteria.data[i];

			// If unlock already unlocked, don't worry about it.
			if ( IsUnlocked( data ) ) { continue; }

			// See if unlock criteria is met
			if ( IsUnlockCriteriaMet( data ) ) {
				// Unlock
				Unlock( data );
			}
		}
	}

	/// <summary>
	/// Returns true if specified unlock has already been unlocked.
  /// </summary>
	bool IsUnlocked( UnlockCriteriaData data ) {
		bool isUnlocked = false;

		// The indexer throws KeyNotFoundException for a name that is not in the dictionary. Every
		// criteria name is added by RestoreDefaults, so criteria entries always resolve. An
		// unknown type reports false.
		switch ( data.Type ) {
			case "menu":
				if ( menuUnlocks[data.Name] ) { isUnlocked = true; }
				break;
			case "rule":
				if ( ruleUnlocks[data.Name] ) { isUnlocked = true; }
				break;
			case "sector":
				if ( sectorUnlocks[data.Name] ) { isUnlocked = true; }
				break;
		}

		return isUnlocked;
	}

	/// <summary>
	/// Returns true if an unlocks criteria is met.
  /// </summary>
	bool IsUnlockCriteriaMet( UnlockCriteriaData unlockCriteriaData ) {
		bool isMet = false;
		
		// Check what method this unlockable should be unlocked with
		switch ( unlockCriteriaData.UnlockMethod ) {
			// Have player played all 4 presets?
			case "allPresetsPlayed":
				if ( zoomPlayed && syncPlayed && voidPlayed && fadePlayed ) { isMet = true; }
				break;
			// Has player played x games?
			case "gamesPlayed":
				// Value is parsed on every check, and a non-numeric Value throws FormatException.
				// The UInt32 and the int are both widened to long, so the comparison is exact:
				// with Value "5", the criterion is met once gamesPlayed reaches 5. An unknown
				// unlock method is never met.
				int gamesNeeded = int.Parse( unlockCriteriaData.Value );
				if ( gamesPlayed >= gamesNeeded ) { isMet = true; }
				break;
		}

		return isMet;
	}

	/// <summary>
	/// Unlock specified item and set flag to make notification visible.
  /// </summary>
	void Unlock( UnlockCriteriaData data ) {
		Debug.Log( "Unlock " + data.Name );

		bool unlocked = false;

		switch ( data.Type ) {
			case "menu":
				if ( menuUnlocks.ContainsKey(data.Name) ) {
					// Make unlocked
					menuUnlocks[data.Name] = true;

					// Flag as unlocked
					unlocked = true;
				}
				break;
			case "rule":
				if ( ruleUnlocks.ContainsKey(data.Name) ) {
					// Make unlocked
					ruleUnlocks[data.Name] = true;

					// Flag as unlocked
					unlocked = true;

					// If all rules unlocked, make achievement available
					if ( GetNumberOfRuleUnlocks() == ruleUnlocks.Count ) {
						// This fires when the count of unlocked rules equals the total number of
						// rules, which happens on the unlock of the last locked rule.
						Singleton<AchievementManager>.Instance.OnAllRulesUnlocked();
					}
				}
				break;
			case "sector":
				if ( sectorUnlocks.ContainsKey(data.Name) ) {
					// Make unlocked
					sectorUnlocks[data.Name] = true;

					// Flag as unlocked
					unlocked = true;
				}
				break;
			default: break;
		}

		// Tell UI that there is at least one unlock notification
		if ( unlocked && OnUnlock != null && OnUnlock != null ) {
			OnUnlock( data );
		}
	}

	public void Update() {
	}

	/// <summary>
	/// Saves unlocks data.
  /// </summary>
	public void Save() {
		UnlockData data = new UnlockData();

		// Record games played
		data.gamesPlayed = gamesPlayed;

		// Record whether or not each preset has been played
		data.zoomPlayed = zoomPlayed;
		data.syncPlayed = syncPlayed;
		data.voidPlayed = voidPlayed;
		data.fadePlayed = fadePlayed;

		// Record menu unlocks, their unlocked states and notification states
		data.menuUnlocks				= new string[menuUnlocks.Count];
		data.menuUnlockStates			= new bool[menuUnlocks.Count];
		data.menuUnlockNotifications	= new bool[menuUnlocks.Count];
		int index = 0;
		foreach ( string key in menuUnlocks.Keys ) {
			if ( index < menuUnlocks.Count ) {
				data.menuUnlocks[index]				= key;
				data.menuUnlockStates[index]		= menuUnlocks[key];
				data.menuUnlockNotifications[index]	= menuNotifications[key];
				index++;
			}
		}

		// Record rule signal unlocks, their unlocked states and notification states
		data.ruleUnlocks				= new string[ruleUnlocks.Count];
		data.ruleUnlockStates			= new bool[ruleUnlocks.Count];
		data.ruleUnlockNotifications	= new bool[ruleUnlocks.Count];
		index = 0;
		foreach ( string key in ruleUnlocks.Keys ) {
			if ( index < ruleUnlocks.Count ) {
				data.ruleUnlocks[index]				= key;
				data.ruleUnlockStates[index]		= ruleUnlocks[key];
				data.ruleUnlockNotifications[index]	= ruleNotifications[key];
				index++;
			}
		}

		// Record sector unlocks and their unlocked states
		data.sectorUnlocks		= new string[sectorUnlocks.Count];
		data.sectorUnlockStates	= new bool[sectorUnlocks.Count];
		index = 0;
		foreach ( string key in sectorUnlocks.Keys ) {
			if ( index < sectorUnlocks.Count ) {
				data.sectorUnlocks[index]		= key;
				data.sectorUnlockStates[index]	= sectorUnlocks[key];
				index++;
			}
		}

		// This overwrites the whole file. IO exceptions are not caught here and pass to the
		// caller.
		File.WriteAllText( dataPath, JsonUtility.ToJson( data ) );
	}

  /// <summary>
  /// Loads unlocks data.
  /// </summary>
	public void Load() {
		// A missing file leaves the defaults from RestoreDefaults in place.
		if ( File.Exists( dataPath ) ) {
			UnlockData data = null;
			try {
				data = JsonUtility.FromJson<UnlockData>( File.ReadAllText( dataPath ) );
			}
			catch ( ArgumentException ) {
				return;
			}
			if ( data == null ) { return; }

			// Retrieve games played
			gamesPlayed = data.gamesPlayed;

			// Record whether or not each preset has been played
			zoomPlayed = data.zoomPlayed;
			syncPlayed = data.syncPlayed;
			voidPlayed = data.voidPlayed;
			fadePlayed = data.fadePlayed;

			// Restore unlockables
			if ( data.menuUnlocks != null ) {
				// Saved names that are not in the criteria are added too, so they survive and are
				// written back on the next Save. ClearData is what drops them.
				for ( int i = 0; i < data.menuUnlocks.Length; i++ ) {
					if ( menuUnlocks.ContainsKey( data.menuUnlocks[i] ) ) {
						// The three arrays are parallel by index. A name with no matching state
						// falls back to locked with its notification visible.
						if ( i < data.menuUnlockStates.Length ) {
							menuUnlocks[data.menuUnlocks[i]] = data.menuUnlockStates[i];
							menuNotifications[data.menuUnlocks[i]] = data.menuUnlockNotifications[i];
						}
						else {
							menuUnlocks[data.menuUnlocks[i]] = false;
							menuNotifications[data.menuUnlocks[i]] = true;
						}
					}
					else {
						if ( i < data.menuUnlockStates.Length ) {
							menuUnlocks.Add( data.menuUnlocks[i], data.menuUnlockStates[i] );
							menuNotifications.Add( data.menuUnlocks[i], data.menuUnlockNotifications[i] );
						}
						else {
							menuUnlocks.Add( data.menuUnlocks[i], false );
							menuNotifications.Add( data.menuUnlocks[i], true );
						}
					}
				}
			}

			if ( data.ruleUnlocks != null ) {
				for ( int i = 0; i < data.ruleUnlocks.Length; i++ ) {
					if ( ruleUnlocks.ContainsKey( data.ruleUnlocks[i] ) ) {
						if ( i < data.ruleUnlockStates.Length ) {
							ruleUnlocks[data.ruleUnlocks[i]] = data.ruleUnlockStates[i];
							ruleNotifications[data.ruleUnlocks[i]] = data.ruleUnlockNotifications[i];
						}
						else {
							ruleUnlocks[data.ruleUnlocks[i]] = false;
							ruleNotifications[data.ruleUnlocks[i]] = true;
						}
					}
					else {
						if ( i < data.ruleUnlockStates.Length ) {
							ruleUnlocks.Add( data.ruleUnlocks[i], data.ruleUnlockStates[i] );
							ruleNotifications.Add( data.ruleUnlocks[i], data.ruleUnlockNotifications[i] );
						}
						else {
							ruleUnlocks.Add( data.ruleUnlocks[i], false );
							ruleNotifications.Add( data.ruleUnlocks[i], true );
						}
					}
				}
			}

			if ( data.sectorUnlocks != null ) {
				for ( int i = 0; i < data.sectorUnlocks.Length; i++ ) {
					if ( sectorUnlocks.ContainsKey( data.sectorUnlocks[i] ) ) {
						if ( i < data.sectorUnlockStates.Length ) {
							sectorUnlocks[data.sectorUnlocks[i]] = data.sectorUnlockStates[i];
						}
						else {
							sectorUnlocks[data.sectorUnlocks[i]] = false;
						}
					}
					else {
						if ( i < data.sectorUnlockStates.Length ) {
							sectorUnlocks.Add( data.sectorUnlocks[i], data.sectorUnlockStates[i] );
						}
						else {
							sectorUnlocks.Add( data.sectorUnlocks[i], false );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Makes sure all data is consistent. For example, if player has party menu, they should also have custom menu.
  /// </summary>
	void ValidateData() {
		// Correct for immediately carrying forward unlock data
		if ( IsMenuUnlocked( "PartyMenu" ) && !IsMenuUnlocked( "CustomMenu" ) ) {
			// A saved PartyMenu implies CustomMenu. Going through Unlock means OnUnlock fires for
			// it. The file is rewritten only when this correction applies.
			for ( int i = 0; i < unlockCriteria.data.Count; i++ ) {
				if ( unlockCriteria.data[i].Name == "CustomMenu" ) {
					Unlock( unlockCriteria.data[i] );
					break;
				}
			}
			Save();
		}
	}

  /// <summary>
  /// Clears all unlock data.
  /// </summary>
  public void ClearData() {
		// Clearing first drops names that came only from the save file. RestoreDefaults then
		// re-adds just the criteria names, locked.
		menuUnlocks.Clear();
		menuNotifications.Clear();
		ruleUnlocks.Clear();
		ruleNotifications.Clear();
		sectorUnlocks.Clear();

		RestoreDefaults();

		// Save cleared state
		Save();

    Debug.Log( "Data Cleared!" );

		// Listeners are notified only after the cleared state is already on disk.
		if ( OnClearData != null ) {
			OnClearData();
		}
	}

	/// <summary>
	/// Unlocks next in list of unlockables (used for testing).
  /// </summary>
	void UnlockNext() {
		UnlockCriteriaData data = null;
		for ( int i = 0; i < unlockCriteria.data.Count; i++ ) {
			data = unlockCriteria.data[i];

			// Skip if already unlocked
			if ( IsUnlocked( data ) ) { continue; }

			// Otherwise unlock and break
			if ( data.UnlockMethod == "gamesPlayed" ) {
				// The counters are set to exactly meet the criterion, so a later CheckForUnlock
				// agrees with the forced unlock.
				gamesPlayed = (UInt32)int.Parse( data.Value );
			}
			else if ( data.UnlockMethod == "allPresetsPlayed" ) {
				zoomPlayed = syncPlayed = voidPlayed = fadePlayed = true;
			}
			Unlock( data );
			break;
		}

		// Save whatever was unlocked
		Save();
	}

	/// <summary>
	/// Unlocks all unlockables (used for testing).
  /// </summary>
	public void UnlockAll() {
		// Fast forward game
		gamesPlayed = 1000;
		// 1000 games and all presets played satisfy every criterion whose gamesPlayed Value is
		// 1000 or less, so later checks stay consistent with the forced state.
		zoomPlayed = syncPlayed = voidPlayed = fadePlayed = true;

		// Unlock everything
		UnlockCriteriaData data = null;
		for ( int i = 0; i < unlockCriteria.data.Count; i++ ) {
			data = unlockCriteria.data[i];
			switch( data.Type ) {
				case "menu":
					if ( menuUnlocks.ContainsKey( data.Name ) ) {
						menuUnlocks[data.Name] = true;
					}
					else { menuUnlocks.Add( data.Name, true ); }
					break;
				case "rule":
					if ( ruleUnlocks.ContainsKey( data.Name ) ) {
						ruleUnlocks[data.Name] = true;
					}
					else { ruleUnlocks.Add( data.Name, true ); }
					break;
				case "sector":
					if ( sectorUnlocks.ContainsKey( data.Name ) ) {
						sectorUnlocks[data.Name] = true;
					}
					else { sectorUnlocks.Add( data.Name, true ); }
					break;
			}
			// OnUnlock is raised for every entry here, including ones that were already unlocked
			// and ones with an unknown type.
			if ( OnUnlock != null ) {
				OnUnlock( data );
			}
		}
		
		// Save whatever was unlocked
		Save();
		
		// If all rules unlocked, make achievement available
		if ( GetNumberOfRuleUnlocks() == ruleUnlocks.Count ) {
			Singleton<AchievementManager>.Instance.OnAllRulesUnlocked();
		}

		Debug.Log( "Everything Unlocked!" );
	}

  /// <summary>
  /// Determines whether or not menu has been unlocked.
  /// </summary>
	public bool IsMenuUnlocked( string menuName ) {
		bool unlocked = false;
		// Unknown names report false instead of throwing.
		if ( menuUnlocks.ContainsKey( menuName ) && menuUnlocks[menuName] ) { unlocked = true; }
		return unlocked;
	}

  /// <summary>
  /// Determines whether or not unlock's notification is visible.
  /// </summary>
	public bool IsUnlockNotificationVisible( string unlockName ) {
		bool visible = false;

		// Menu notifications are checked first. A name present in both menu and rule dictionaries
		// reports the menu flag.
		if ( menuNotifications.ContainsKey( unlockName ) ) {
			visible = menuNotifications[unlockName];
		}
		else if ( ruleNotifications.ContainsKey( unlockName ) ) {
			visible = ruleNotifications[unlockName];
		}

		return visible;
	}

	/// <summary>
	/// Hides specified unlock's notification.
  /// </summary>
	public void HideNotification( string unlockName ) {
		if ( menuNotifications.ContainsKey( unlockName ) ) {
			// The file is saved only when the flag actually changes, so repeated hides do not
			// rewrite it.
			if ( menuNotifications[unlockName] ) {
				menuNotifications[unlockName] = false;
				Save();
			}
		}
		else if ( ruleNotifications.ContainsKey( unlockName ) ) {
			if ( ruleNotifications[unlockName] ) {
				ruleNotifications[unlockName] = false;
				Save();
			}
		}
	}

	/// <summary>
	/// Determines whether or not specified rule signal has been unlocked.
  /// </summary>
	public bool IsRuleUnlocked( string ruleSignal ) {
		bool unlocked = false;
		if ( ruleUnlocks.ContainsKey( ruleSignal ) && ruleUnlocks[ruleSignal] ) { unlocked = true; }
		return unlocked;
	}

	/// <summary>
	/// Gets the number of rule unlocks.
  /// </summary>
	public int GetNumberOfRuleUnlocks() {
		int numUnlocks = 0;

		foreach ( string rule in ruleUnlocks.Keys ) {
			if ( ruleUnlocks[rule] ) { numUnlocks++; }
		}

		return numUnlocks;
	}

	/// <summary>
	/// Determines whether or not specified sector is unlocked.
  /// </summary>
	public bool IsSectorUnlocked( int sectorNum ) {
		// Sector 3 looks up "Sector3", so sector entries in the criteria must be named this way to
		// be found.
		string sector = "Sector" + sectorNum.ToString();
		bool unlocked = false;
		if ( sectorUnlocks.ContainsKey( sector ) ) { unlocked = sectorUnlocks[sector]; }
		return unlocked;
	}

	/// <summary>
	/// Gets the number of sector unlocks.
  /// </summary>
	public int GetNumberOfSectorUnlocks() {
		int numUnlocks = 0;

		foreach ( string sector in sectorUnlocks.Keys ) {
			if ( sectorUnlocks[sector] ) { numUnlocks++; }
		}

		return numUnlocks;
	}
}
