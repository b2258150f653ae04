using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class for keeping track of game data that needs to persist through scenes and between play sessions.
/// </summary>
public class GameData : Singleton<GameData>
{
    // Contains player IDs and whether they are enabled.
    private Dictionary<int, bool> playersEnabled;

    // Contains player IDs and customized names.
    private Dictionary<int, string> playerNames;

    // Contains player IDs and the amount of rounds won.
    private Dictionary<int, int> roundsWon;

    // Contains player IDs and their in-game ranks.
    private Dictionary<int, int> playerRanks;

    // Contains player IDs and the amount of score points they've earned.
    private Dictionary<int, int> playerScores;

    // Contains player IDs and their finalized match ranks.
    private Dictionary<int, int> playerFinalRanks;

    private Queue<int> queuedPlayers;

    private float timeLimit;
    private int respawns;
    private int matchesPlayed;
    private bool randomizedSector;

    /// <summary>
    /// Number denoting the sector being played. -1 means no selection has been made yet.
    /// </summary>
    private int sectorNumber = -1;

    private int lastStage = -1;

    /// <summary>
    /// The number of rounds a player must win in order to be the match/overall winner. -1 means no selection has been made yet.
    /// </summary>
    private int roundsToWin = -1;

    /// <summary>
    /// The number of matches a player must win in order to be the overall winner. 1 by default for single elimination.
    /// </summary>
    private int numMatches = 1;

    /// <summary>
    /// Number representing the level select panel that has been chosen. Defaults to -1 to show that none has been chosen.
    /// </summary>
    private int panelSelected = -1;

    private C.GameMode gameMode = C.GameMode.None;
    private C.GameType gameType;

    // In-order list of RuleDatas for ruleset generation and execution.
    private List<RuleData> ruleset;

    // ID of stage to be forced into the selection.
    private int forcedStage = -1;

    // Whether or not we're forcing a stage.
    private bool forceStage;

    // In addition to testing harnesses, this is to keep track of which menu first selected a game mode, so we can get back to it easily.
    private C.MainMenu openingMenu;

    private bool isOnline;

    /// <summary>
    /// Each enable rebuilds all collections, dropping players, names, scores and queued players.
    /// roundsToWin becomes 5 here rather than its declared -1.
    /// </summary>
    private void OnEnable()
    {
        // Initialize the player dictionary.
        playersEnabled = new Dictionary<int, bool>();

        playerNames = new Dictionary<int, string>();

        roundsWon = new Dictionary<int, int>();

        playerRanks = new Dictionary<int, int>();

        playerScores = new Dictionary<int, int>();

        playerFinalRanks = new Dictionary<int, int>();

        queuedPlayers = new Queue<int>();

        sectorNumber = -1;
        roundsToWin = 5;
        numMatches = 1;
        panelSelected = -1;
        matchesPlayed = 0;
        gameType = C.GameType.None;
        gameMode = C.GameMode.None;

        ruleset = new List<RuleData>();

        // Keeps this object alive across scene loads, so its data survives them.
        DontDestroyOnLoad(this.gameObject);
    }
    
    /// <summary>
    /// Somewhere around where players are registered, they can add themselves to this data object's dictionary. These player IDs are persistent
    /// across all scenes, so once they are added to the list they will remain there until the GameData object is destroyed or they are removed.
    /// </summary>
    /// <param name="playerId">The ID of the player to add.</param>
    public void AddPlayer(int playerId)
    {
        // Dictionary.Add throws ArgumentException if the ID is already registered.
        playersEnabled.Add(playerId, true);
    }

    /// <summary>
    /// Queues a player to be added before the next match.
    /// </summary>
    /// <param name="playerId">Player to add.</param>
    public void QueuePlayerToAdd(int playerId)
    {
        // An ID that is already enabled or already queued is ignored, so the queue never holds
        // duplicates.
        if (!playersEnabled.ContainsKey(playerId))
        {
            if (!queuedPlayers.Contains(playerId))
            {
                queuedPlayers.Enqueue(playerId);
            }
        }
    }

    /// <summary>
    /// Adds any players that were queued up to be added before the match begins.
    /// </summary>
    public void AddQueuedPlayers()
    {
        // Drains the queue in arrival order and leaves it empty.
        while (queuedPlayers.Count > 0)
        {
            AddPlayer(queuedPlayers.Dequeue());
        }
    }

