/*
 * Score tracker whose Reset does nothing, leaving score and isTracking unchanged.
 */
using UnityEngine;

public class SurvivalScoreTracker : ScoreTracker
{
    public override void Reset()
    {
        
    }
}
