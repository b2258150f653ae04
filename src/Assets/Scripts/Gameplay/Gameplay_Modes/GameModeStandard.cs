using UnityEngine;
using System.Collections;
public class GameModeStandard : GameMode
{
    protected override void EnableAssociatedComponents()
    {
        GetComponent<ShowRoundWinner>().enabled = true;
        SetTimedRespawn(false);
        EnableTimer(false);
    }

    //Gameplay Flow: StartRound
    //------------------
    protected override void StartRound()
    {
        base.StartRound();

        // This runs after the base spawn, so numLivePlayers already holds the new round's count.
        if (IsSuddenDeath())
            TriggerSuddenDeath();
    }


    protected override void NotifyRoundWon()
    {
        base.NotifyRoundWon();

        if (IsMatchOver()) { 
            StartCoroutine("QueueEndMatch", EndMatchDelay);
        } else { 
            StartCoroutine("QueueNextRound", WinDelay);
        }
    }

    protected override void NotifyRoundTied()
    {
        base.NotifyRoundTied();
        StartCoroutine("QueueNextRound", TieDelay);
    }

    protected override void HandlePlayerDeath()
    {
        if(state != State.Running 
            && state != State.SuddenDeath
            && state != State.RoundEnd){
            return;
        }

        base.HandlePlayerDeath();

        //NOTE: Due to possible simultaneous death, we need to check again in a bit.
        //"Last man standing" wins are always granted a bit later to avoid this problem, particularly in
        //narrowly-acquired last-man standing wins.
        if (numLivePlayers == 1) { 
            // Deaths in RoundEnd are still counted, so the grace period can see a double death.
            state = State.RoundEnd;
            StartCoroutine("GracePeriodCountdown");
        }
    }

    protected override bool IsSuddenDeath() {
        bool suddenDeath = true;
        // Only ids 0 to 3 are checked. Sudden death needs every enabled player to be one win
        // short, e.g. RoundsToWin 3 with all enabled scores at 2.
        for(int i = 0; i < 4; i++){
            if (gameData.IsPlayerEnabled(i)
                && numLivePlayers > 1
                && gameData.GetPlayerScore(i) != (gameData.RoundsToWin -1)) {
                
                suddenDeath = false; 
                break; 
            }
        }
        return suddenDeath;
    }

    protected override bool IsMatchOver() {
        bool matchOver = false;
        // This runs after base.NotifyRoundWon, so any score change made by the win delegates is
        // already visible here.
        if (lastRoundWinner != -1 && 
			gameData.GetPlayerScore (lastRoundWinner) == gameData.RoundsToWin) {			
			matchOver = true;
		}
		return matchOver;
    }

    private IEnumerator GracePeriodCountdown()
    {
        float elapsed = 0;
        while (elapsed < LossGracePeriod)
        {
            // A zero count inside the window means the last survivor died as well, so the round
            // becomes a tie.
            if (numLivePlayers <= 0)
            {
                NotifyRoundTied();
                StopCoroutine("GracePeriodCountdown");
            }

            yield return null;
            elapsed += Time.deltaTime;
        }

        //By here, players accidental doubledeath cases have been dealt with.
        //if we have a live player 
        NotifyRoundWon();
    }

    //Player Drop In
    //----------------------
    public override void HandlePlayerDropIn(int playerId)
    {
        // Standard rounds have no timed respawn, so a dropped-in player waits until the next round
        // spawns them.
        players[playerId].GetComponentInChildren<TimedRespawn>().enabled = false;
        base.HandlePlayerDropIn(playerId);
    }
}
