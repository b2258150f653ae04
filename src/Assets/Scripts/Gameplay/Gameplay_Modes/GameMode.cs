/*
 * Base Unity component that runs a match as a cycle of rounds: Awake caches the shared GameData,
 * the selected state manager, an optional sudden-death trigger, a child Timer and the children of
 * "Players". OnEnable links each player's death and fall-complete events to a live-player counter,
 * and the first round starts when the state manager raises its running event. Subclasses judge
 * rounds and call the protected notify methods and coroutines, which set State and then raise the
 * public delegate hooks. A round goes from StartRound to RoundEnd, then QueueNextRound clears and
 * restarts it, until QueueEndMatch ends the match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class GameMode : MonoBehaviour
{   
    
    //Private Fields
    private ManageGameState gameState;
    private TriggerSuddenDeath suddenDeath;
    

    //Protected Consts
    protected const float LossGracePeriod = 0.16f;
    protected const float EndMatchDelay = 3.0f;
    protected const float WinDelay = 2.64f;
    protected const float TieDelay = 0.66f;

    //Protected Fields
    protected GameData gameData;
    protected Transform[] players;
    /// <summary>
    /// Starts at None, so HasRoundStarted stays false until StartRound sets Running.
    /// </summary>
    protected State state = State.None;
    protected Timer timer;
    /// <summary>
    /// Reset to GameData.NumPlayers at each round start, decremented per death or fall event and
    /// incremented by HandlePlayerRespawn; nothing here clamps it at zero.
    /// </summary>
    protected int numLivePlayers = 0;
    /// <summary>
    /// Index into players, or -1 when DetermineRoundWinner finds no visible player.
    /// </summary>
    protected int lastRoundWinner = -1;

    public delegate void GameObjectiveAction();
    /// <summary>
    /// Each hook stays null until something subscribes, so every raise below checks for null first.
    /// </summary>
    public GameObjectiveAction OnRoundStart;
    public GameObjectiveAction OnRoundTied;
    public GameObjectiveAction OnRoundOver;
    public GameObjectiveAction OnRoundWon;
    public GameObjectiveAction OnMatchEnding;
    public GameObjectiveAction OnMatchOver;
    public GameObjectiveAction OnSuddenDeath;
    public GameObjectiveAction OnEarlyMatchEnding;

    public delegate void RoundWinnerAction(int winner);
    public RoundWinnerAction OnRoundWinnerDetermined;
    public RoundWinnerAction OnSuddenDeathWinnerDetermined;

    public bool HasRoundStarted {
        // True in every state but None and RoundEnd, so it includes RoundCleanup and SuddenDeath.
        get { return state != State.None && state != State.RoundEnd; }
    }

    public bool IsRoundOver {
        get { return state == State.RoundEnd; }
    }

    //Unity: Awake
    //---------------------
    void Awake()
    {
        gameData = Singleton<GameData>.Instance;
        // OnEnable subscribes to this manager without a null check, so a selected manager must
        // exist.
        gameState = GetComponent<SelectGameStateManager>().GetSelectedStateManager();


        // Each direct child is one player slot, in sibling order; that index is the player index
        // in DetermineRoundWinner and in SetTimedRespawn's GameData.IsPlayerEnabled(i) call.
        Transform tr = this.transform.FindChild("Players");
        players = new Transform[tr.childCount];
        if (tr != null){
            for(int i = 0; i <tr.childCount; i++){
                players[i] = tr.GetChild(i);
            }
        }
        suddenDeath = GetComponent<TriggerSuddenDeath>();
        timer = GetComponentInChildren<Timer>();
    }

    //Unity: OnEnable
    //---------------------
    protected virtual void OnEnable()
    {
        //Add delegates
        for (int i = 0; i < players.Length; i++){
            // Both death and a finished fall go to the same handler, so each event decrements
            // numLivePlayers once.
            PlayerDeath pd = players[i].GetComponentInChildren<PlayerDeath>();
            if (pd != null){
                pd.OnPlayerDeath += HandlePlayerDeath;
            }
            FallIntoHole fh = players[i].GetComponentInChildren<FallIntoHole>();
            if (fh != null){
                fh.OnFallComplete += HandlePlayerDeath;
            }
        }

        gameState.OnRunningStart += StartRunning;
        // Runs after the subscriptions on every enable, not only the first one.
        EnableAssociatedComponents();

    }

    //Unity: OnDisable
    //---------------------
    protected virtual void OnDisable()
    {
        //Remove delegates
        for (int i = 0; i < players.Length; i++){
            PlayerDeath pd = players[i].GetComponentInChildren<PlayerDeath>();
            if (pd != null){
                pd.OnPlayerDeath -= HandlePlayerDeath;
            }
            FallIntoHole fh = players[i].GetComponentInChildren<FallIntoHole>();
            if (fh != null){
                fh.OnFallComplete -= HandlePlayerDeath;
            }
        }

        // Mirrors OnEnable, so a disabled mode ignores deaths and running-start events.
        gameState.OnRunningStart -= StartRunning;
    }


    //Gameplay Flow: StartRunning
    //-----------------
    protected virtual void StartRunning()
    {
        StartRound();
    }

    //Gameplay Flow: StartRound
    //------------------
    protected virtual void StartRound()
    {
        // Queued players join before the count is taken, so NumPlayers includes them.
        gameData.AddQueuedPlayers();
        numLivePlayers = gameData.NumPlayers;

        // Listeners run before spawning, and state becomes Running only after every active player
        // has spawned.
        if (OnRoundStart != null){ OnRoundStart(); }

        SpawnPlayers();

        state = State.Running;
    }

    //Gameplay Flow: CleanupRound
    //-------------------
    protected virtual void CleanupRound()
    {
        state = State.RoundCleanup;
        ClearPlayers();
    }
    

    //Gameplay Flow: TriggerSuddenDeath
    //-------------------
    protected virtual void TriggerSuddenDeath()
    {
        // The trigger component is optional; state and OnSuddenDeath change either way.
        if(suddenDeath != null){
            suddenDeath.TriggerSuddenDeathEffect();
        }
        state = State.SuddenDeath;

        if (OnSuddenDeath != null) { OnSuddenDeath(); }
    }
    

    //Gameplay Flow: NotifyRoundWon
    //-------------------        
    protected virtual void NotifyRoundWon()
    {
        // Set before any hook runs, so IsRoundOver is already true inside the listeners.
        state = State.RoundEnd;

        // With no visible player the result is -1 and only OnRoundOver fires; NotifyRoundTied also
        // raises OnRoundTied.
        lastRoundWinner = DetermineRoundWinner();
        if (lastRoundWinner != -1) {
            //Order here is significant.: Eg. Winner is announced first
            if (OnRoundWinnerDetermined != null) {
                OnRoundWinnerDetermined(lastRoundWinner);
            }
            if (OnRoundWon != null) { OnRoundWon(); }
        }

        if (OnRoundOver != null) { OnRoundOver(); }
    }

    //Gameplay Flow: NotifyRoundTied
    //-------------------
    protected virtual void NotifyRoundTied()
    {
        state = State.RoundEnd;

        if (OnRoundTied != null) { OnRoundTied(); }
        if (OnRoundOver != null) { OnRoundOver(); }
    }

    //Gameplay Flow: QueueNextRound
    //-------------------
    protected IEnumerator QueueNextRound(float delay)
    {
        float elapsed = 0;
        // Counts scaled frame time after each yield; a delay of 0 skips the loop and restarts the
        // round in the same frame.
        while (elapsed < delay) {
            yield return null;
            elapsed += Time.deltaTime;
        }

        // Clearing first means the players who were cleared are then respawned by StartRound.
        CleanupRound();
        StartRound();
    }

    //Gameplay Flow: EndMatchEarly
    //-------------------
    public void EndMatchEarly()
    {
        // Unlike EndMatch, this skips LockPlayerRanks and raises OnEarlyMatchEnding instead of
        // OnMatchOver.
        CleanupRound();
        state = State.None;

        if (OnEarlyMatchEnding != null) { OnEarlyMatchEnding(); }
    }

    //Gameplay Flow: EndMatch
    //-------------------
    protected virtual void EndMatch()
    {
        CleanupRound();
        state = State.None;
        // Ranks are locked before OnMatchOver, so its listeners see the final order.
        gameData.LockPlayerRanks();

        if(OnMatchOver != null){ OnMatchOver(); }
    }

    //Utility: SpawnPlayers
    //-------------------
    protected void SpawnPlayers()
    {
        for (int i = 0; i < players.Length; i++)
        {
            // Inactive slots are skipped; the same rule holds in ClearPlayers and KillPlayers.
            if (players[i].gameObject.activeInHierarchy)
            {
                players[i].GetComponentInChildren<PlayerData>().RefreshSpawnPoint();
                players[i].GetComponentInChildren<PlayerSpawn>().Spawn();
            }
        }
    }

    //Utility: ClearPlayers
    //-------------------
    protected void ClearPlayers()
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].gameObject.activeInHierarchy)
            {
                players[i].GetComponentInChildren<PlayerDeath>().Clear();
            }
        }
    }

    //Utility: KillPlayers
    //-------------------
    protected void KillPlayers()
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].gameObject.activeInHierarchy)
            {
                players[i].GetComponentInChildren<PlayerDeath>().Kill();
            }
        }
    }

    //Utility: SetTimedRespawn
    //-------------------
    protected void SetTimedRespawn(bool timedRespawn)
    {
        for (int i = 0; i < players.Length; i++)
        {
            // Uses GameData's enabled flag rather than activeInHierarchy, unlike the other player
            // loops.
            if (gameData.IsPlayerEnabled(i)) {
                players[i].GetComponentInChildren<TimedRespawn>().enabled = timedRespawn;
            }
        }
    }

    //Utility: EnableTimer
    //-------------------
    protected void EnableTimer(bool enableTimer)
    {
        if (timer != null)
        {
            timer.enabled = enableTimer;
        }
    }


    //Utility: QueueEndMatch
    //-------------------
    protected IEnumerator QueueEndMatch(float delay)
    {
        // Respawn is switched off before OnMatchEnding and the wait, so no one comes back during
        // the delay.
        SetTimedRespawn(false);
        
        if (OnMatchEnding != null) { OnMatchEnding(); }

        float elapsed = 0;
        while (elapsed < delay )
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        EndMatch();
    }

    //Utility: DetermineRoundWinner() 
    //-------------------
    protected int DetermineRoundWinner() 
    {
        // The lowest index wins: with slot 0 inactive, slot 1's renderer hidden and slots 2 and 3
        // visible, it returns 2.
        for (int i = 0; i < players.Length; i++) {
            Transform player = players[i];
            if (player.gameObject.activeInHierarchy  && player.GetComponentInChildren<MeshRenderer>().enabled) {
                return i;
            }
        }
        return -1;
    }


    //Gameplay Flow: HandlePlayerDeath
    //------------
    protected virtual void HandlePlayerDeath()
    {
        // Virtual so subclasses can judge the round after the count drops.
        numLivePlayers--;
    }
    //Gameplay Flow: HandlePlayerRespawn
    //------------
    protected virtual void HandlePlayerRespawn()
    {
        numLivePlayers++;
    }
    
    //Protected Abstract Methods
    //--------------------------
    protected abstract void EnableAssociatedComponents();
    protected abstract bool IsSuddenDeath();
    /// <summary>
    /// The default never ends the match; subclasses override it.
    /// </summary>
    protected virtual bool IsMatchOver()
    {
        return false;
    }

    //Public Virtual Methods
    //----------------------
    public virtual void HandlePlayerDropIn(int playerId)
    {
    }

    protected enum State
    {
        None,
        Running,
        RoundJudgement,
        RoundEnd,
        RoundCleanup,
        SuddenDeath
    }
}
