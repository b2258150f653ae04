/*
 * Claim ties the pad to one player at a time: it hooks Zap to that ship's shoot events and
 * HandleControllerDeath to its death, and Release undoes this and restores the unclaimed colour.
 * The first shot after a claim runs Zap, which unhooks those events at once. LightUpPit then keeps
 * isZapping set for the zap window and releases the pad at its end. The current game mode's round
 * start and round over call Reset, and a game mode change moves those hooks from the previous mode
 * to the new one.
 */
using UnityEngine;
using System.Collections;

// A ship touching the pad (trigger tagged "ZapPad") claims it: the pad takes its colour and its ZapPadMarker shows.
// The claimer's next shot zaps: the child "LightPit" (trigger tagged "LightPit") lights up for zapDuration and
// kills every ship in it (PlayerCollision), crediting the claimer's ZapPadWallopCounter. Then the pad is free again.
public class ZapPad : MonoBehaviour {
	[SerializeField] private float zapDuration = 0.33f;
	[SerializeField] private Color unclaimedColor = Color.white;

	private GameObject controllingPlayer;
	private ShootBullet controllingShooter;
	private PlayerDeath controllingDeath;
	private GameObject lightPit;
	private tk2dSprite sprite;
	private ManageGameState gameState;
	private bool isZapping;

	void Awake() {
		lightPit = transform.FindChild("LightPit").gameObject;
		lightPit.SetActive(false);
		sprite = GetComponent<tk2dSprite>();

		GameObject game = GameObject.Find("Game");
		if (game != null) {
			// Without an object named "Game", gameState stays null, the pad never hooks round
			// events, and nothing calls Reset.
			gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
	}

	void OnEnable() {
		if (gameState != null) {
			gameState.OnGameModeChanged += RefreshEventSubscriptions;
			if (gameState.CurrentGameMode != null) {
				gameState.CurrentGameMode.OnRoundStart += Reset;
				gameState.CurrentGameMode.OnRoundOver += Reset;
			}
		}
	}

	void OnDisable() {
		if (gameState != null) {
			gameState.OnGameModeChanged -= RefreshEventSubscriptions;
			if (gameState.CurrentGameMode != null) {
				gameState.CurrentGameMode.OnRoundStart -= Reset;
				gameState.CurrentGameMode.OnRoundOver -= Reset;
			}
		}

		lightPit.SetActive(false);
		isZapping = false;
		// Releasing here unhooks the claimer's shooter and death events, so later shots can't zap
		// a disabled pad.
		Release();
	}

	private void RefreshEventSubscriptions() {
		if (gameState.PrevMode != null) {
			gameState.PrevMode.OnRoundStart -= Reset;
			gameState.PrevMode.OnRoundOver -= Reset;
		}

		if (gameState.CurrentGameMode != null) {
			gameState.CurrentGameMode.OnRoundStart += Reset;
			gameState.CurrentGameMode.OnRoundOver += Reset;
		}
	}

	public void Claim(GameObject player) {
		// A re-touch by the current claimer changes nothing, and no one can take the pad while its
		// pit is lit; any other ship takes it over through Release.
		if (player == controllingPlayer || isZapping) {
			return;
		}

		Release();

		controllingPlayer = player;

		controllingShooter = player.GetComponentInChildren<ShootBullet>();
		if (controllingShooter != null) {
			controllingShooter.OnShoot += Zap;
			controllingShooter.OnSyncMasterShoot += Zap;
		}

		controllingDeath = player.GetComponentInChildren<PlayerDeath>();
		if (controllingDeath != null) {
			controllingDeath.OnPlayerDeath += HandleControllerDeath;
		}

		ZapPadMarker marker = player.GetComponentInChildren<ZapPadMarker>();
		if (marker != null) {
			marker.Show();
		}

		PlayerData data = player.GetComponentInChildren<PlayerData>();
		if (sprite != null && data != null) {
			sprite.color = C.PlayerColors[data.PlayerID];
		}
	}

	private void Zap() {
		if (isZapping) {
			return;
		}

		// Unhooking before the coroutine starts stops a second shot from reaching Zap and a death
		// from releasing the claim mid-zap.
		StopListening();

		ZapPadWallopCounter counter = controllingPlayer.GetComponent<ZapPadWallopCounter>();
		if (counter != null) {
			counter.Reset();
		}

		StartCoroutine("LightUpPit");
	}

	private IEnumerator LightUpPit() {
		isZapping = true;
		lightPit.SetActive(true);

		float elapsed = 0f;
		// Scaled time is added after each frame, so the pit stays lit at least zapDuration: at
		// 0.33 s and 60 fps (about 0.0167 s a frame) it goes dark after 20 frames.
		while (elapsed < zapDuration) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		lightPit.SetActive(false);
		isZapping = false;

		if (controllingPlayer != null) {
			ZapPadWallopCounter counter = controllingPlayer.GetComponent<ZapPadWallopCounter>();
			if (counter != null) {
				counter.CheckForMultiWallops();
			}
		}

		Release();
	}

	private void HandleControllerDeath() {
		// a lit pit still needs to know whose it is; it lets go when it goes dark
		if (!isZapping) {
			Release();
		}
	}

	private void Reset() {
		// StopCoroutine with a string only stops coroutines started with that same string, which
		// is why Zap starts LightUpPit by name.
		StopCoroutine("LightUpPit");
		lightPit.SetActive(false);
		isZapping = false;
		Release();
	}

	private void StopListening() {
		if (controllingShooter != null) {
			controllingShooter.OnShoot -= Zap;
			controllingShooter.OnSyncMasterShoot -= Zap;
			controllingShooter = null;
		}

		if (controllingDeath != null) {
			controllingDeath.OnPlayerDeath -= HandleControllerDeath;
			controllingDeath = null;
		}
	}

	private void Release() {
		StopListening();

		if (controllingPlayer != null) {
			ZapPadMarker marker = controllingPlayer.GetComponentInChildren<ZapPadMarker>();
			if (marker != null && marker.IsShown) {
				marker.Hide();
			}
		}

		controllingPlayer = null;

		if (sprite != null) {
			sprite.color = unclaimedColor;
		}
	}

	public GameObject ControllingPlayer {
		get { return controllingPlayer; }
	}
}
