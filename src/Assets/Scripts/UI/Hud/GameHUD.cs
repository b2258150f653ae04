/*
 * Runs the HUD layer that holds one PlayerHUD and one drop-in prompt per player slot, both indexed
 * by slot 0–3. It finds the selected state manager through its parent and tracks the current game
 * mode's round-win and sudden-death events, which it passes on to the HUDs. Coroutines slide the
 * active HUDs in or out one at a time, showDelay apart. Each OnHudShown is counted, and once the
 * count reaches the player count the prompts enter for the disabled slots.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles global HUD elements, such as drop in prompts, and contains the PlayerHUD
/// instances for each player.
/// </summary>
public class GameHUD : MonoBehaviour {
	
	private GameData gameData;
	private ManageGameState gameState;
	private PlayerHUD[] playerHuds;
	private GameObject[] dropInPrompts;
	
	private int numHudsShown;
	private bool dropInPromptsShown = false;
	
	[SerializeField] private float showDelay = 0.08f;
	
	
	void Awake() {
		gameData = Singleton<GameData>.Instance;
		gameState = GetComponentInParent<SelectGameStateManager>().GetSelectedStateManager();
		// The order of children sets the index. HUD i and prompt i must belong to the same player
		// slot, because every method here uses one shared index for both.
		playerHuds = GetComponentsInChildren<PlayerHUD>();
		
		Transform promptRoot = transform.FindChild("DropInPrompts");
		dropInPrompts = new GameObject[promptRoot.childCount];
		for (int i = 0; i < promptRoot.childCount; ++i) {
			dropInPrompts[i] = promptRoot.GetChild(i).gameObject;
		}
		
		tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>();
		for (int i = 0; i < sprites.Length; ++i) {
			// Sorting order 7 is given to every child sprite and text, so the whole HUD draws at
			// that layer.
			sprites[i].SortingOrder = 7;
		}
		
		tk2dTextMesh[] texts = GetComponentsInChildren<tk2dTextMesh>();
		for (int i = 0; i < texts.Length; ++i) {
			texts[i].SortingOrder = 7;
		}
	}
	
	
	/// <summary>
	/// Register an action for event subscription/unsubscription.
	/// </summary>
	void OnEnable() {
		if (gameState != null) {
			gameState.OnGameModeChanged += RefreshEventSubscriptions;
			
			if (gameState.CurrentGameMode != null) {
				gameState.CurrentGameMode.OnRoundWinnerDetermined += NotifyRoundWin;
				gameState.CurrentGameMode.OnSuddenDeath += NotifySuddenDeath;
				gameState.CurrentGameMode.OnSuddenDeathWinnerDetermined += NotifySuddenDeathWin;
			}
		}
		
		// subscribe to playerHud events
		for (int i = 0; i < playerHuds.Length; ++i) {
			playerHuds[i].OnHudShown += OnPlayerHudShown;
		}
	}
	
	
	/// <summary>
	/// Deregister a previously registered action for event subscription/unsubscription.
	/// </summary>
	void OnDisable() {
		if (gameState != null) {
			gameState.OnGameModeChanged -= RefreshEventSubscriptions;
			
			if (gameState.CurrentGameMode != null) {
				gameState.CurrentGameMode.OnRoundWinnerDetermined -= NotifyRoundWin;
				gameState.CurrentGameMode.OnSuddenDeath -= NotifySuddenDeath;
				gameState.CurrentGameMode.OnSuddenDeathWinnerDetermined -= NotifySuddenDeathWin;
			}
		}
		
		// unsubscribe from playerHud events
		for (int i = 0; i < playerHuds.Length; ++i) {
			playerHuds[i].OnHudShown -= OnPlayerHudShown;
		}
	}
	
	
	private void RefreshEventSubscriptions() {
		if (gameState.PrevMode != null) {
			gameState.PrevMode.OnRoundWinnerDetermined -= NotifyRoundWin;
			gameState.PrevMode.OnSuddenDeath -= NotifySuddenDeath;
			gameState.PrevMode.OnSuddenDeathWinnerDetermined -= NotifySuddenDeathWin;
		}
		if (gameState.CurrentGameMode != null) {
			gameState.CurrentGameMode.OnRoundWinnerDetermined += NotifyRoundWin;
			gameState.CurrentGameMode.OnSuddenDeath += NotifySuddenDeath;
			gameState.CurrentGameMode.OnSuddenDeathWinnerDetermined += NotifySuddenDeathWin;
		}
	}
	
	
	public void StartShowingPlayerHuds() {
		StartCoroutine("ShowPlayerHuds");
	}
	
	
	public void StartHidingPlayerHuds() {
		StartCoroutine("HidePlayerHuds");
		HideDropInPrompts();
	}
	
	
	/// <summary>
	/// Slam a singular player HUD instance onto the screen.
	/// Mainly used for scene transitions in/out.
	/// </summary>
	public void ShowPlayerHud(int index) {
		// Only slots 0–3 are accepted. Any other index is ignored.
		if (index < 0 || index >= 4) {
			return;
		}
		
		playerHuds[index].gameObject.SetActive(true);
		playerHuds[index].EnableAppropriateScoreTracker(gameData.GameMode);
		playerHuds[index].Show();
		// HideDropInPrompt removes itself when it runs, so each call here hides the prompt once,
		// after this HUD's transition finishes.
		playerHuds[index].Transition.OnComplete += HideDropInPrompt;
	}
	
	
	private IEnumerator ShowPlayerHuds() {
		int index = -1;
		// Resetting the count starts OnPlayerHudShown's tally again for this pass.
		numHudsShown = 0;
		
		while (index < 4) {
			// Skips to the next HUD that is active in the hierarchy. With only HUDs 0 and 2
			// active, the coroutine shows 0, waits, skips 1, shows 2, waits, then reaches 4 and
			// stops.
			do {
				index++;
			} while (index < 4 && !playerHuds[index].gameObject.activeInHierarchy);
			
			if (index >= 4) {
				break;
			}
			
			playerHuds[index].Show();
			
			float elapsed = 0.0f;
			// The time is added after each yield, so the wait lasts at least showDelay. At 60 fps
			// and 0.08 s, that is 5 frames.
			while (elapsed < showDelay) {
				yield return null;
				elapsed += Time.deltaTime;
			}
		}
	}
	
	
	private void OnPlayerHudShown() {
		numHudsShown++;
		
		// The flag stops the prompts from entering twice until HideDropInPrompts clears it.
		if (!dropInPromptsShown && numHudsShown >= gameData.NumPlayers) {
			ShowDropInPrompts();
		}
	}
	
	
	private IEnumerator HidePlayerHuds() {
		// Walks from 3 down to 0, so HUDs leave in the reverse of their entry order.
		int index = 4;
		
		while (index >= 0) {
			do {
				index--;
			} while (index >= 0 && !playerHuds[index].gameObject.activeInHierarchy);
			
			if (index <= -1) {
				break;
			}
			
			float x = 0f;
			// Even slots exit toward negative x and odd slots toward positive x. Slots 0–1 exit
			// toward positive y and slots 2–3 toward negative y. Slot 3, for example, gets (840,
			// -1100).
			if (index % 2 == 0) {
				x = -840f;
			} else {
				x = 840f;
			}
			
			float y = 0f;
			if (index <= 1) {
				y = 1100f;
			} else {
				y = -1100f;
			}
			
			// set the off screen position for this player's hud
			playerHuds[index].GetComponent<Transition>().WorldOffScreenPosition = new Vector2(x, y);
			
			// now transition the hud off screen
			playerHuds[index].Hide();
			
			float elapsed = 0.0f;
			while (elapsed < showDelay) {
				yield return null;
				elapsed += Time.deltaTime;
			}
		}
	}
	
	
	private void ShowDropInPrompts() {
		for (int i = 0; i < 4; ++i) {
			// Prompts belong only to slots whose player is not enabled.
			if (!Singleton<GameData>.Instance.IsPlayerEnabled(i)) {
				dropInPrompts[i].GetComponent<TransitionManager>().StartEnter();
			}
		}
		dropInPromptsShown = true;
	}
	
	
	private void HideDropInPrompts() {
		for (int i = 0; i < 4; ++i) {
			if (!Singleton<GameData>.Instance.IsPlayerEnabled(i)) {
				dropInPrompts[i].GetComponent<TransitionManager>().StartExit();
			}
		}
		dropInPromptsShown = false;
	}
	
	
	public void Reset() {
		for (int i = 0; i < 4; ++i) {
			if (Singleton<GameData>.Instance.IsPlayerEnabled(i)) {
				playerHuds[i].Reset();
			}
		}
	}
	
	
	public bool DropInPromptsShown {
		get {return dropInPromptsShown;}
	}
	
	
	/// <summary>
	/// Shows player huds only for those who are enabled and shows drop in prompts for the rest.
	/// </summary>
	public void EnableActivePlayerHuds() {
		// Prompts for enabled slots are left as they are; ShowPlayerHud's transition callback
		// hides those.
		for (int i = 0; i < 4; ++i) {
			if (Singleton<GameData>.Instance.IsPlayerEnabled(i)) {
				playerHuds[i].gameObject.SetActive(true);
			} else {
				playerHuds[i].gameObject.SetActive(false);
				dropInPrompts[i].SetActive(true);
			}
		}
	}
	
	
	public void UpdateObjective(C.GameMode objective) {
		for (int i = 0; i < playerHuds.Length; ++i) {
			if (playerHuds[i].gameObject.activeInHierarchy) {
				playerHuds[i].EnableAppropriateScoreTracker(objective);
			}
		}
	}
	
	
	private void HideDropInPrompt(Transition t) {
		// Unsubscribing first means this handler runs once per ShowPlayerHud call.
		t.OnComplete -= HideDropInPrompt;
		
		for (int i = 0; i < playerHuds.Length; ++i) {
			if (playerHuds[i].gameObject.activeInHierarchy && playerHuds[i].Transition == t) {
				dropInPrompts[i].SetActive(false);
			}
		}
	}
	
	
	/// <summary>
	/// playerIndex is used directly as an index into playerHuds.
	/// </summary>
	private void NotifyRoundWin(int playerIndex) {
		playerHuds[playerIndex].HandleRoundWin();
	}
	
	
	private void NotifySuddenDeath() {
		for (int i = 0; i < playerHuds.Length; ++i) {
			if (playerHuds[i].gameObject.activeInHierarchy) {
				playerHuds[i].HandleSuddenDeath();
			}
		}
	}
	
	
	private void NotifySuddenDeathWin(int playerIndex) {
		playerHuds[playerIndex].HandleSuddenDeathWin();
	}
	
	
	private void DetermineMatchWinner() {
		int winner = -1;
		
		// find first enabled player
		do {
			winner++;
		} while (!Singleton<GameData>.Instance.IsPlayerEnabled(winner));
		
		// compare against all other enabled players to find winner
		for (int i = winner + 1; i < playerHuds.Length; ++i) {
			if (!Singleton<GameData>.Instance.IsPlayerEnabled(i)) {
				continue;
			}
			
			// The comparison is strict, so a tie keeps the lower index. With scores 3, 5, 5 the
			// winner is 1.
			if (playerHuds[winner].Score < playerHuds[i].Score) {
				winner = i;
			}
		}
	}
}
