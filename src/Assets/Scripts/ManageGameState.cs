/*
 * Runs a game scene's match loop as a state machine whose steps are chained through menu show and
 * hide events, transition completion callbacks and the active game mode's match-over event. A
 * match enters MatchInit, where data is reset, a stage, ruleset and mode are picked and the intro
 * is shown. Closing the intro enters StartMatch, showing the start menu enters Running, and the
 * mode's match-over event enters EndMatch, after which the results and recap menus lead back to
 * MatchInit. Other scripts hook the public GameStateAction delegates to act at each step, while
 * option changes mid-match restart through PrepMatchReset and unlocks reroute the recap menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManageGameState : MonoBehaviour {
	public delegate void GameStateAction ();
	protected enum GameState {None, MatchInit, PartyPrep, StartMatch, Running, EndMatch, Exiting};
	/// <summary>
	/// Seconds to wait after the stage is activated before the enter transition starts.
	/// </summary>
	protected const float TieDelay = 0.66f;
	protected const float WinDelay = 2.64f;
	/// <summary>
	/// Seconds to pause, after stopping the music, before the main menu scene loads.
	/// </summary>
	protected const float ExitDelay = 1.0f;

	public GameStateAction OnPreMatchReady;
	public GameStateAction OnMatchReady;
	public GameStateAction OnMatchStart;
	public GameStateAction OnRunningStart;
	public GameStateAction OnMatchEnd;
	public GameStateAction OnGameModeChanged;

	protected GameData gameData;
	protected StatTracker statTracker;
	/// <summary>
	/// Last state entered, written only at the end of SwitchToGameState.
	/// </summary>
	protected GameState state;
	protected RuleManager ruleManager;
	protected ManageGameMusic gameMusic;
	protected Transform inGameMenus;
	protected InGameMenu partyPrep;
	protected InGameMenu matchIntro;
	protected InGameMenu matchStart;
	protected InGameMenu matchResults;
	protected InGameMenu matchRecap;
	protected InGameMenu unlockMenu;
	protected GameObject[] players;
	protected Transform sectors;
	protected GameObject activeStage;
	protected GameHUD gameHud;
	protected GameMode[] gameModes;
	protected UnlockManager unlockManager;
	protected TransitionManager transition;
	protected GameObject screenwrapIndicators;
	protected GameObject screenBounds;
	/// <summary>
	/// None means no mode has been enabled yet; PrevMode and CurrentGameMode turn these values into
	/// components.
	/// </summary>
	protected C.GameMode prevMode = C.GameMode.None;
	protected C.GameMode currentMode = C.GameMode.None;

	private AchievementManager achievements;
	private BackgroundManager backgrounds;
	private int partyIndex = -1;

	public bool randomizeSector;
	/// <summary>
	/// Weighted bag of sector indices, so sectors with a higher frequency come up more often.
	/// </summary>
	private BagRandomizer<int> sectorBag;
	/// <summary>
	/// One bag per sector child, each holding every stage index of that sector once, so stages
	/// within a sector are drawn with equal weight.
	/// </summary>
	private BagRandomizer<int>[] stageBags;


	/// <summary>
	/// Child objects are found by name, and GetInGameMenu gives null for a menu missing under
	/// InGameMenus.
	/// </summary>
	protected virtual void Awake() {
		gameData = GameData.Instance;
		unlockManager = UnlockManager.Instance;

		gameMusic = GetComponent<ManageGameMusic>();

		inGameMenus = transform.FindChild("InGameMenus");
		partyPrep = GetInGameMenu("PartyPrep");
		matchIntro = GetInGameMenu("MatchIntro");
		matchStart = GetInGameMenu("MatchStart");
		matchResults = GetInGameMenu("MatchResults");
		matchRecap = GetInGameMenu("MatchRecap");
		unlockMenu = GetInGameMenu("Unlock");

		InitPlayers();

		sectors = transform.FindChild("Sectors");

		screenwrapIndicators = transform.FindChild("ScreenwrapIndicators").gameObject;
		screenBounds = transform.FindChild("ScreenBounds").gameObject;

		ruleManager = RuleManager.Instance;
		gameHud = GetComponentInChildren<GameHUD>();
		gameModes = GetComponents<GameMode>();
		transition = GetComponent<TransitionManager>();
		statTracker = StatTracker.Instance;
		achievements = AchievementManager.Instance;

		backgrounds = GetComponentInChildren<BackgroundManager>();

		// Each sector key is added (frequency * 12) times, truncated, so a frequency of 0.5 adds
		// it six times and a frequency below 1/12 adds nothing.
		sectorBag = new BagRandomizer<int>( unlockManager.GetNumberOfSectorUnlocks() + 24);
		foreach(KeyValuePair<int, double> kvp in C.SectorFrequncies) {
			int amount = (int)(kvp.Value * 12);
			sectorBag.Add(kvp.Key, amount);
		}
			

		stageBags = new BagRandomizer<int>[sectors.childCount];
		for(int i = 0; i < stageBags.Length; i++) {
			Transform childSector = sectors.GetChild(i);
			BagRandomizer<int> stageBag = new BagRandomizer<int>(childSector.childCount);
			for(int j = 0; j < childSector.childCount; j++) {
				stageBag.Add(j, 1);
			}
			stageBags[i] = stageBag;
		}
	}
		

	/// <summary>
	/// OnEnable has already run by now, so every handler that chains the menus is in place before
	/// the first intro shows.
	/// </summary>
	protected virtual void Start() {
		InitMatch();
		screenwrapIndicators.SetActive(false);
	}

	protected void InitPlayers() {
		Transform playerTransform = transform.FindChild("Players");
		players = new GameObject[playerTransform.childCount];
		for(int i = 0; i < playerTransform.childCount; i++) {
			players[i] = playerTransform.GetChild(i).gameObject;
		}
	}

	protected virtual void OnEnable() {
		// when the party prep menu is closed, start the party match
		partyPrep.OnMenuHidden += InitPartyMatch;

		// when the match intro menu is shown, ready the match
		matchIntro.OnMenuShown += ReadyMatch;

		// when the match intro menu is closed, start the new match
		matchIntro.OnMenuHidden += StartNewMatch;

		// in the beginning of the start match state, show the match start menu and
		// reset the music
		OnMatchStart += matchStart.Show;
		OnMatchStart += gameMusic.Reset;
		OnMatchStart += gameData.AddQueuedPlayers;

		matchStart.OnMenuShown += StartRunning;

		// when the match end menu is closed, show the match recap menu
		matchResults.OnMenuHidden += matchRecap.Show;

		// when the match recap menu is closed, start a new match
		matchRecap.OnMenuHidden += InitMatch;

		// An unlock during a match changes where the recap menu leads next; see QueueUnlockMenu.
		unlockManager.OnUnlock += QueueUnlockMenu;
	}

	protected virtual void OnDisable() {
		matchIntro.OnMenuShown -= ReadyMatch;
		matchIntro.OnMenuHidden -= StartNewMatch;
		matchStart.OnMenuShown -= StartRunning;
		OnMatchStart -= matchStart.Show;
		OnMatchStart -= gameMusic.Reset;
		OnMatchStart -= gameData.AddQueuedPlayers;
		matchResults.OnMenuHidden -= matchRecap.Show;
		matchRecap.OnMenuHidden -= InitMatch;
		unlockManager.OnUnlock -= QueueUnlockMenu;
	}

	protected InGameMenu GetInGameMenu(string menuName) {
		Transform menu = inGameMenus.FindChild(menuName);
		InGameMenu component = null;
		if(menu != null) {
			component = menu.GetComponent<InGameMenu>();
		}
		return component;
	}

	/// <summary>
	/// Runs a state's entry work first and records the state afterwards, so handlers invoked from
	/// here still see the previous state.
	/// </summary>
	protected void SwitchToGameState(GameState newState) {

		switch(newState) {
		case GameState.MatchInit:
			gameData.ResetForMatch();
			statTracker.Reset();
			ConfigMatch();
			if(backgrounds != null) {backgrounds.ChooseBackground();}
			matchIntro.Show();
		
			break;

		case GameState.StartMatch:
			// Screenwrap visuals follow the chosen stage's flag; AssignActiveStage runs the same
			// check while the match is configured.
			if(activeStage.GetComponent<Stage>().hasScreenwrap) {
				screenwrapIndicators.SetActive(true);
				screenBounds.SetActive(true);
			} else {
				screenwrapIndicators.SetActive(false);
				screenBounds.SetActive(false);
			}

			if(OnMatchStart != null) {OnMatchStart();}
			break;

		case GameState.Running:
			if(OnRunningStart != null) {OnRunningStart();}


			break;

		// CleanupMatch starts the exit transition, whose completion shows the results menu; stats,
		// badges, counters and achievements are updated in the meantime.
		case GameState.EndMatch:
			gameHud.StartHidingPlayerHuds();
			screenwrapIndicators.SetActive(false);

			if(OnMatchEnd != null) {OnMatchEnd();}

			CleanupMatch();
			statTracker.DistributeBadges();
			unlockManager.IncrementGamesPlayed();
			gameData.IncrementMatchesPlayed();
			achievements.OnMatchEnded();

			if(gameData.IsShutout()) {
				achievements.OnShutout();
			}

			if(gameData.GameType == C.GameType.Fave) {
				UniqueFaveManager.Instance.HandleFavePlayed( gameData.Ruleset );
			}
			break;

		case GameState.Exiting:
			// Started by name so it runs as a coroutine, and the scene changes only after
			// ExitDelay.
			StartCoroutine("ReturnToMainMenu");
			break;
		}
		state = newState;
	}

	/// <summary>
	/// The mode is chosen before ResetGameHud so the HUD objective matches the mode just enabled.
	/// </summary>
	virtual protected void ConfigMatch() {
		AssignActiveStage();

		AssignRuleset();

		EnableGameMode();
		ResetGameHud();


		RefreshActivePlayers();
	}

	/// <summary>
	/// Two or more players are needed; with fewer the game leaves for the main menu instead of
	/// starting a match.
	/// </summary>
	protected void InitMatch() {
		if(gameData.NumPlayers > 1) {
			SwitchToGameState(GameState.MatchInit);
		} else {
			QuitGame();
		}
	}

	protected void InitPartyMatch() {

		if(gameData.NumPlayers > 1) {
			SwitchToGameState(GameState.MatchInit);
		} else {
			QuitGame();
		}
	}

	/// <summary>
	/// Runs when the intro menu shows: OnPreMatchReady listeners run before the stage is activated,
	/// and OnMatchReady listeners, such as obstacle rule setup, run once it is active.
	/// </summary>
	protected void ReadyMatch() {
		if(OnPreMatchReady != null) {OnPreMatchReady();}
		ShowGameObjects();
		if(OnMatchReady != null) {OnMatchReady();}
	}

	virtual protected void StartNewMatch() {
		SwitchToGameState(GameState.StartMatch);
	}

	virtual protected void EndMatch() {
		SwitchToGameState(GameState.EndMatch);
	}
		

	private void CleanupMatch() {
		HideGameObjects();
	}

	/// <summary>
	/// Restarts after an option change: the mode ends early, the stage is hidden without showing
	/// results, and the next transition completion starts a new match. Nothing happens in EndMatch,
	/// where the match is already closing through the results path.
	/// </summary>
	private void PrepMatchReset() {
		if(state != GameState.EndMatch) {
			CurrentGameMode.EndMatchEarly();
			HideGameObjectsSilently();
			transition.OnComplete += ResetMatch;
		}
	}

	private void ResetMatch() {
		// Unsubscribes itself so later transitions do not restart the match again.
		transition.OnComplete -= ResetMatch;
		InitMatch();
	}

	public void QuitGame() {
		// Also drops itself from the unlock menu in case QueueUnlockMenu hooked it there.
		unlockMenu.OnMenuHidden -= QuitGame;
		SwitchToGameState(GameState.Exiting);
	}

	/// <summary>
	/// Starts a match with the newly unlocked ruleset in sector 0; after that match the recap menu
	/// quits to the main menu instead of showing the unlock menu again.
	/// </summary>
	private void InitNewRuleMatch() {
		unlockMenu.OnMenuHidden -= InitNewRuleMatch;
		gameData.GameType = C.GameType.RuleUnlock;
		gameData.SectorNumber = 0;
		InitMatch();

		matchRecap.OnMenuHidden -= unlockMenu.Show;
		matchRecap.OnMenuHidden += QuitGame;
	}

	/// <summary>
	/// Starts a match in the newest unlocked sector, whose index equals the number of sector
	/// unlocks, and quits after its recap.
	/// </summary>
	private void InitNewSectorMatch() {
		unlockMenu.OnMenuHidden -= InitNewSectorMatch;
		gameData.GameType = C.GameType.StageUnlock;
		gameData.SectorNumber = unlockManager.GetNumberOfSectorUnlocks();
		InitMatch();

		matchRecap.OnMenuHidden -= unlockMenu.Show;
		matchRecap.OnMenuHidden += QuitGame;
	}

	/// <summary>
	/// Replaces the recap's usual InitMatch follow-up with the unlock menu and picks what closing
	/// that menu does from the unlock type; any other type string adds no follow-up.
	/// </summary>
	private void QueueUnlockMenu(UnlockCriteriaData data) {

		matchRecap.OnMenuHidden -= InitMatch;
		matchRecap.OnMenuHidden += unlockMenu.Show;
		switch(data.Type) {
		case "menu":
			unlockMenu.OnMenuHidden += QuitGame;
			break;
		case "rule":
			unlockMenu.OnMenuHidden += InitNewRuleMatch;
			break;
		case "sector":
			unlockMenu.OnMenuHidden += InitNewSectorMatch;
			break;
		}
	}

	private IEnumerator ReturnToMainMenu() {
		gameMusic.StopAllMusic();
		float elapsed = 0.0f;
		// Time is summed from frame deltas after each yield, so at least ExitDelay seconds of game
		// time pass.
		while(elapsed < ExitDelay) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		gameData.Reset();
		ruleManager.ResetCustomRuleset();
		Application.LoadLevel("MainMenuScene");
	}

	virtual protected void AssignRuleset() {
		switch(gameData.GameType) {
		case C.GameType.Chaos:
			gameData.Ruleset = ruleManager.GenerateChaosRuleset();
			break;
		case C.GameType.Party:
			gameData.Ruleset = ruleManager.GetPartyRuleset();
			break;
		case C.GameType.Preset:
			gameData.Ruleset = ruleManager.GetPresetRuleset(gameData.PanelSelected);
			break;
		case C.GameType.Custom:
			gameData.Ruleset = ruleManager.GetCustomRuleset();
			break;
		case C.GameType.RuleUnlock:
			int numRules = unlockManager.GetNumberOfRuleUnlocks();
			// Unlocked rulesets sit after the four selectable presets: with one rule unlock this
			// reads preset 4, with three it reads preset 6.
			int rulesetNum = 4 + numRules-1;
			gameData.Ruleset = ruleManager.GetPresetRuleset(rulesetNum);
			break;
		case C.GameType.StageUnlock:
			int numTotalRules = unlockManager.TotalRuleUnlocks;
			int numSectors = unlockManager.GetNumberOfSectorUnlocks();
			// Stage unlock rulesets follow all rule unlocks: with 3 rule unlocks and 2 sector
			// unlocks the index is 4 + 3 + 2 - 1 = 8.
			int ruleNum = 4 + numTotalRules + numSectors-1;
			gameData.Ruleset = ruleManager.GetPresetRuleset(ruleNum);
			break;
		case C.GameType.Fave:
			List<RuleData> fave = ruleManager.GetFave(gameData.PanelSelected);
			// A missing or empty favourite falls back to the default ruleset.
			if(fave != null && fave.Count > 0) {
				gameData.Ruleset = fave;
			} else {
				gameData.Ruleset = ruleManager.DefaultRuleset;
			}
			break;
		}
	}
	private void EnableGameMode() {
		prevMode = currentMode;
		currentMode = gameData.GameMode;
		if(currentMode == C.GameMode.Randomized) {
			// Picks a mode value from 0 to 3, since the upper bound of the integer Random.Range is
			// excluded.
			currentMode = (C.GameMode)Random.Range(0,4);
		}
		
		// When the mode repeats, the enabled components and the match-over subscription stay as
		// they were.
		if(prevMode != currentMode) {

			for(int i = 0; i < gameModes.Length; i++) {
				if(gameModes[i] == CurrentGameMode) {
					gameModes[i].enabled = true;
				} else {
					gameModes[i].enabled = false;
				}
			}
			
			
			if(OnGameModeChanged != null) {OnGameModeChanged();}
			
			// Moving the EndMatch subscription leaves only the current mode able to end the match.
			if(PrevMode != null) {
				PrevMode.OnMatchOver -= EndMatch;
			}
			CurrentGameMode.OnMatchOver += EndMatch;
		}
	}

	virtual protected void RefreshActivePlayers() {
		// Players map to the Players children by index; enabled players also refresh their
		// screenwrap dummies.
		for(int i = 0; i < players.Length; i++) {
			if(!gameData.IsPlayerEnabled(i)) {
				players[i].SetActive(false);
			} else {
				players[i].SetActive(true);
				players[i].GetComponentInChildren<ScreenWrap>().RefreshDummies();
			}
		}
	}

	virtual protected void AssignActiveStage() {
		randomizeSector = gameData.RandomizedSector;
		Transform sector = null;
		Transform prevParent = null;
		int sectorNum = -1;
		if(activeStage != null) {
			prevParent = activeStage.transform.parent;
		}
		// Stage unlock matches always use the sector stored in gameData, even when sectors are
		// randomized.
		if(randomizeSector && gameData.GameType != C.GameType.StageUnlock) {
			int num = -1;
			do {
				num = sectorBag.Next();
			}while(num > 0 && !unlockManager.IsSectorUnlocked(num));
			sector = sectors.GetChild(num);
		} else {
			sector = sectors.GetChild(gameData.SectorNumber);
		} 

		sectorNum = sector.GetSiblingIndex();
		int numSectors = sector.childCount;
		GameObject stage = null;
		// A forced stage index bypasses the bag; otherwise that sector's own bag picks the stage.
		if(gameData.ForceStage) {
			stage = sector.GetChild(gameData.ForcedStage).gameObject;
		} else {
			stage = sector.GetChild(stageBags[sectorNum].Next()).gameObject;
		}
		activeStage = stage;

		if(activeStage.GetComponent<Stage>().hasScreenwrap) {
			screenwrapIndicators.SetActive(true);
			screenBounds.SetActive(true);
		} else {
			screenwrapIndicators.SetActive(false);
			screenBounds.SetActive(false);
		}
			
	}

	protected void ShowGameObjects() {
		// Activate Stage so we can get screen dimensions
		activeStage.SetActive(true);
		// Player HUDs appear only once the enter transition completes, and ShowPlayerHud then
		// unsubscribes itself.
		transition.OnComplete += ShowPlayerHud;

		StartCoroutine(QueueTransitionIn());
	}

	protected IEnumerator QueueTransitionIn() {
		float elapsed = 0.0f;
		while(elapsed < TieDelay) {
			yield return null;
			elapsed += Time.deltaTime;
		}
		transition.StartEnter();
	}

	private void ShowPlayerHud() {
		transition.OnComplete -= ShowPlayerHud;
		gameHud.StartShowingPlayerHuds();
	}
		

	/// <summary>
	/// Both hide variants run the exit transition, but only this one goes on to the results menu.
	/// </summary>
	private void HideGameObjects() {
		transition.StartExit();
		transition.OnComplete += DisableGameObjects;
	}

	private void HideGameObjectsSilently() {
		transition.StartExit();
		transition.OnComplete += DisableGameObjectsSilently;

	}

	private void DisableGameObjects() {
		// Unsubscribes itself so only this exit transition shows the results menu.
		transition.OnComplete -= DisableGameObjects;
		activeStage.SetActive(false);
		
		matchResults.Show();
	}
	
	private void DisableGameObjectsSilently() {
		transition.OnComplete -= DisableGameObjectsSilently;
		activeStage.SetActive(false);
	}


	private void ResetGameHud() {
		gameHud.EnableActivePlayerHuds();
		gameHud.UpdateObjective(currentMode);
		gameHud.Reset();
	}

	/// <summary>
	/// Applies a choice made in the in-game menu; each change that restarts sets MatchesPlayed to 0
	/// and goes through PrepMatchReset, while choosing the current setting does nothing.
	/// </summary>
	public void HandleGameAction(C.GameAction action, int value) {
		switch(action) {
		case C.GameAction.ChangeToPreset:
			// as long as this isn't what the setting already is,
			// and the value is within the presets range, change the game type
			if(gameData.GameType != C.GameType.Preset || (gameData.GameType == C.GameType.Preset && gameData.PanelSelected != value)) {
				// Only preset panels 0 to 3 are accepted; other values are ignored.
				if(value > -1 && value < 4) {
					gameData.MatchesPlayed = 0;
					gameData.GameType = C.GameType.Preset;
					gameData.Ruleset = ruleManager.GetPresetRuleset(value);
					gameData.PanelSelected = value;
					PrepMatchReset();
				}
			}
			break;
		case C.GameAction.ChangeToParty:
			// only change and restart if the last type wasn't the same, no reason to restart the same exact party
			if(gameData.GameType != C.GameType.Party) {
				gameData.MatchesPlayed = 0;
				gameData.GameType = C.GameType.Party;
				gameData.ClearForcedStage();
				PrepMatchReset(); 
			}
			break;
		case C.GameAction.ChangeToChaos:
			if(gameData.GameType != C.GameType.Chaos) {
				gameData.MatchesPlayed = 0;
				gameData.GameType = C.GameType.Chaos;
				gameData.ClearForcedStage();
				PrepMatchReset();
			}
			break;
		case C.GameAction.ReturnToCustom:
			gameData.OpeningMenu = C.MainMenu.Custom;
			QuitGame();
			break;
		// Only the panel is stored here; AssignRuleset loads the favourite when the new match is
		// configured.
		case C.GameAction.ChangeToFave:
			if(gameData.GameType != C.GameType.Fave || (gameData.GameType == C.GameType.Fave && gameData.PanelSelected != value)) {
				if(value > -1 && value < 4) {
					gameData.MatchesPlayed = 0;
					gameData.GameType = C.GameType.Fave;
					gameData.PanelSelected = value;
					PrepMatchReset();
				}
			}
			break;
		case C.GameAction.ChangeToSector:
			// Reads as (value -1 while not randomized) or a sector different from SectorNumber; -1
			// selects randomized sectors and is also stored as SectorNumber.
			if(gameData.RandomizedSector != true && value == -1 || gameData.SectorNumber != value) {
				if(value == -1) {
					gameData.RandomizedSector = true;
				} else {
					gameData.RandomizedSector = false;
				}
				gameData.SectorNumber = value;
				gameData.ClearForcedStage();
				PrepMatchReset();
			}
			break;
		}
	}
			

	//	Game State
	protected void StartRunning() {
		SwitchToGameState(GameState.Running);
	}
		

	/// <summary>
	/// None gives null, Infinite is found by type, and any other value is used as an index into the
	/// GameMode components gathered in Awake.
	/// </summary>
	public GameMode PrevMode {
		get {
			if(prevMode == C.GameMode.None) {
				return null;
			}
			if(prevMode == C.GameMode.Infinite) {
				return GetComponent<GameModeInfinite>();
			}
			return gameModes[(int)prevMode];
		}
	}
	/// <summary>
	/// Same lookup as PrevMode, applied to the current mode.
	/// </summary>
	public GameMode CurrentGameMode {
		get {
			if(currentMode == C.GameMode.None) {
				return null;
			}
			if(currentMode == C.GameMode.Infinite) {
				return GetComponent<GameModeInfinite>();
			}
			return gameModes[(int)currentMode];
		}
	}
}
