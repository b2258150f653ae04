using UnityEngine;

public class TimedScoreTracker : ScoreTracker
{
    public override GameObject Player
    {
        set
        {
            base.Player = value;
        }
    }

    private ChangeColorOnPlayerDeath dotColorChanger;
    private tk2dTextMesh scoreText;
    
    /// <summary>
    /// scoreText must be found here, because RefreshScoreText relies on a ScoreDot child with a
    /// tk2dTextMesh.
    /// </summary>
    private void Awake()
    {
        Transform scoreDot = transform.FindChild("ScoreDot");
        if (scoreDot != null)
        {
            scoreText = scoreDot.GetComponentInChildren<tk2dTextMesh>();
            scoreDot.GetComponentInChildren<ChangeColorOnPlayerDeath>().Player = player;
        }

        base.Awake();
    }

    protected override void OnEnable()
    {
        // No events are hooked if Player was not set before enabling.
        if (player != null)
        {
            player.GetComponentInChildren<ShootBullet>().OnWallop += HandleWallop;
            player.GetComponentInChildren<PlayerDeath>().OnDeathByBullet += HandleDefeat;
            player.GetComponentInChildren<PlayerDeath>().OnDeathByObstacle += HandleCrash;
        }

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        // Each component is checked separately, so unsubscribing still happens if one of them is
        // missing.
        if (player != null)
        {
            ShootBullet sb = player.GetComponentInChildren<ShootBullet>();
            PlayerDeath pd = player.GetComponentInChildren<PlayerDeath>();

            if (sb != null)
            {
                sb.OnWallop -= HandleWallop;
            }

            if (pd != null)
            {
                pd.OnDeathByBullet -= HandleDefeat;
                pd.OnDeathByObstacle -= HandleCrash;
            }
        }

        base.OnDisable();
    }

    /// <summary>
    /// If this player wallops another, their score goes up.
    /// </summary>
    protected override void HandleWallop()
    {
        // Scoring: a wallop gives +1, being shot gives -1 and a crash gives -2. The score may go
        // negative.
        if (isTracking)
        {
            ChangeScore(1);
        }
    }

    /// <summary>
    /// If this player is shot by another, their score goes down.
    /// </summary>
    protected override void HandleDefeat()
    {
        if (isTracking)
        {
            ChangeScore(-1);
        }
    }

    /// <summary>
    /// If this player crashes, their score goes down.
    /// </summary>
    protected override void HandleCrash()
    {
        if (isTracking)
        {
            ChangeScore(-2);
        }
    }

    /// <summary>
    /// Resets the score in between matches.
    /// </summary>
    public override void Reset()
    {
        // Subtracts the whole score from GameData as well, e.g. a score of 3 sends -3.
        ChangeScore(-score);
    }

    /// <summary>
    /// Stops counting points until reaching Sudden Death has a winner.
    /// </summary>
    public override void HandleSuddenDeath()
    {
        // Wallops, defeats and crashes are ignored until the tracker is re-enabled.
        // HandleSuddenDeathWon still scores during this time.
        isTracking = false;
    }

    /// <summary>
    /// Gives the player a point if they won Sudden Death.
    /// </summary>
    public override void HandleSuddenDeathWon()
    {
        ChangeScore(1);
    }

    /// <summary>
    /// Updates this player's score.
    /// </summary>
    /// <param name="delta">The amount by which to move the score.</param>
    private void ChangeScore(int delta)
    {
        // The local score and GameData's total always move by the same delta.
        score += delta;
        gameData.AddPlayerScore(playerId, delta);

        RefreshScoreText();
    }

    private void RefreshScoreText()
    {
        scoreText.text = score.ToString();
    }
}
