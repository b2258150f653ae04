/*
 * Endless mode with no timer, no timed respawn and no winner: deaths in a live round lower the
 * count, and once one or no players remain, the round is tied and a new one starts after TieDelay.
 */
using UnityEngine;

public class GameModeInfinite : GameMode
{
    protected override void EnableAssociatedComponents()
    {
        SetTimedRespawn(false);
        EnableTimer(false);
    }

    protected override void HandlePlayerDeath()
    {
        if(state != State.Running 
            && state != State.SuddenDeath 
            && state != State.RoundEnd) {
            return;
        }

        base.HandlePlayerDeath();

        //No need to wait for a readjust; Both players are immediately granted ties here
        if (numLivePlayers <= 1 && state != State.RoundEnd) {
            state = State.RoundEnd;
            NotifyRoundTied();
        }
    }

    protected override void NotifyRoundTied()
    {
        base.NotifyRoundTied();
        StartCoroutine("QueueNextRound", TieDelay);
    }

    protected override bool IsSuddenDeath()
    {
        return false;
    }
}
