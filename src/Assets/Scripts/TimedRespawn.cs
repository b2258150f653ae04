/*
 * Runs a player's respawn cycle. After a death or a fall it waits 0.66 s, shows the ghost, shows
 * the respawn timer and starts it 0.33 s later. When the timer completes, the ghost is revived and
 * OnRespawn fires. Sudden death cancels the wait and revives at once; match over, player clear and
 * disabling cancel it and fake a revival. Game-mode subscriptions move from PrevMode to
 * CurrentGameMode on OnGameModeChanged.
 */
using UnityEngine;
using System.Collections;

public class TimedRespawn : MonoBehaviour {
	public delegate void RespawnAction();
	public RespawnAction OnRespawn;

	private FillableTimer respawnTimer;
	private PlayerGhost ghost;
	private ManageGameState gameState;

	void Awake() {
		respawnTimer = transform.FindChild("RespawnTimer").GetComponent<FillableTimer>();
		ghost = GetComponent<PlayerGhost>();
		GameObject game = GameObject.Find("Game");

		if (game != null) {
			gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
	}

	void OnEnable() {
        if (gameState != null) {
            gameState.OnGameModeChanged += RefreshEventSubscriptions;
            if (gameState.CurrentGameMode != null) {
                gameState.CurrentGameMode.OnSuddenDeath += ForceRespawn;
                gameState.CurrentGameMode.OnMatchOver += StopRespawn;                
            }
	    }

		// A death and a completed fall both start the same delayed sequence.
		GetComponent<PlayerDeath>().OnPlayerDeath += QueueRespawningPlayer;
		GetComponent<FallIntoHole>().OnFallComplete += QueueRespawningPlayer;
		GetComponent<PlayerDeath>().OnPlayerClear += StopRespawn;
		respawnTimer.OnTimerComplete += Respawn;
	}

	void OnDisable() {
        if (gameState != null) {
            gameState.OnGameModeChanged -= RefreshEventSubscriptions;
            if (gameState.CurrentGameMode != null) {
                gameState.CurrentGameMode.OnSuddenDeath -= ForceRespawn;
                gameState.CurrentGameMode.OnMatchOver -= StopRespawn;               
            }
	    }

		GetComponent<PlayerDeath>().OnPlayerDeath -= QueueRespawningPlayer;
		GetComponent<FallIntoHole>().OnFallComplete -= QueueRespawningPlayer;
		GetComponent<PlayerDeath>().OnPlayerClear -= StopRespawn;
		
		respawnTimer.gameObject.SetActive(false);
		respawnTimer.OnTimerComplete -= Respawn;

		StopRespawn();
	}

	private void RefreshEventSubscriptions() {
        if (gameState.PrevMode != null) {
            gameState.PrevMode.OnMatchOver -= StopRespawn;
            gameState.PrevMode.OnSuddenDeath -= ForceRespawn;
        }

        if (gameState.CurrentGameMode != null) {
            gameState.CurrentGameMode.OnSuddenDeath += ForceRespawn;
            gameState.CurrentGameMode.OnMatchOver += StopRespawn;
        }
	}

	private void QueueRespawningPlayer() {
		// Started by name; StopAllCoroutines in StopRespawn cancels it along with QueueTimerStart.
		StartCoroutine("ShowRespawningPlayer");
	}

	private void StopRespawn() {
		// Stops every coroutine on this component, covering both waiting steps.
		StopAllCoroutines();

		if (ghost != null) {
			ghost.FakeRevival();
		}

		if (respawnTimer != null) {
			respawnTimer.StopTimer();
			respawnTimer.gameObject.SetActive(false);
		}
	}

	private IEnumerator ShowRespawningPlayer() {
		float elapsed = 0f;
	
		while (elapsed < 0.66f) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		ghost.Show();
		ShowRespawnTimer();
	}

	private void ShowRespawnTimer() {
		respawnTimer.gameObject.SetActive(true);
		StartCoroutine("QueueTimerStart");
	}

	private IEnumerator QueueTimerStart() {
		float elapsed = 0f;

		while (elapsed < 0.33f) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		respawnTimer.StartTimer();
	}

	private void ForceRespawn() {
		// Pending waits are cancelled first, so a queued ShowRespawningPlayer cannot show the
		// ghost and timer after this revival.
		StopRespawn();
		Respawn();
	}

	private void Respawn() {
		respawnTimer.Hide();
		ghost.Revive();

		if (OnRespawn != null) {
			OnRespawn();
		}
	}
	void Update () {
		if (respawnTimer.gameObject.activeInHierarchy) {
			// Resets the timer's world rotation to identity each frame, so it stays upright
			// however the player turns.
			respawnTimer.transform.rotation = Quaternion.Euler(Vector3.zero);
		}
	}
}
