/*
 * Pulls the ship toward a black hole each frame while a hole is assigned through TargetHole, that
 * hole is active and the game is not paused. The target is cleared on death, on clear, when a fall
 * into a hole completes, and at the current game mode's round end. When the game state reports a
 * mode change, the round-end subscription moves from the previous mode to the new one.
 */
using UnityEngine;

public class PlayerGravityPull : MonoBehaviour {


    /////

    #region class variables

    private ManageGameState gameState;

    /// <summary>
    /// Black hole this player will head toward. Null if not in a gravity sector
    /// </summary>
    Hole targetHole;

    /// <summary>
    /// ref to our PlayerThrust
    /// </summary>
    private PlayerThrust thrust;


    #endregion //variables

    #region mono

    void Awake()
    {
        // With no object named Game, gameState stays null and the mode-change and round-over hooks
        // are skipped.
        GameObject gameInstance = GameObject.Find("Game");
        if (gameInstance != null)
            gameState = gameInstance.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
        thrust = GetComponent<PlayerThrust>();
    }

    void OnEnable()
    {
        GetComponent<PlayerDeath>().OnPlayerDeath += ReleaseTarget;
        GetComponent<PlayerDeath>().OnPlayerClear += ReleaseTarget;
        GetComponent<FallIntoHole>().OnFallComplete += ReleaseTarget;

        if (gameState != null)
        {
            gameState.OnGameModeChanged += RefreshEventSubscriptions;

            if (gameState.CurrentGameMode != null)
            {
                gameState.CurrentGameMode.OnRoundOver += ReleaseTarget;
            }
        }

    }

    void OnDisable()
    {
        GetComponent<PlayerDeath>().OnPlayerDeath -= ReleaseTarget;
        GetComponent<PlayerDeath>().OnPlayerClear -= ReleaseTarget;
        GetComponent<FallIntoHole>().OnFallComplete -= ReleaseTarget;

        if (gameState != null)
        {
            gameState.OnGameModeChanged -= RefreshEventSubscriptions;

            if (gameState.CurrentGameMode != null)
            {
                gameState.CurrentGameMode.OnRoundOver -= ReleaseTarget;
            }
        }

    }

    /// <summary>
    /// Moves the round-over subscription so that only the active mode's round end clears the
    /// target, and the old mode's handler is not left attached.
    /// </summary>
    private void RefreshEventSubscriptions()
    {
        if (gameState.PrevMode != null)
        {
            gameState.PrevMode.OnRoundOver -= ReleaseTarget;
        }

        if (gameState.CurrentGameMode != null)
        {
            gameState.CurrentGameMode.OnRoundOver += ReleaseTarget;
        }
    }

    private void ReleaseTarget()
    {
        targetHole = null;
    }

	
    void Update ()
    {
        // the hole's gravity well draws the ship toward its centre
        if (targetHole != null && targetHole.IsActive && !Singleton<PauseManager>.Instance.Paused)
        {
            Vector2 toHole = targetHole.transform.position - transform.position;
            // The force scales with frame time, so a hole with GravityPull 10 adds a push of
            // magnitude 0.5 toward its centre over a 0.05 s frame, whatever the distance.
            thrust.AddForce(toHole.normalized * targetHole.GravityPull * Time.deltaTime);
        }
	}

    #endregion

    #region mutators

    public Hole TargetHole
    {
        set { targetHole = value; }
    }

    #endregion
}
