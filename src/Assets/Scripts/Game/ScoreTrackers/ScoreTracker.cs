using UnityEngine;

/// <summary>
/// Base for the per-mode HUD score displays. Subclasses override only the hooks they score on; the
/// others stay no-ops.
/// </summary>
public abstract class ScoreTracker : MonoBehaviour
{
    public virtual GameObject Player
    {
        // Setter only. The player needs a PlayerData child, and playerId stays -1 until this runs.
        set
        {
            player = value;
            playerId = player.GetComponentInChildren<PlayerData>().PlayerID;
        }
    }

    public int Score
    {
        get
        {
            return score;
        }
    }

    protected GameObject player;
    protected int score;
    protected GameData gameData;
    protected bool isTracking;
    protected int playerId = -1;

    protected virtual void Awake()
    {
        gameData = Singleton<GameData>.Instance;

        tk2dSprite[] sprites = transform.GetComponentsInChildren<tk2dSprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            // Subclasses that set their own sorting orders later, e.g. in Start, override these
            // 7s.
            sprites[i].SortingOrder = 7;
        }

        tk2dTextMesh[] textMeshes = transform.GetComponentsInChildren<tk2dTextMesh>();
        for (int i = 0; i < textMeshes.Length; i++)
        {
            textMeshes[i].SortingOrder = 7;
        }
    }

    protected virtual void OnEnable()
    {
        // Tracking follows the enabled state. The base Reset also turns it back on.
        isTracking = true;
    }

    protected virtual void OnDisable()
    {
        isTracking = false;
    }

    /// <summary>
    /// Resets the score in between matches.
    /// </summary>
    public virtual void Reset()
    {
        score = 0;
        isTracking = true;
    }

    /// <summary>
    /// Adds points based on the game's needs for when a round is won.
    /// </summary>
    public virtual void HandleRoundWin()
    {
    }

    /// <summary>
    /// Disables tallying scores and sets things up until Sudden Death has a winner.
    /// </summary>
    public virtual void HandleSuddenDeath()
    {
    }

    /// <summary>
    /// Adds points based on the game's needs for when a Sudden Death match is won.
    /// </summary>
    public virtual void HandleSuddenDeathWon()
    {
    }

    /// <summary>
    /// Adds points based on the game's needs for when this player wallops another.
    /// </summary>
    protected virtual void HandleWallop()
    {
    }

    /// <summary>
    /// Adds points based on the game's needs for when this player is defeated.
    /// </summary>
    protected virtual void HandleDefeat()
    {
    }

    /// <summary>
    /// Adds points based on the game's needs for when this player crashes.
    /// </summary>
    protected virtual void HandleCrash()
    {
    }
}
