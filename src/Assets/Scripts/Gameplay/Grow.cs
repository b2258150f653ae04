/*
 * Grows this sprite in whole-tile steps whenever a player shoots, and returns it to its starting
 * scale on deaths, match end or an early match ending. A shot only raises targetScale (capped per
 * axis by maxScale) and hands it to the preview. The sprite's own Scale animation starts when
 * GrowthTimer reports its delay has passed, so shots inside one delay merge into a single grow.
 * Subscriptions to shooters, death scripts, game-mode events and drop-ins are made in OnEnable,
 * undone in OnDisable, and rebuilt when the mode changes or a player drops in.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Grow : MonoBehaviour {

	/// <summary>
	/// World size of one tile; the scale factors are derived from it so that one tile of growth
	/// adds this many units on screen.
	/// </summary>
	private const float TileSize = 15;

	private ManageGameState gameState;

	[SerializeField]
	private int xTileGrowth = 1;
	[SerializeField]
	private int yTileGrowth = 1;

	/// <summary>
	/// Scale added per tile on each axis. For example, a sprite 30 units wide gives 15 / 30 = 0.5,
	/// so an xTileGrowth of 1 adds 0.5 to the x scale per shot.
	/// </summary>
	private Vector2 scaleFactor = Vector2.zero;
	private Scale scaleScript;
	private float growthIncrement;

	[SerializeField]
	private Vector2 maxScale = Vector2.zero;

	private int numLivePlayers;
	private bool roundStarted;

	private Vector2 originalScale = Vector2.zero;
	/// <summary>
	/// Accumulated scale that the next grow animates to; it runs ahead of the transform until the
	/// timer fires.
	/// </summary>
	private Vector2 targetScale = Vector2.zero;
	/// <summary>
	/// Grow duration read from Scale at startup. It is written back before each grow because
	/// ResetScale stretches the shared Scale duration.
	/// </summary>
	private float scaleDuration;

	public delegate void GrowAction();
	/// <summary>
	/// Raised when a round starts, and when a scale animation ends with the sprite exactly at its
	/// original scale.
	/// </summary>
	public GrowAction OnGrowthReset;

	private bool isShrinking;

	private ShootBullet[] shootScripts;
	private PlayerDeath[] deathScripts;

	private bool maxScaleReached;

	private GrowthTimer growthTimer;

	[SerializeField]
	private GrowPreview preview;

	[SerializeField]
	private AudioClip[] growClips;
	[SerializeField]
	private AudioMixerGroup mixerGroup;
	private AudioSource growSoundSource;
	/// <summary>
	/// Index of the next grow clip: -1 when no clips are set, incremented per grow, and set back to
	/// 0 on reset.
	/// </summary>
	private int currentGrowIndex = -1;

	private void Awake() {
		GameObject players = GameObject.Find("Players");

		if (players != null) {
			shootScripts = players.GetComponentsInChildren<ShootBullet>();
			deathScripts = players.GetComponentsInChildren<PlayerDeath>();
		}

		scaleScript = this.gameObject.GetComponent<Scale>();
		scaleDuration = scaleScript.duration;

		GameObject game = GameObject.Find("Game");

		if (game != null) {
			// gameState stays null when there is no "Game" object, and the subscription code
			// checks for that.
			gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}

		// Initialize Growing sounds, if necessary
		if (growClips.Length > 0) {
			// An audio source is only created when clips exist; the later sound code tests
			// growSoundSource for null rather than growClips.
			growSoundSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, false);
			growSoundSource.outputAudioMixerGroup = mixerGroup;
			currentGrowIndex = 0;
		}
		
		// Calculate scale factors for four way growing
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		// Untrimmed bounds measure the full sprite frame, so transparent padding counts toward the
		// size used for the factors.
		Vector3 size = sprite.GetUntrimmedBounds().size;

		// Original scale of the sprite is 15, so the scale factors are created with 15 in mind
		scaleFactor = new Vector2(TileSize / size.x, TileSize / size.y);

		growthTimer = GetComponent<GrowthTimer>();
	}

	void Start() {
		originalScale = transform.localScale;
		scaleDuration = scaleScript.duration;
		targetScale = originalScale;

		numLivePlayers = Singleton<GameData>.Instance.NumPlayers;
	}

	void OnEnable() {
		for (int i = 0; i < shootScripts.Length; i++) {
			shootScripts[i].OnShoot += QueueGrowth;
			shootScripts[i].OnSyncMasterShoot += QueueGrowth;
		}

		for (int i = 0; i < deathScripts.Length; i++) {
			deathScripts[i].OnPlayerDeath += HandlePlayerDeath;
			deathScripts[i].OnSilentKill += HandlePlayerDeath;
		}

		growthTimer.OnGrowthTimerComplete += HandleGrowthTimerComplete;

		numLivePlayers = Singleton<GameData>.Instance.NumPlayers;
		// Set true here so growth works before the first round-start event arrives.
		roundStarted = true;

		if (gameState != null) {
			// Make sure the game object refers to the actual current state not whatever it felt like using at author time
			gameState.OnGameModeChanged += RefreshEventSubscriptions;
			gameState.OnMatchEnd += Reset;
			if (gameState.CurrentGameMode != null) {
				gameState.CurrentGameMode.OnRoundStart += StartRound;
				gameState.CurrentGameMode.OnRoundOver += StopRound;
				gameState.CurrentGameMode.OnEarlyMatchEnding += Reset;
			}

			// Drop-ins add new player objects, whose shooters must be picked up by
			// RefreshPlayerScripts.
			PlayerDropIn drops = gameState.GetComponent<PlayerDropIn>();
			if (drops != null) {
				drops.OnPlayerDropIn += RefreshPlayerScripts;
			}
		}
	}

	void OnDisable() {
		for (int i = 0; i < shootScripts.Length; i++) {
			shootScripts[i].OnShoot -= QueueGrowth;
			shootScripts[i].OnSyncMasterShoot -= QueueGrowth;
		}

		for (int i = 0; i < deathScripts.Length; i++) {
			deathScripts[i].OnPlayerDeath -= HandlePlayerDeath;
			deathScripts[i].OnSilentKill -= HandlePlayerDeath;
		}

		if (gameState != null) {
			gameState.OnGameModeChanged -= RefreshEventSubscriptions;
			gameState.OnMatchEnd -= Reset;
			if (gameState.CurrentGameMode != null) {
				gameState.CurrentGameMode.OnRoundStart -= StartRound;
				gameState.CurrentGameMode.OnRoundOver -= StopRound;
				gameState.CurrentGameMode.OnEarlyMatchEnding -= Reset;
			}

			PlayerDropIn drops = gameState.GetComponent<PlayerDropIn>();
			if (drops != null) {
				drops.OnPlayerDropIn -= RefreshPlayerScripts;
			}
		}

		growthTimer.OnGrowthTimerComplete -= HandleGrowthTimerComplete;
	}

	/// <summary>
	/// Runs after a mode swap: it moves the round handlers from PrevMode to CurrentGameMode so the
	/// old mode's events no longer reach this object.
	/// </summary>
	private void RefreshEventSubscriptions() {
		if (gameState.PrevMode != null) {
			gameState.PrevMode.OnRoundStart -= StartRound;
			gameState.PrevMode.OnRoundOver -= StopRound;
			gameState.PrevMode.OnEarlyMatchEnding -= Reset;
		}

		if (gameState.CurrentGameMode != null) {
			gameState.CurrentGameMode.OnRoundStart += StartRound;
			gameState.CurrentGameMode.OnRoundOver += StopRound;
			gameState.CurrentGameMode.OnEarlyMatchEnding += Reset;
		}
	}

	/// <summary>
	/// Unsubscribes the old arrays before fetching again so no handler is attached twice, then
	/// subscribes the new set. It does nothing when "Players" cannot be found.
	/// </summary>
	private void RefreshPlayerScripts() {
		GameObject players = GameObject.Find("Players");

		if (players != null) {

			for (int i = 0; i < shootScripts.Length; i++) {
				shootScripts[i].OnShoot -= QueueGrowth;
				shootScripts[i].OnSyncMasterShoot -= QueueGrowth;
			}
			shootScripts = null;

			shootScripts = players.GetComponentsInChildren<ShootBullet>();

			for (int i = 0; i < shootScripts.Length; i++) {
				shootScripts[i].OnShoot += QueueGrowth;
				shootScripts[i].OnSyncMasterShoot += QueueGrowth;
			}


			for (int i = 0; i < deathScripts.Length; i++) {
				deathScripts[i].OnPlayerDeath -= HandlePlayerDeath;
				deathScripts[i].OnSilentKill -= HandlePlayerDeath;
			}
			deathScripts = null;

			deathScripts = players.GetComponentsInChildren<PlayerDeath>();

			for (int i = 0; i < deathScripts.Length; i++) {
				deathScripts[i].OnPlayerDeath += HandlePlayerDeath;
				deathScripts[i].OnSilentKill += HandlePlayerDeath;
			}

		}
	}

	/// <summary>
	/// Snaps back without animating: target and preview return to the original scale, both
	/// transforms are set to 1 while keeping their z, and the timer and sound pitch restart.
	/// </summary>
	private void Reset() {
		targetScale = originalScale;
		preview.SetToGrow();
		preview.Deactivate();
		preview.TargetScale = targetScale;
		preview.transform.localScale = new Vector3(1.0f, 1.0f, preview.transform.localScale.z);
		transform.localScale = new Vector3(1.0f, 1.0f, transform.localScale.z);

		currentGrowIndex = 0;
		growthTimer.Reset();
		if (growSoundSource != null) { growSoundSource.pitch = 1.0f; }
	}

	private void StartRound() {
		transform.localScale = new Vector3(1f, 1f, transform.localScale.z);
		numLivePlayers = Singleton<GameData>.Instance.NumPlayers;
		roundStarted = true;
		if (OnGrowthReset != null) {
			OnGrowthReset();
		}
	}

	/// <summary>
	/// Shots and deaths are ignored until the next StartRound.
	/// </summary>
	private void StopRound() {
		roundStarted = false;
	}

	/// <summary>
	/// Adds one step of growth to targetScale; the sprite itself only changes when the timer
	/// completes.
	/// </summary>
	private void QueueGrowth() {
		if (!enabled) {
			return;
		} else if (!roundStarted) {
			return;
		}

		// A shot during a shrink cancels that shrink and its preview.
		if (isShrinking) {
			isShrinking = false;
			scaleScript.Deactivate();
			preview.Deactivate();
		}

		// For example, a scaleFactor.x of 0.5 and an xTileGrowth of 2 give x = 1.0.
		float x = scaleFactor.x * xTileGrowth;
		float y = scaleFactor.y * yTileGrowth;

		// Check x-factor
		if (maxScale.x > 0.0f) {
			if (targetScale.x != maxScale.x) {
				if (targetScale.x + x >= maxScale.x) {
					x = maxScale.x - targetScale.x;
				}
			} else {
				x = 0.0f;
			}
		}

		// Check y-factor
		if (maxScale.y > 0.0f) {
			if (targetScale.y != maxScale.y) {
				if (targetScale.y + y >= maxScale.y) {
					y = maxScale.y - targetScale.y;
				}
			} else {
				y = 0.0f;
			}
		}

		// When both axes are capped, the target is left unchanged.
		if (x > 0.0f || y > 0.0f) {
			targetScale += new Vector2(x, y);
		}

		// The preview moves to the new target at once, while the sprite waits for the timer; the
		// duration is restored in case ResetScale lengthened it.
		preview.TargetScale = targetScale;
		scaleScript.duration = scaleDuration;
	}

	/// <summary>
	/// Deaths outside a round are ignored.
	/// </summary>
	private void HandlePlayerDeath() {
		if (roundStarted) {
			numLivePlayers--;
			if (maxScaleReached) {
				ResetScale(0);
			}
		}
	}

	/// <summary>
	/// Animates the sprite to the accumulated target. OnScaleFinish is attached for this one
	/// animation and detaches itself when it runs.
	/// </summary>
	private void HandleGrowthTimerComplete() {
		scaleScript.OnScaleFinish += OnScaleFinish;

		scaleScript.duration = scaleDuration;
		scaleScript.EaseType = Interpolate.EaseType.EaseOutCirc;
		scaleScript.TargetScale = targetScale;
		scaleScript.Activate();

		if (growSoundSource != null) {
			// After the last clip, the last clip is replayed and its pitch rises 0.1 per grow.
			// With 3 clips, grows 1 to 3 play clips 0 to 2, and grow 4 replays clip 2 with the
			// pitch 0.1 higher. Reset and ResetScale set the pitch back to 1.0.
			if (currentGrowIndex >= growClips.Length) {
				growSoundSource.clip = growClips[growClips.Length - 1];
				growSoundSource.pitch += 0.1f;
			} else {
				growSoundSource.clip = growClips[currentGrowIndex];
			}
			
			currentGrowIndex++;
			growSoundSource.Play();
		}
	}

	/// <summary>
	/// Fires OnGrowthReset only when both axes end exactly at their original values, then detaches
	/// so it runs once per animation.
	/// </summary>
	public void OnScaleFinish() {
		if (transform.localScale.x == originalScale.x) {
			if (transform.localScale.y == originalScale.y) {
				if (OnGrowthReset != null) {
					OnGrowthReset();
				}
			}
		}

		scaleScript.OnScaleFinish -= OnScaleFinish;
	}

	private void OnShrinkFinish() {
		targetScale = originalScale;
		scaleScript.OnScaleFinish -= OnShrinkFinish;
	}

	/// <summary>
	/// Shrinks to the original scale over scaleDuration * (numCascades + 0.25). For example, 0
	/// gives a quarter of the grow time and 2 gives 2.25 times it. Target, preview and sound are
	/// reset at once, so shots made during the shrink grow from the original scale.
	/// </summary>
	public void ResetScale(int numCascades) {
		scaleScript.OnScaleFinish += OnScaleFinish;

		scaleScript.TargetScale = originalScale;
		scaleScript.duration = scaleDuration * (numCascades + 0.25f);
		scaleScript.Activate();

		this.targetScale = originalScale;
		preview.SetToGrow();
		preview.Deactivate();
		preview.TargetScale = targetScale;

		maxScaleReached = false;
		currentGrowIndex = 0;
		if (growSoundSource != null) { growSoundSource.pitch = 1.0f; }
	}
}
