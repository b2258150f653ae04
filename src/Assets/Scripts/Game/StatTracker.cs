using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton Object that keeps track of stats for the current round.
/// </summary>
public class StatTracker : Singleton<StatTracker> {
	// Every player has a set of stats for accumulation in the current round
	private Dictionary<string, float>[] playerStats = null;
    
  	// Players each get a badge at the end of a round
	private BadgeData[] badges = null;

	// StatTracker unlocks badges in the BadgeManager
	private BadgeManager badgeManager = null;

	// Players could end up with more than one highest or lowest stat to qualify them for a badge
	private List<string>[] highestStats = null;
	private List<string>[] lowestStats = null;

	void Awake() {
		// Create enough dictionaries to hold all player's stats
		playerStats = new Dictionary<string, float>[4];
		// Sized for exactly four players, so player IDs must be 0 to 3.
		for ( int i = 0; i < 4; i++ ) {
			playerStats[i] = new Dictionary<string, float>();
		}

		// Create badge array for one badge per player
		badges = new BadgeData[4];

		// Get a handle on the badge manager
		badgeManager = Singleton<BadgeManager>.Instance;

		// Create array of stat lists
		highestStats	= new List<string>[4];
		lowestStats		= new List<string>[4];
		for ( int i = 0; i < 4; i++ ) {
			highestStats[i]	= new List<string>();
			lowestStats[i]	= new List<string>();
		}
	}

  public void Reset() {
		// Go through all player stats and clear them off...
		for ( int i = 0; i < 4; i++ ) {
			// Clears only the stats. Winner lists and badges are rebuilt in DistributeBadges.
			playerStats[i].Clear();
		}
	}

	/// <summary>
  /// Increments the stat by 1.
  /// </summary>
	public void IncrementStat( int playerId, string statName ) {
		AddValueToStat( playerId, statName, 1 );
		
		// For testing purposes, show stat data
		Debug.Log( "Player " + playerId + " " + statName + ": " + playerStats[playerId][statName] );
	}

  /// <summary>
	/// Addes the specified value to a stat.
  /// </summary>
	public void AddValueToStat( int playerId, string statName, float value ) {
		Dictionary<string, float> stats = playerStats[playerId];

		// A missing stat starts at the added value.
		if ( stats.ContainsKey( statName ) ) {
			stats[statName] += value;
		}
		else {
			stats[statName] = value;
		}
	}

	/// <summary>
	/// Gets the stat value.
  /// </summary>
	public float GetStat( int playerId, string statName ) {
		Dictionary<string, float> stats = playerStats[playerId];

		// A stat that was never recorded reads as 0.
		float statValue = 0.0f;
		if ( stats.ContainsKey( statName ) ) {
			statValue = stats[statName];
		}

		return statValue;
	}

	/// <summary>
	/// Calculates percentage by dividing numeratorName by denominatorName.
  /// </summary>
	public void CalculatePercentageStat( int playerId, string statName, string numeratorName, string denominatorName ) {
		Dictionary<string, float> stats = playerStats[playerId];

		float num = GetStat( playerId, numeratorName );
		float denom = GetStat( playerId, denominatorName );

		// A zero denominator gives 0 instead of dividing; 3 hits from 4 shots gives 75.
		if ( denom > 0 ) {
			stats[statName] = num/denom * 100;
		}
		else {
			stats[statName] = 0;
		}
	}

	/// <summary>
	/// Gets the player ID with the highest value for specified stat.
  /// </summary>
	private int GetPlayerWithHighest( string statName ) {
		// Returns -1 when the top value is shared. Needs at least one enabled player. With a
		// single enabled player the loop never runs, so the result is -1 and no badge is awarded.
		int playerId = -1;								// If one player had highest value, this would be ID
		bool tied = false;
		
		int highestId = -1;		// Track which player has the highest of statName
		do {
			highestId++;
		} while ( !Singleton<GameData>.Instance.IsPlayerEnabled( highestId ) );

		for ( int i = highestId+1; i < 4; i++ ) {
			if ( !Singleton<GameData>.Instance.IsPlayerEnabled( i ) ) { continue; }

			// Check each player for highest stat
			float highestStatValue = GetStat ( highestId, statName );
			float checkStatValue = GetStat( i, statName );

			// Replace highest if current stat value is lower
			if ( highestStatValue < checkStatValue ) {
				highestId = i;
			}

			// Assign return value to highest ID if stats aren't equal
			tied = highestStatValue == checkStatValue || ( tied && highestStatValue > checkStatValue );
			playerId = tied ? -1 : highestId;
		}

		return playerId;
	}

	/// <summary>
	/// Gets the player ID with the lowest value for specified stat.
  /// </summary>
	private int GetPlayerWithLowest( string statName ) {
		// Returns -1 when the bottom value is shared. With a single enabled player the loop never
		// runs, so the result is -1.
		int playerId = -1;							// If one player had lowest value, this would be ID
		bool tied = false;
		
		int lowestId = -1;						// Track which player has the lowest of statName
		do {
			lowestId++;
		} while ( !Singleton<GameData>.Instance.IsPlayerEnabled( lowestId ) );

		for ( int i = lowestId+1; i < 4; i++ ) {
			if ( !Singleton<GameData>.Instance.IsPlayerEnabled( i ) ) { continue; }

			// Check each player for lowest stat
			float lowestStatValue = GetStat ( lowestId, statName );
			float checkStatValue = GetStat( i, statName );

			// Replace lowest if current stat value is higher
			if ( lowestStatValue > checkStatValue ) {
				lowestId = i;
			}

			// Assign return value to lowest ID if stats aren't equal
			tied = lowestStatValue == checkStatValue || ( tied && lowestStatValue < checkStatValue );
			playerId = tied ? -1 : lowestId;
		}

		return playerId;
	}

