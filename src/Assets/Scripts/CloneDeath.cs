/*
 * Kills a clone when its owning player dies or falls into a hole, or when the current game mode
 * starts a round, ends a match or ends one early. Killing it plays an explosion, resets its sticky
 * line and raises OnCloneDeath. Game-mode subscriptions follow mode changes, moving from PrevMode
 * to CurrentGameMode on OnGameModeChanged. The owner is set through the Player property, which
 * swaps the death subscriptions.
 */
using UnityEngine;

public class CloneDeath : MonoBehaviour {
	public delegate void CloneDeathAction();
	public CloneDeathAction OnCloneDeath;

	private ShowDeathEffect deathEffect;
    private PlayerDeath playerDeath;
    private FallIntoHole holeDeath;
	private ManageGameState gameState;

	void Awake() {
		deathEffect = GetComponent<ShowDeathEffect>();
		GameObject game = GameObject.Find("Game");

		if (game != null) {
			// Stays null when no "Game" object exists; every game-state subscription is then
			// skipped.
			gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
	}

	void OnEnable() {
        if (gameState != null) {
            gameState.OnGameModeChanged += RefreshEventSubscriptions;
            if (gameState.CurrentGameMode != null) {
                gameState.CurrentGameMode.OnRoundStart += KillClone;
                gameState.CurrentGameMode.OnMatchOver += KillClone;
                gameState.CurrentGameMode.OnEarlyMatchEnding += KillClone;
            }
        }
    }

	void OnDisable() {
        if (gameState != null) {
            gameState.OnGameModeChanged -= RefreshEventSubscriptions;
            if (gameState.CurrentGameMode != null) {
                gameState.CurrentGameMode.OnRoundStart -= KillClone;
                gameState.CurrentGameMode.OnMatchOver -= KillClone;
                gameState.CurrentGameMode.OnEarlyMatchEnding -= KillClone;
            }
        }
    }

	private void RefreshEventSubscriptions() {
        if (gameState.PrevMode != null) {
            gameState.PrevMode.OnRoundStart -= KillClone;
            gameState.PrevMode.OnMatchOver -= KillClone;
            gameState.PrevMode.OnEarlyMatchEnding -= KillClone;
        }

        if (gameState.CurrentGameMode != null) {
            gameState.CurrentGameMode.OnRoundStart += KillClone;
            gameState.CurrentGameMode.OnMatchOver += KillClone;
            gameState.CurrentGameMode.OnEarlyMatchEnding += KillClone;
		}
	}

	public void KillClone() {
		// Events can still reach this method after the clone is deactivated; those calls do
		// nothing, so the effect and OnCloneDeath fire only for a clone in the hierarchy.
		if (gameObject.activeInHierarchy) {
            deathEffect.TriggerExplosion();
			GetComponent<PlayerThrust>().ResetStickyLine();

			if (OnCloneDeath != null) {
				OnCloneDeath();
			}
		}
	}

	public GameObject Player {
		// Detaches from the previous owner before attaching, so reassigning never leaves KillClone
		// hooked to two players; assigning null only detaches.
		set {
			if (playerDeath != null) {
				playerDeath.OnPlayerDeath -= KillClone;
				playerDeath = null;
			}

			if (holeDeath != null) {
				holeDeath.OnFallComplete -= KillClone;
				holeDeath = null;
			}

			if (value != null) {
	            playerDeath = value.GetComponentInChildren<PlayerDeath>();
	            holeDeath = value.GetComponentInChildren<FallIntoHole>();

	            playerDeath.OnPlayerDeath += KillClone;
	            holeDeath.OnFallComplete += KillClone;
			}
        }
    }
}
