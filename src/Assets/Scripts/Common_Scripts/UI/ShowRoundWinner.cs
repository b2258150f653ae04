using UnityEngine;

/// <summary>
/// Sends a message to displays the winner of the respective round.
/// </summary>
public class ShowRoundWinner : MessageBehaviour
{
    public delegate void RoundWinnerAction(int winnerIndex);
    public RoundWinnerAction OnRoundWinnerDetermined;

    private ManageGameState gameState;

    private void Awake()
    {
        // WARNING: The game will break if this name isn't updated every time the name changes.
        GameObject game = GameObject.Find("Game");
        if (game != null)
        {
            gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
        }
    }

    /// <summary>
    /// Grabs the player in the scene and queues them to be shown as the round winner.
    /// </summary>
    private void ShowWinner()
    {
        // -1 means none of Player0 to Player3 was visible. In that case no round is recorded and
        // no message or event is sent.
        int winner = DetermineRoundWinner();
        if (winner != -1)
        {
            Singleton<GameData>.Instance.AddRoundWon(winner);
            // The notification key carries the index, e.g. "WinnerMessage2" for player 2.
            Messenger.SendToListeners(new Message(gameObject, "ShowNotification", "WinnerMessage" + winner));

            // Show MatchWon message if this was the last needed round.
            if (Singleton<GameData>.Instance.GetNumRoundsWon(winner) == Singleton<GameData>.Instance.RoundsToWin)
            {
                Messenger.SendToListeners(new Message(gameObject, "MatchWon", string.Empty));
                // Ranks are locked once, on the round that brings the count to exactly
                // RoundsToWin.
                Singleton<GameData>.Instance.LockPlayerRanks();
            }

            // Tell any potential listeners that a winner was determined.
            if (OnRoundWinnerDetermined != null)
            {
                OnRoundWinnerDetermined(winner);
            }
        }
    }

    /// <summary>
    /// First player whose mesh renderer is enabled is considered the winner of the round.
    /// </summary>
    /// <returns>The winning player.</returns>
    private int DetermineRoundWinner()
    {
        // Scans IDs 0 to 3 in order, so if several players are visible the lowest index wins.
        for (int i = 0; i < 4; i++)
        {
            GameObject player = GameObject.Find("Player" + i.ToString());
            if (player)
            {
                if (player.GetComponentInChildren<MeshRenderer>().enabled)
                {
                    return i;
                }
            }
        }

        return -1;
    }
}
