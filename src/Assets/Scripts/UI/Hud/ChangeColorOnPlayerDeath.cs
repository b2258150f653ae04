using UnityEngine;

/// <summary>
/// Changes the color of the attached sprite based on player life/death states.
/// </summary>
public class ChangeColorOnPlayerDeath : MonoBehaviour {
	
	private GameObject player;
	private ManageGameState gameState;
	private SetColor setColor;
	
	/// <summary>
	/// Stays white if the object has neither a tk2dSprite nor a tk2dTextMesh. Spawn, respawn and
	/// round start restore this color.
	/// </summary>
	private Color origColor = Color.white;
	[SerializeField] private Color deathColor = Color.white;
	
	private int playerId = -1;
	
	
	void Awake() {
		if (GetComponent<tk2dSprite>() != null) {
			origColor = GetComponent<tk2dSprite>().color;
		} else if (GetComponent<tk2dTextMesh>() != null) {
			origColor = GetComponent<tk2dTextMesh>().color;
		}
		
		setColor = GetComponent<SetColor>();
	}
	
	
	/// <summary>
	/// Register an action for event subscription/unsubscription.
	/// </summary>
	void OnEnable() {
		// subscribe to events
		SubscribeToPlayerEvents();
	}
	
	
	/// <summary>
	/// Deregister a previously registered action for event subscription/unsubscription.
	/// </summary>
	void OnDisable() {
		// unsubscribe to events
		UnsubscribeFromPlayerEvents();
	}
	
	
	/// <summary>
	/// Subscribes to relevant player events.
	/// </summary>
	private void SubscribeToPlayerEvents() {
		// Player stays null until the Player setter runs, so OnEnable before that subscribes to
		// nothing. The setter subscribes once a player is assigned.
		if (player == null) {
			return;
		}
		
		// Needs a scene object named "Game" carrying SelectGameStateManager.
		if (gameState == null) {
			GameObject obj = GameObject.Find("Game");
			gameState = obj.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
			
		PlayerDeath playerDeath = player.GetComponentInChildren<PlayerDeath>();
		PlayerSpawn playerSpawn = player.GetComponentInChildren<PlayerSpawn>();
		TimedRespawn timedRespawn = player.GetComponentInChildren<TimedRespawn>();
		FallIntoHole fall = player.GetComponentInChildren<FallIntoHole>();
		
		if (playerDeath != null) {
			playerDeath.OnPlayerDeath += ChangeToDeadColor;
		}
		if (fall != null) {
			fall.OnFallComplete += ChangeToDeadColor;
		}
		
		// Subscribe to gameplay events when a new round starts
		gameState.OnGameModeChanged += RefreshEventSubscriptions;
		// OnGameModeChanged only fires on later changes, so the current mode's round start is
		// bound here straight away.
		RefreshEventSubscriptions();
		
		if (playerSpawn != null) {
			playerSpawn.OnPlayerSpawn += ChangeToLiveColor;
		}
		if (timedRespawn != null) {
			timedRespawn.OnRespawn += ChangeToLiveColor;
		}
	}
	
	
	/// <summary>
	/// Unsubscribes from relevant player events.
	/// </summary>
	private void UnsubscribeFromPlayerEvents() {
		if (player == null) {
			return;
		}
		
		PlayerDeath playerDeath = player.GetComponentInChildren<PlayerDeath>();
		PlayerSpawn playerSpawn = player.GetComponentInChildren<PlayerSpawn>();
		TimedRespawn timedRespawn = player.GetComponentInChildren<TimedRespawn>();
		FallIntoHole fall = player.GetComponentInChildren<FallIntoHole>();
		
		if (playerDeath != null) {
			playerDeath.OnPlayerDeath -= ChangeToDeadColor;
		}
		if (fall != null) {
			fall.OnFallComplete -= ChangeToDeadColor;
		}
		if (playerSpawn != null) {
			playerSpawn.OnPlayerSpawn -= ChangeToLiveColor;
		}
		if (timedRespawn != null) {
			timedRespawn.OnRespawn -= ChangeToLiveColor;
		}
		
		gameState.OnGameModeChanged -= RefreshEventSubscriptions;
		if (gameState.CurrentGameMode != null) {
			// The round-start handler is always attached to whichever mode is current, so it is
			// detached from that one.
			gameState.CurrentGameMode.OnRoundStart -= ChangeToLiveColor;
		}
	}
	
	
	private void RefreshEventSubscriptions() {
		// Moves the handler from the old mode to the new one, so a finished mode can't restore the
		// color.
		if (gameState.PrevMode != null) {
			gameState.PrevMode.OnRoundStart -= ChangeToLiveColor;
		}
		if (gameState.CurrentGameMode != null) {
			gameState.CurrentGameMode.OnRoundStart += ChangeToLiveColor;
		}
	}
	
	
	/// <summary>
	/// Updates the color of the attached sprite when the player dies.
	/// </summary>
	void ChangeToDeadColor() {
		setColor.ChangeColor(deathColor);
	}
	
	
	/// <summary>
	/// Updates the color of the attached sprite when the player lives.
	/// </summary>
	void ChangeToLiveColor() {
		setColor.ChangeColor(origColor);
	}
	
	
	/// <summary>
	/// Set the player by index.
	/// </summary>
	public int PlayerId {
		set {
			playerId = value;
		}
	}
	
	
	/// <summary>
	/// Set the player object for which to monitor for deaths.
	/// </summary>
	public GameObject Player {
		// Unsubscribe first, while player still refers to the old object. Otherwise its deaths
		// would keep recoloring this element.
		set {
			// unsubscribe from old player events
			UnsubscribeFromPlayerEvents();
			
			// update and subscribe to new player events
			player = value;
			SubscribeToPlayerEvents();
		}
	}
}