	/// <summary>
	/// Distributes the badges.
  /// </summary>
	public void DistributeBadges() {
		// Winners must be found before badges are picked from their lists.
		DetermineStatWinners();
		SelectBadges();
	}

  /// <summary>
  /// Selects the badges.
  /// </summary>
	void SelectBadges() {
		// Iterate enabled players
		for ( int i = 0; i < 4; i++ ) {
			if ( !Singleton<GameData>.Instance.IsPlayerEnabled( i ) ) { continue; }
			
			string statName = string.Empty;		// The stat that qualifies player for a badge
			string lowOrHigh = string.Empty;	// Either "highest" or "lowest"

			// Roll the dice on whether to get high or low badge
			float rand = UnityEngine.Random.Range( 1.0f, 100.0f	);
			if ( rand <= 50.0f ) {
				lowOrHigh = "highest";
				statName = GetRandomHighestStat( i );
			}
			else {
				lowOrHigh = "lowest";
				statName = GetRandomLowestStat( i );
			}
			
			// If stat name empty, try switching to other badge
			if ( statName == string.Empty ) {
				if ( lowOrHigh == "highest" ) {
					lowOrHigh = "lowest";
					statName = GetRandomLowestStat( i );
				}
				else {
					lowOrHigh = "highest";
					statName = GetRandomHighestStat( i );
				}
			}

			// If player still has no stat for badge, skip this player
			badges[i] = null;
			if ( statName == string.Empty ) { continue; }
			
			// Use the badge manager to unlock a random badge
			badges[i] = badgeManager.GetBadgeByStat( statName, lowOrHigh );
		}
	}

  /// <summary>
  /// Determines which stat is highest for a player with a random number generator.
  /// </summary>
  string GetRandomHighestStat( int playerId ) {
		if ( highestStats[playerId].Count > 0 ) {
			// The integer Range excludes its maximum, so the index stays inside the list.
			int index = UnityEngine.Random.Range( 0, highestStats[playerId].Count );
			return highestStats[playerId][index];
		}
		
		// No badges for this player
		return string.Empty;
	}

  /// <summary>
  /// Determines which stat is lowest for a player with a random number generator.
  /// </summary>
  string GetRandomLowestStat( int playerId ) {
		if ( lowestStats[playerId].Count > 0 ) {
			int index = UnityEngine.Random.Range( 0, lowestStats[playerId].Count );
			return lowestStats[playerId][index];
		}
		
		// No badges for this player
		return string.Empty;
	}

	/// <summary>
	/// Determines which stats belong to which players.
  /// </summary>
	void DetermineStatWinners() {
		// Clear stats collection first
		for ( int i = 0; i < 4; i++ ) {
			highestStats[i].Clear();
			lowestStats[i].Clear();
		}

		// Find out who gets the badges
		AssignHighestStatHolder( "ShotsFired" );
		AssignHighestStatHolder( "Accuracy" );
		AssignHighestStatHolder( "TimeThrusting" );
		AssignHighestStatHolder( "Crashes" );
		AssignHighestStatHolder( "Wallops" );
		AssignHighestStatHolder( "Defeats" );

		for ( int i = 0; i < highestStats.Length; i++ ) {
			for ( int j = 0; j < highestStats[i].Count; j++ ) {
				Debug.Log( "Player " + i + "High: " + highestStats[i][j] );
			}
		}

		// Crashes and Wallops have only highest-value badges.
		AssignLowestStatHolder( "ShotsFired" );
		AssignLowestStatHolder( "Accuracy" );
		AssignLowestStatHolder( "TimeThrusting" );
		AssignLowestStatHolder( "Defeats" );
		
		for ( int i = 0; i < lowestStats.Length; i++ ) {
			for ( int j = 0; j < lowestStats[i].Count; j++ ) {
				Debug.Log( "Player " + i + "Low: " + lowestStats[i][j] );
			}
		}
	}

  /// <summary>
  /// Checks which player has highest value for a stat and makes that player a candidate for that particular stat's badge.
  /// </summary>
	void AssignHighestStatHolder( string statName ) {
		int playerId = -1;
		playerId = GetPlayerWithHighest( statName );

		// At least one player has highest and is not tied with anyone else
		// They are a candidate for this badge
		if ( playerId != -1 ) {
			highestStats[playerId].Add( statName );
		}
	}

	/// <summary>
  /// Checks which player has lowest value for a stat and makes that player a candidate for that particular stat's badge.
  /// </summary>
	void AssignLowestStatHolder( string statName ) {
		int playerId = -1;
		playerId = GetPlayerWithLowest( statName );

		// At least one player has lowest and is not tied with anyone else
		// They are a candidate for this badge
		if ( playerId != -1 ) {
			lowestStats[playerId].Add( statName );
		}
	}

	/// <summary>
  /// Gets the badge assigned to player at the end of the round.
  /// </summary>
	public BadgeData GetAssignedBadge( int playerId ) {
		BadgeData badge = null;
		// Disabled players always get null.
		if ( Singleton<GameData>.Instance.IsPlayerEnabled( playerId ) ) {
			badge = badges[playerId];
		}
		return badge;
	}
}