    /// <summary>
    /// Checks if a player is queued up to be added.
    /// </summary>
    public bool IsPlayerQueued(int playerId)
    {
        return queuedPlayers.Contains(playerId);
    }

    /// <summary>
    /// Removes a player from the list currently in the game.
    /// </summary>
    /// <param name="playerId">The ID of the player to remove.</param>
    public void RemovePlayer(int playerId)
    {
        // Unknown IDs are ignored. The player's name, score and rank entries are left in place.
        playersEnabled.Remove(playerId);
    }

    /// <summary>
    /// Adds the display name for the given playerId.
    /// </summary>
    /// <param name="playerId">The player id the name is tied to.</param>
    /// <param name="name">The desired display name for the player.</param>
    public void AddPlayerName(int playerId, string name)
    {
        if (!playerNames.ContainsKey(playerId))
        {
            playerNames.Add(playerId, name);
        }
        else
        {
            playerNames[playerId] = name;
        }
    }

    /// <summary>
    /// Removes the given player from the map of appropriate names.
    /// </summary>
    /// <param name="playerId">The player id to be removed.</param>
    public void RemovePlayerName(int playerId)
    {
        playerNames.Remove(playerId);
    }

    /// <summary>
    /// Adds a won round to the player.
    /// </summary>
    /// <param name="playerId">The unique player ID to add a won round to.</param>
    public void AddRoundWon(int playerId)
    {
        // A player's first win creates the entry at 1.
        if (roundsWon.ContainsKey(playerId))
        {
            roundsWon[playerId]++;
        }
        else
        {
            roundsWon.Add(playerId, 1);
        }
    }

    /// <summary>
    /// Removes the player from the round's won queue.
    /// </summary>
    /// <param name="playerId">The unique player ID to remove.</param>
    public void RemoveRoundWon(int playerId)
    {
        roundsWon.Remove(playerId);
    }

    /// <summary>
    /// Resets the persistent game data.
    /// </summary>
    public void Reset()
    {
        // Runs first, so queued players are drained into playersEnabled before it is cleared,
        // which discards them as well.
        ResetForMatch();

        // Remove any player slots.
        playersEnabled.Clear();
        playerNames.Clear();
        
        gameType = C.GameType.None;

        gameMode = C.GameMode.None;

        // roundsToWin, timeLimit, respawns, ruleset, openingMenu and isOnline are left unchanged.
        matchesPlayed = 0;
        numMatches = 1;
        panelSelected = -1;
        randomizedSector = false;
		sectorNumber = -1;
        forceStage = false;
        forcedStage = -1;
    }

    /// <summary>
    /// For resetting the game data between matches and rounds while still being in the same general "server" session.
    /// </summary>
    public void ResetForMatch()
    {
        // Adds queued players so we have the right total number for the results show.
        AddQueuedPlayers();

        // Enabled players and their names survive; only the per-match tallies are cleared.
        roundsWon.Clear();
        playerRanks.Clear();
        playerScores.Clear();
    }

