/*
 * Builds a test game in Infinite mode. Awake creates the input and player audio managers if they
 * are missing, chooses a stage, matches the screenwrap objects to it and registers four players
 * with GameData. Start hands the players to the slow-motion manager and waits TieDelay seconds. It
 * then activates the stage and turns the inspector toggles into a RuleData list stored on
 * GameData. Obstacle, mover and player rule components then enable their active rules, and
 * OnValidate repeats that step whenever inspector values change after Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Testbed : ManageGameState
{
    private SloMoManager sloMo;

    private List<RuleData> ruleset;
    private ManageObstacleRules obstacleRules;
    private ManagePlayerRules[] playerRules;

    [SerializeField]
    private bool bounceWalls;
    [SerializeField]
    private bool zoomWalls;
    [SerializeField]
    private bool bounceBullets;
    [SerializeField]
    private bool syncThrust;
    [SerializeField]
    private bool syncShot;
    [SerializeField]
    private bool playerShield;
    [SerializeField]
    private bool stealth;
    [SerializeField]
    private bool holes;
    [SerializeField]
    private bool adrenalineShots;
    [SerializeField]
    private bool clones;
    [SerializeField]
    private bool reflectors;
    [SerializeField]
    private bool stickyLines;

    [SerializeField]
    private int testSector = -1;
    [SerializeField]
    private int testStage = -1;

    protected override void Awake()
    {
        if (GameObject.Find("InputManager") == null)
        {
            GameObject prefab = (GameObject)Instantiate(Resources.Load("Prefabs/Managers/InputManager"));
            // Instantiate appends "(Clone)" to the name, so renaming lets GameObject.Find match
            // this object on later checks.
            prefab.name = "InputManager";
        }
        if (GameObject.Find("PlayerAudioManager") == null)
        {
            GameObject audio = (GameObject)Instantiate(Resources.Load("Prefabs/Managers/PlayerAudioManager"));
            audio.name = "PlayerAudioManager";
        }

        sloMo = GetComponent<SloMoManager>();

        currentMode = C.GameMode.Infinite;
        transition = GetComponent<TransitionManager>();

        sectors = transform.FindChild("Sectors");
        screenwrapIndicators = transform.FindChild("ScreenwrapIndicators").gameObject;
        screenBounds = transform.FindChild("ScreenBounds").gameObject;

        // Picks a random sector under Sectors, then a random stage within it; the chosen sector
        // needs at least one stage child.
        if (randomizeSector)
        {
            Transform randomSector = sectors.GetChild(Random.Range(0, sectors.childCount));
            int stageCount = randomSector.childCount;
            activeStage = randomSector.GetChild(Random.Range(0, stageCount)).gameObject;
        }
        else if (testSector > -1)
        {
            Transform selectedSector = sectors.GetChild(testSector);
            int stageCount = selectedSector.childCount;
            if (testStage > -1 && testStage < selectedSector.childCount)
            {
                activeStage = selectedSector.GetChild(testStage).gameObject;
            }
            else
            {
                activeStage = selectedSector.GetChild(Random.Range(0, stageCount)).gameObject;
            }
        }
        else
        {
            // With no sector chosen, this looks for a direct child named by testStage, such as
            // "Stage2" for 2 or "Stage-1" for the default -1. A child named "Stage-1" is the
            // fallback and must exist, since activeStage is read next.
            activeStage = FindHelper.FindChildAsGameObject(transform, "Stage" + testStage.ToString());
            if (activeStage == null) { activeStage = FindHelper.FindChildAsGameObject(transform, "Stage-1"); }
        }

        if (activeStage.GetComponent<Stage>().hasScreenwrap)
        {
            screenwrapIndicators.SetActive(true);
            screenBounds.SetActive(true);
        }
        else
        {
            screenwrapIndicators.SetActive(false);
            screenBounds.SetActive(false);
        }

        // The loop assumes InitPlayers fills players with at least four entries; each index is
        // also registered as a player in GameData.
        InitPlayers();
        playerRules = new ManagePlayerRules[4];
        for (int i = 0; i < 4; ++i)
        {
            Singleton<GameData>.Instance.AddPlayer(i);
            playerRules[i] = players[i].GetComponentInChildren<ManagePlayerRules>();
        }

        ruleManager = Singleton<RuleManager>.Instance;
        // ruleset is created last, so OnValidate treats a non-null ruleset as proof that Awake has
        // finished.
        ruleset = new List<RuleData>();
    }

    /// <summary>
    /// These overrides do not call base, so the base class's OnEnable and OnDisable logic does not
    /// run in the testbed.
    /// </summary>
    protected override void OnEnable()
    {

    }

    protected override void OnDisable()
    {

    }

    protected override void Start()
    {
        if (sloMo != null)
        {
            for (int i = 0; i < players.Length; ++i)
            {
                sloMo.AddPlayer(players[i]);
            }
        }

        StartCoroutine("WaitForLoad");
    }

    private void CreateDummies()
    {
        for (int i = 0; i < players.Length; ++i)
        {
            players[i].GetComponentInChildren<ScreenWrap>().CreateDummyPlayers();
        }
    }

    /// <summary>
    /// Time is counted after each yielded frame, so at least one frame passes before FinishLoad,
    /// even when TieDelay is zero.
    /// </summary>
    private IEnumerator WaitForLoad()
    {
        float elapsed = 0f;
        while (elapsed < TieDelay)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        FinishLoad();
    }

    /// <summary>
    /// When testStage is set, play starts only after the transition-in completes; otherwise it
    /// starts at once. Dummies and rules are applied after the stage is active, so components on
    /// the stage are found.
    /// </summary>
    protected virtual void FinishLoad()
    {
        if (activeStage != null && testStage != -1)
        {
            activeStage.SetActive(true);
            StartCoroutine(QueueTransitionIn());
            transition.OnComplete += StartRunning;
        }
        else
        {
            activeStage.SetActive(true);
            StartRunning();
        }

        CreateDummies();
        RefreshRuleset();
    }

    /// <summary>
    /// Rebuilds the rule list from scratch, so toggles that are switched off drop out. Components
    /// are looked up again under the active stage on each call.
    /// </summary>
    private void RefreshRuleset()
    {
        ruleset.Clear();
        RefreshActiveRules();

        Singleton<GameData>.Instance.Ruleset = ruleset;

        // enable the active rules on all the things that have enablable components
        if (activeStage != null)
        {
            ManageObstacleRules[] obs = FindHelper.FindComponentsInChildren<ManageObstacleRules>(activeStage.transform);
            for (int i = 0; i < obs.Length; ++i)
            {
                obs[i].EnableActiveRules();
            }

            ManageMoverRules[] movers = FindHelper.FindComponentsInChildren<ManageMoverRules>(activeStage.transform);
            for (int i = 0; i < movers.Length; ++i)
            {
                movers[i].EnableActiveRules();
            }
        }

        for (int i = 0; i < playerRules.Length; ++i)
        {
            playerRules[i].EnableActiveRules();
        }
    }

    private void RefreshActiveRules()
    {
        // The walls always get exactly one of "bounce walls" or "deadly walls". The other rules
        // are added only when their toggle is on, in field order. For example, bounceWalls off and
        // stealth on gives ["deadly walls", "stealth"].
        if (bounceWalls)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("bounce walls"));
        }
        else
        {
            ruleset.Add(ruleManager.GetRuleBySignal("deadly walls"));
        }

        if (zoomWalls)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("zoom walls"));
        }

        if (bounceBullets)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("bounce bullet"));
        }

        if (syncThrust)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("sync thrust"));
        }

        if (syncShot)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("sync shot"));
        }

        if (playerShield)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("shielded"));
        }

        if (stealth)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("stealth"));
        }

        if (holes)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("holes"));
        }

        if (adrenalineShots)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("adrenaline shots"));
        }

        if (clones)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("clones"));
        }

        if (reflectors)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("reflectors"));
        }

        if (stickyLines)
        {
            ruleset.Add(ruleManager.GetRuleBySignal("sticky lines"));
        }
    }

    private void RefreshPlayerRules()
    {

    }

    /// <summary>
    /// Unity calls this when inspector values change, which can happen before Awake has run.
    /// </summary>
    private void OnValidate()
    {
        if (ruleset != null) // indicates this is running after awake
        {
            RefreshRuleset();
        }
    }
}
