/*
 * Time-limited mode. Each round starts the timer and timed respawn, and deaths are ignored until
 * sudden death. When the timer completes, a tie in GameData triggers sudden death; otherwise the
 * match ends at once. Sudden death kills every player whose rank value differs from the first
 * PlayerRanks entry and stops respawns. If one survivor remains past the grace period, they are
 * announced and the match ends after EndMatchDelay; if everyone dies, the top-ranked players are
 * respawned after TieDelay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameModeTimed : GameMode
{
    protected override void OnEnable()
    {
        // Hooked before base.OnEnable, which also runs EnableAssociatedComponents to switch the
        // timer on.
        timer.OnTimerComplete += HandleTimeOver;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        timer.OnTimerComplete -= HandleTimeOver;
        base.OnDisable();
    }

    protected override void StartRound()
    {
        SetTimedRespawn(true);
        timer.StartTimer();
        base.StartRound();        
    }

    protected override void EnableAssociatedComponents()
    {
        GetComponent<ShowRoundWinner>().enabled = false;
        EnableTimer(true);
    }

    

    private void HandleTimeOver()
    {
        if (IsSuddenDeath())
        {           
            TriggerSuddenDeath();
        }
        else
        {
            EndMatch();
        }
    }

    protected override void HandlePlayerDeath()
    {
        // Outside sudden death, deaths leave the live count alone, because timed respawn brings
        // players back.
        if(state != State.SuddenDeath) {
            return;
        }
        base.HandlePlayerDeath();

        if (numLivePlayers <= 0)
        {            
            StartCoroutine ("QueueForcedSpawn");
        } else if (numLivePlayers == 1 ) {
            StartCoroutine("SuddenDeathGracePeriod");
        }
    }

    private IEnumerator SuddenDeathGracePeriod()
    {
        float elapsed = 0;
        while (elapsed < LossGracePeriod)
        {
            if (numLivePlayers <= 0)
            {
                // If the last survivor also dies within the grace period, this coroutine stops,
                // and QueueForcedSpawn, started by that death, handles the round.
                yield break;
            }

            yield return null;
            elapsed += Time.deltaTime;
        }

        if (OnSuddenDeathWinnerDetermined != null) {
            int winner = DetermineRoundWinner();
            if (winner != -1) {
                OnSuddenDeathWinnerDetermined(winner);
                StartCoroutine("QueueEndMatch", EndMatchDelay);
            }
        }
    }

    private IEnumerator QueueForcedSpawn() {
        float elapsed = 0;
        while (elapsed < TieDelay) {
            yield return null;
            elapsed += Time.deltaTime;
        }
        ForceSuddenDeathSpawn();
    }

    private void ForceSuddenDeathSpawn() {
        // The count is rebuilt from zero. Example: PlayerRanks [(2,5),(0,5),(1,3)] spawns players
        // 2 and 0, giving a count of 2.
        numLivePlayers = 0;

        List<KeyValuePair<int, int>> keyPairs = gameData.PlayerRanks;
        for (int i = 0; i < keyPairs.Count; i++) {
            if (keyPairs[i].Value == keyPairs[0].Value ) {
                players[keyPairs[i].Key].GetComponentInChildren<PlayerSpawn>().Spawn();
                numLivePlayers++;
            }
        }
    }

    protected override void TriggerSuddenDeath()
    {
        base.TriggerSuddenDeath();
        KillNonTiedPlayers();
        // KillNonTiedPlayers has already disabled timed respawn for the killed players; this call
        // also stops it for the tied ones.
        SetTimedRespawn(false);
    }

    private void KillNonTiedPlayers()
    {
        // The count starts at NumPlayers and loses one per kill. Entry 0 is the reference, so with
        // values 5,5,3 the last player is killed and the count becomes NumPlayers - 1.
        numLivePlayers = gameData.NumPlayers;

        List<KeyValuePair<int, int>> keyPairs = gameData.PlayerRanks;
        for (int i = 1; i < keyPairs.Count; i++)
        {
            if (keyPairs[i].Value != keyPairs[0].Value)
            {
                players[keyPairs[i].Key].GetComponentInChildren<TimedRespawn>().enabled = false;
                players[keyPairs[i].Key].GetComponentInChildren<PlayerDeath>().Kill();
                numLivePlayers--;
            }
        }       
    }

    protected override bool IsSuddenDeath() {

        bool suddenDeath = false;        
        // Sudden death depends only on GameData's tie check, which is read when the timer
        // completes.
        if (gameData.IsTied()) {
            suddenDeath = true;
        }

        return suddenDeath;
    }

    protected override void EndMatch()
    {
        // Respawns are stopped before the base class clears players and locks ranks.
        SetTimedRespawn(false);
        base.EndMatch();
    }
    
    //Player Drop In
    //----------------------
    public override void HandlePlayerDropIn(int playerId)
    {
        // A player dropping in mid-match gets timed respawn like the others.
        players[playerId].GetComponentInChildren<TimedRespawn>().enabled = true;
        // one round a match: the queued player is added and spawned now, as StartRound does for the others
        gameData.AddQueuedPlayers();
        players[playerId].GetComponentInChildren<PlayerData>().RefreshSpawnPoint();
        players[playerId].GetComponentInChildren<PlayerSpawn>().Spawn();
        base.HandlePlayerDropIn(playerId);
    }
}