    /// <summary>
    /// Denotes whether a specific player is currently enabled.
    /// </summary>
    /// <param name="playerId">The playerId to check for.</param>
    /// <returns>Is the given player registered and enabled?</returns>
    public bool IsPlayerEnabled(int playerId)
    {
        // Unknown IDs count as disabled.
        if (playersEnabled.ContainsKey(playerId))
        {
            return playersEnabled[playerId];
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the number of rounds won for the specified player.
    /// </summary>
    /// <param name="playerId">Player to get the won rounds for.</param>
    /// <returns>Player's won rounds.</returns>
    public int GetNumRoundsWon(int playerId)
    {
        if (roundsWon.ContainsKey(playerId))
        {
            return roundsWon[playerId];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Gets the display name for the given playerId.
    /// </summary>
    /// <param name="playerId">The player id of interest.</param>
    /// <returns>The display name for the given player id.</returns>
    public string GetPlayerName(int playerId)
    {
        if (playerNames.ContainsKey(playerId))
        {
            return playerNames[playerId];
        }

        // A player without a name gets an empty string instead of an exception.
        return string.Empty;
    }

    /// <summary>
    /// Assigns ranks to all players in order of highest match score to lowest.
    /// </summary>
    public void LockPlayerRanks()
    {
        // Reset the ranks so no data is overwritten or accumulated between Sudden Death repetitions.
        playerRanks.Clear();

        // Only IDs 0 to 3 are ranked; any other enabled IDs receive no rank.
        List<int> remaining = new List<int>();

        // Add all enabled players to a list.
        for (int i = 0; i < 4; i++)
        {
            if (IsPlayerEnabled(i))
            {
                remaining.Add(i);
            }
        }

        // Create a list sorted by player ranking.
        List<int> sortedPlayers = new List<int>();
        // Selection sort by descending score. The strict comparison keeps the lower ID first when
        // scores tie.
        while (remaining.Count > 1)
        {
            int nextPlayer = remaining[0];

            for (int i = 1; i < remaining.Count; i++)
            {
                // Compare the player's score with the next player's, out of all remaining players.
                if (GetPlayerScore(remaining[i]) > GetPlayerScore(nextPlayer))
                {
                    nextPlayer = remaining[i];
                }
            }

            sortedPlayers.Add(nextPlayer);
            remaining.Remove(nextPlayer);
        }

        // Get the last one after all of the others have been sorted.
        sortedPlayers.Add(remaining[0]);
        remaining.Remove(remaining[0]);

        // Add all sorted players to the playerRanks dictionary with their proper rankings.
        int rank = 1;
        // Ranks are dense. Scores 5, 3, 3, 1 give ranks 1, 2, 2, 3, with no gap after the tie.
        for (int i = 0; i < sortedPlayers.Count; i++)
        {
            playerRanks[sortedPlayers[i]] = rank;

            // Move to the next rank only when the next player's score is lower, so tied players share a rank.
            if (i < sortedPlayers.Count - 1 && GetPlayerScore(sortedPlayers[i]) > GetPlayerScore(sortedPlayers[i + 1]))
            {
                rank++;
            }
        }
    }

    /// <summary>
    /// Increments the respective player's score based on earned points in the given match.
    /// </summary>
    /// <param name="playerId">The unique identifier of the player to add points to.</param>
    /// <param name="points">The amount of points to add.</param>
    public void AddPlayerScore(int playerId, int points)
    {
        // points may be negative. The first call for an ID starts that player's total at points.
        if (!playerScores.ContainsKey(playerId))
        {
            playerScores.Add(playerId, points);
        }
        else
        {
            playerScores[playerId] += points;
        }
    }
    
    /// <summary>
    /// Checks if the overall winner is tied with any other player.
    /// </summary>
    public bool IsTied()
    {
        // Ranks are rebuilt from the current scores before the first two entries are compared.
        LockPlayerRanks();

        return PlayerRanks[0].Value == PlayerRanks[1].Value;
    }

    /// <summary>
    /// True only when a winner exists with exactly 5 points and every other enabled player among
    /// IDs 0 to 3 has 0 or fewer.
    /// </summary>
    public bool IsShutout()
    {
        bool shutout = true;

        if (Winner == -1 || GetPlayerScore(Winner) != 5)
        {
            shutout = false;
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                if (i == Winner)
                {
                    continue;
                }

                if (IsPlayerEnabled(i) && GetPlayerScore(i) > 0)
                {
                    shutout = false;
                    break;
                }
            }
        }

        return shutout;
    }

    public int GetPlayerScore(int playerId)
    {
        if (playerScores.ContainsKey(playerId))
        {
            return playerScores[playerId];
        }
        else
        {
            // A player with no score entry reads as 0.
            return 0;
        }
    }

    /// <summary>
    /// Returns the list of player rankings.
    /// </summary>
    public List<KeyValuePair<int, int>> PlayerRanks
    {
        get
        {
            // Returns a new list on each call, so editing it does not change the stored ranks.
            return playerRanks.ToList<KeyValuePair<int, int>>();
        }
    }

    public int GetPlayerRank(int playerId)
    {
        if (playerRanks.ContainsKey(playerId))
        {
            return playerRanks[playerId];
        }
        else
        {
            // 0 means unranked, since assigned ranks start at 1.
            return 0;
        }
    }

    /// <summary>
    /// Returns the index of the first ranked player if enabled, otherwise -1.
    /// </summary>
    public int Winner
    {
        get
        {
            // Returns -1 when the first ranked player has since been removed.
            int winner = PlayerRanks[0].Key;
            if (IsPlayerEnabled(winner))
            {
                return winner;
            }

            return -1;
        }
    }

    /// <summary>
    /// Gets the winner's display name.
    /// </summary>
    public string WinnerName
    {
        get
        {
            // Throws KeyNotFoundException if the winner has no registered name, including when
            // Winner is -1.
            return playerNames[Winner];
        }
    }

    /// <summary>
    /// Gets the winner's color.
    /// </summary>
    public Color WinnerColor
    {
        get
        {
            return C.PlayerColors[Winner];
        }
    }

    /// <summary>
    /// Gets the number of the sector to be played.
    /// </summary>
    public int SectorNumber
    {
        get
        {
            return sectorNumber;
        }
        set
        {
            sectorNumber = value;
        }
    }

    public bool RandomizedSector
    {
        set
        {
            randomizedSector = value;
        }
        get
        {
            return randomizedSector;
        }
    }

    public C.GameType GameType
    {
        get
        {
            return gameType;
        }
        set
        {
            gameType = value;
        }
    }

    /// <summary>
    /// Gets/sets the game mode of the current session.
    /// </summary>
    public C.GameMode GameMode
    {
        get
        {
            return C.GameMode.Standard;
        }
        set
        {
            gameMode = value;
        }
    }

    public int NumPlayers
    {
        get
        {
            // Counts registered players only; queued players are counted by QueuedPlayers.
            return playersEnabled.Count;
        }
    }

    /// <summary>
    /// The number of players queued up to be added before the next match.
    /// </summary>
    public int QueuedPlayers
    {
        get
        {
            return queuedPlayers.Count;
        }
    }

    public List<RuleData> Ruleset
    {
        get
        {
            return ruleset;
        }
        set
        {
            // Stores the caller's list itself, so later changes made to that list show here.
            ruleset = value;
        }
    }

    public int RoundsToWin
    {
        get
        {
            return roundsToWin;
        }
        set
        {
            roundsToWin = value;
        }
    }

    public float TimeLimit
    {
        get
        {
            return timeLimit;
        }
        set
        {
            timeLimit = value;
        }
    }

    public int Respawns
    {
        get
        {
            return respawns;
        }
        set
        {
            respawns = value;
        }
    }

    public int NumMatches
    {
        get
        {
            return numMatches;
        }
        set
        {
            numMatches = value;
        }
    }

    public void IncrementMatchesPlayed()
    {
        matchesPlayed++;
    }

    /// <summary>
    /// Reset zeroes this count; ResetForMatch does not.
    /// </summary>
    public int MatchesPlayed
    {
        get
        {
            return matchesPlayed;
        }
        set
        {
            matchesPlayed = value;
        }
    }

    public int PanelSelected
    {
        get
        {
            return panelSelected;
        }
        set
        {
            panelSelected = value;
        }
    }

    /// <summary>
    /// The menu panel that started the active game session.
    /// </summary>
    public C.MainMenu OpeningMenu
    {
        // Reset leaves this unchanged, so the menu that opened the session can still be returned
        // to.
        get
        {
            return openingMenu;
        }
        set
        {
            openingMenu = value;
        }
    }

    /// <summary>
    /// Returns true if the game is being played online.
    /// </summary>
    public bool IsOnline
    {
        get
        {
            return isOnline;
        }
        set
        {
            isOnline = value;
        }
    }

    /// <summary>
    /// Whether or not we're forcing a specific stage selection.
    /// </summary>
    public bool ForceStage
    {
        get
        {
            return forceStage;
        }
    }

    /// <summary>
    /// ID of the stage we're forcing to be selected.
    /// </summary>
    public int ForcedStage
    {
        get
        {
            return forcedStage;
        }
    }

    /// <summary>
    /// Method for setting forceStage to ID in use, generally for testing purposes.
    /// </summary>
    /// <param name="stageOverride">ID of the stage we want to force to be selected.</param>
    public void OverrideStageSelection(int stageOverride)
    {
        // forceStage and forcedStage are always set together, and ForcedStage is -1 whenever no
        // stage is forced.
        forceStage = true;
        forcedStage = stageOverride;
    }

    public void ClearForcedStage()
    {
        forceStage = false;
        forcedStage = -1;
    }
}
