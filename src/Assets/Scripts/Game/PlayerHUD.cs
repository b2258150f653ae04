using UnityEngine;

/// <summary>
/// Reference to all the PlayerHUD components in the scene so other classes can access them easily.
/// </summary>
public class PlayerHUD : MonoBehaviour
{
    public delegate void PlayerHudAction();
    public PlayerHudAction OnHudShown;
    public PlayerHudAction OnHudHidden;

    [SerializeField]
    private GameObject player;

    private GameObject background;
    private GameObject playerName;
    private GameObject hudBar;
    private ScoreTracker[] scoreTrackers;
    private ScoreTracker activeTracker;
    private Transition transition;
    private AudioSource audioSource;
    private ResetColorOnHudHidden[] colorResetters;

    [SerializeField]
    private float showPitch = 1f;

    [SerializeField]
    private float hidePitch = 0.75f;

    /// <summary>
    /// Expects children named PlayerName, Background, HUDBar and ScoreTrackers. Each is given the
    /// serialized player, so they all follow the same player.
    /// </summary>
    private void Awake()
    {
        playerName = transform.FindChild("PlayerName").gameObject;
        playerName.GetComponent<ChangeColorOnPlayerDeath>().Player = player;

        background = transform.FindChild("Background").gameObject;
        background.GetComponent<ChangeColorOnPlayerDeath>().Player = player;

        hudBar = transform.FindChild("HUDBar").gameObject;
        hudBar.GetComponent<ChangeColorOnPlayerDeath>().Player = player;

        // The trackers' hierarchy order must match the C.GameMode values, because
        // EnableAppropriateScoreTracker indexes this array with the cast enum.
        scoreTrackers = transform.FindChild("ScoreTrackers").GetComponentsInChildren<ScoreTracker>();
        for (int i = 0; i < scoreTrackers.Length; i++)
        {
            scoreTrackers[i].Player = player;
        }

        transition = GetComponent<Transition>();
        audioSource = GetComponent<AudioSource>();

        colorResetters = GetComponentsInChildren<ResetColorOnHudHidden>();
        for (int i = 0; i < colorResetters.Length; i++)
        {
            // Each resetter subscribes to OnHudHidden through this setter.
            colorResetters[i].HUD = this;
        }
    }

    private void OnEnable()
    {
        // Refreshed on every enable so a renamed player shows the current name. Commit rebuilds
        // the tk2d mesh after the text change.
        tk2dTextMesh playerNameText = playerName.GetComponent<tk2dTextMesh>();
        playerNameText.text = Singleton<GameData>.Instance.GetPlayerName(player.GetComponentInChildren<PlayerData>().PlayerID);
        playerNameText.Commit();
    }

    /// <summary>
    /// Resets the dynamically updated parts of the HUD in between matches.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < scoreTrackers.Length; i++)
        {
            scoreTrackers[i].Reset();
        }
    }

    /// <summary>
    /// Slides the HUD in from the edge of the screen.
    /// </summary>
    public void Show()
    {
        // Show and Hide share one AudioSource and differ only by the pitch set here.
        audioSource.pitch = showPitch;
        transition.StartEnter();
        // The handler removes itself on completion, so each Show delivers one OnHudShown.
        transition.OnComplete += OnShowFinished;
    }

    /// <summary>
    /// Slides the HUD off of the edge of the screen.
    /// </summary>
    public void Hide()
    {
        audioSource.pitch = hidePitch;
        transition.StartExit();
        transition.OnComplete += OnHideFinished;
    }

    /// <summary>
    /// Notifies any interested listeners when the show animation is complete.
    /// </summary>
    /// <param name="t">The Transition that was triggered to animate the HUD and that has now finished.</param>
    private void OnShowFinished(Transition t)
    {
        transition.OnComplete -= OnShowFinished;

        if (OnHudShown != null)
        {
            OnHudShown();
        }
    }

    /// <summary>
    /// Notifies any interested listeners when the hide animation is complete.
    /// </summary>
    /// <param name="t">The Transition that was triggered to animate the HUD and that has now finished.</param>
    private void OnHideFinished(Transition t)
    {
        transition.OnComplete -= OnHideFinished;

        if (OnHudHidden != null)
        {
            OnHudHidden();
        }
    }

    /// <summary>
    /// Sets the appropriate ScoreTracker active based on which type of game is being played.
    /// </summary>
    public void EnableAppropriateScoreTracker(C.GameMode objective)
    {
        int index = (int)objective;
        // An out-of-range mode leaves every tracker and activeTracker as they were.
        if (index < 0 || index >= scoreTrackers.Length)
        {
            return;
        }

        for (int i = 0; i < scoreTrackers.Length; i++)
        {
            if (i == index)
            {
                activeTracker = scoreTrackers[i];
                activeTracker.gameObject.SetActive(true);
                continue;
            }

            scoreTrackers[i].gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Tells the score tracker to add points because this player won the round.
    /// </summary>
    public void HandleRoundWin()
    {
        // activeTracker is null until EnableAppropriateScoreTracker picks one, so call that first;
        // the same holds for Score.
        activeTracker.HandleRoundWin();
    }

    /// <summary>
    /// Tells the score tracker to pause tracking until a Sudden Death winner is determined.
    /// </summary>
    public void HandleSuddenDeath()
    {
        activeTracker.HandleSuddenDeath();
    }

    /// <summary>
    /// Tells the score tracker to add points for this player because it won a Sudden Death battle.
    /// </summary>
    public void HandleSuddenDeathWin()
    {
        activeTracker.HandleSuddenDeathWon();
    }

    public int Score
    {
        get
        {
            return activeTracker.Score;
        }
    }

    public Transition Transition
    {
        get
        {
            return transition;
        }
    }
}
