using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// PlayerBar: Represents a player score bar.
/// Handles moving from the main screen to the podium.
/// </summary>
public class PlayerBarNew : MonoBehaviour 
{	
	// Delegate function for when the move action is finished
	public delegate void PlayerBarAction();
	/// <summary>
	/// Raised after every finished move, once FinishMove has advanced the state.
	/// </summary>
	public PlayerBarAction OnMoveFinished;
	
	// Delegate function for when the player bar is off screen
	public PlayerBarAction OnOffscreenState;
	
	/// <summary>
	/// Receives the id set through BarID, or -1 if it was never set.
	/// </summary>
	public delegate void SpecificBarAction(int index);
	public SpecificBarAction OnDividerState;
	
	// Indicates where a bar will stop moving when showing match stats
	private const float RecapY = 120.0f;

	// Indicates the exact score of the player
	private float currentValue;

	// Indicates the target value we should move to
	private float targetValue;

	// Indicates the maximum possible score value	
	private float maxValue;

	// Determines this bar's target position on screen
	[SerializeField]
	private float minY;

	// Determines this bar's target position on screen
	[SerializeField]
	private float maxY;
	
	// The gameobject that handles movement
	private Move moveScript;
	
	// The gameobject that handles scaling
	private Scale scaleScript;
	
	// Handles the color of the bump and decal of the bar
	private ChangeColor[] colorScripts;
	
	// Bar
	private Transform bar;
	
	// Podium Ship
	private PodiumShip ship;
	
	// Rank
	private PlayerRank rank;
	
	// Match recap info
	private GameObject recapInfo;
	
	#region Audio

	private AudioSource cheerAudioSource;
	private AudioSource winStingerSource;
	private AudioSource winnerRiseSource;
	private AudioSource loserRiseSource;
	
	[SerializeField]
	private AudioClip cheerClip;
	
	[SerializeField]
	private AudioClip winStingerClip;
		
	[SerializeField]
	private AudioClip winnerRiseClip;
	
	[SerializeField]	
	private AudioClip loserRiseClip;
	
	[SerializeField]	
	private AudioClip winMusicClip;
	
	[SerializeField]
    private AudioMixerGroup sfxMixerGroup;
    
    [SerializeField]
    private AudioMixerGroup musicMixerGroup;
    	
	#endregion

	// The target coordinates
	private Vector2 targetPosition = Vector2.zero;
	
	// Remembers the original position of the bar
	private Vector2 originalPosition = Vector2.zero;
	
	// Podium jump delay
    [SerializeField]
    private float podiumDelay = 1.0f;
	
	// Primary color
	private Color primaryColor = Color.white;
	
	// Secondary color
	[SerializeField]
	private Color secondaryColor = Color.white;
	
	// Bar ID
    private int barId = -1;
	
	// State of the bar
	private enum State
	{
		/// <summary>
		/// Flow: TransitionToPodium, Podium, TransitionToMatchRecap, MatchRecap,
		/// TransitionToDivider, Divider, TransitionToOffscreen, Offscreen. A winner first passes
		/// through TransitionToWinnerPodium, WinnerPodium and TransitionToOriginalPosition before
		/// reaching Podium. All public transitions except TransitionToPodium return early when the
		/// bar is not in their expected state.
		/// </summary>
		Offscreen,
		TransitionToWinnerPodium,
		WinnerPodium,
		TransitionToOriginalPosition,
		TransitionToPodium,
		Podium,
		TransitionToMatchRecap,
		MatchRecap,
		TransitionToDivider,
		Divider,
		TransitionToOffscreen
	}
	
	// Determines the current state of the bar
	private State state = State.Offscreen;

	/// <summary>
	/// Grabs handles to components used on awake
	/// </summary>
	private void Awake()
    {
		// Find all of our needed scripts
		bar = transform.FindChild("Bar");
		
		// Needed scripts
		moveScript = GetComponent<Move>();
		// Scale sits on the Bar child, so bar scaling leaves the tail and rank untouched.
		scaleScript = bar.GetComponent<Scale>();
		
		// Color scripts
		colorScripts = transform.GetComponentsInChildren<ChangeColor>();
		// The first ChangeColor's sprite color becomes the primary color that Reset restores; this
		// needs at least one ChangeColor child.
		primaryColor = colorScripts[0].GetComponent<tk2dSprite>().color;
		
		// Podium ship
		ship = GetComponentInChildren<PodiumShip>();
		
		// Rank
		rank = GetComponentInChildren<PlayerRank>();
		
		// Audio
		cheerAudioSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 0.5f, false, cheerClip);
		// The cheer and both rise sounds go to the sfx group; the win stinger goes to the music
		// group.
		cheerAudioSource.outputAudioMixerGroup = sfxMixerGroup;
		winStingerSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, false, winStingerClip);
		winStingerSource.outputAudioMixerGroup = musicMixerGroup;
		winnerRiseSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 0.05f, false, winnerRiseClip);
		winnerRiseSource.outputAudioMixerGroup = sfxMixerGroup;
		loserRiseSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 0.05f, false, loserRiseClip);
		loserRiseSource.outputAudioMixerGroup = sfxMixerGroup;
		
		// Match recap stuff
		recapInfo = transform.FindChild("RecapInfo").gameObject;
		// Real score dots are shown and the demo dots are hidden.
		recapInfo.transform.FindChild("ScoreDots").gameObject.SetActive(true);
		recapInfo.transform.FindChild("DemoScoreDots").gameObject.SetActive(false);
	}
	
	// Use this for initialization
	private void Start()
	{
		RefreshTailSize();
	}
	
	// Resets the bar back to its original state
	public void Reset()
	{
		// Podium ship needs to reset first
		ship.Reset();
		
		bar.localScale = new Vector3(1.0f, 1.0f, bar.localScale.z);
		// Returns to the position recorded by TransitionToPodium; before that call
		// originalPosition is zero.
		transform.position = new Vector3(originalPosition.x, originalPosition.y, transform.position.z);
		
		scaleScript.GetComponent<Transform>().localScale = new Vector3(1.0f, 1.0f, scaleScript.GetComponent<Transform>().localScale.z);
		
		for(int i = 0; i < colorScripts.Length; ++i)
		{
			colorScripts[i].GetComponent<tk2dSprite>().color = primaryColor;
		}
		
		RefreshTailSize();
	}
	
	/// <summary>
	/// Resizes the tail of the bar depending on the number of players.
	/// </summary>
    private void RefreshTailSize()
    {		
		Transform tail = transform.FindChild("Tail");
		// Restore scale first, because TransitionToDivider scales the tail's Y to zero.
		tail.localScale = new Vector3(1.0f, 1.0f, tail.localScale.z);
		
		tk2dSprite tailBody = tail.FindChild("TailBody").GetComponent<tk2dSprite>();
		tk2dSprite tailEnd = tail.FindChild("TailEnd").GetComponent<tk2dSprite>();

		// The body scale times the player count is 720 in each case (180×4, 240×3, 360×2), and the
		// end sprite's suffix is twice the body scale. Other player counts keep whatever scale and
		// sprite were set before.
		switch(Singleton<GameData>.Instance.NumPlayers)	
		{
			case 4:
				tailBody.scale = new Vector3(180.0f, tailBody.scale.y, tailBody.scale.z);
                tailEnd.SetSprite("panelBase_360");
				break;
			case 3:
				tailBody.scale = new Vector3(240.0f, tailBody.scale.y, tailBody.scale.z);
                tailEnd.SetSprite("panelBase_480");
				break;
			case 2:
				tailBody.scale = new Vector3(360.0f, tailBody.scale.y, tailBody.scale.z);
                tailEnd.SetSprite("panelBase_720");
				break;
		}
	}
	
	/// <summary>
	/// Transitions the bar to the podium.
	/// </summary>
	public void TransitionToPodium(bool isWinner)
	{
		RefreshTailSize();
		
		// Recorded here for TransitionToOriginalPosition and Reset.
		originalPosition = transform.position;
		
		if(isWinner)
		{
			// The winner jumps to x = 0 at once; only Y is animated afterwards.
			transform.position = new Vector3(0.0f, transform.position.y, transform.position.z);
			state = State.TransitionToWinnerPodium;
			cheerAudioSource.Play();
			winStingerSource.Play();
		}
		else
		{
			ship.MarkAsRunnerUp();
			
			state = State.TransitionToPodium;
			
			// Pitch rises with rank: 2 gives 1.0, 3 gives 1.1, 4 gives 1.2. Any other rank keeps
			// the previous pitch.
			switch(rank.Value)
			{
				case 2:
					loserRiseSource.pitch = 1.0f;
					break;
				case 3:
					loserRiseSource.pitch = 1.1f;
					break;
				case 4:
					loserRiseSource.pitch = 1.2f;
					break;
			}
			loserRiseSource.Play();
		}
		
		rank.GetComponent<Transition>().StartEnter();	
		
		// Must come after the winner's X is set, because GetPositionFromValue keeps the current
		// local X.
		CalculateTargetPosition();
		
		// State must already be set, since RefreshMoveScript picks the duration and easing from
		// it.
		RefreshMoveScript();
		moveScript.Activate();
	}
	
	/// <summary>
	/// Transitions the bar back to the main screen.
	/// </summary>
	public void TransitionToOriginalPosition()
	{
		// Make doubly sure that we are at the podium
		if(state != State.WinnerPodium)
		{
			return;
		}
		
		state = State.TransitionToOriginalPosition;
		
		// Only X returns to the recorded position; Y stays where the podium move left it.
		targetPosition = new Vector2(originalPosition.x, transform.position.y);
		RefreshMoveScript();
		
		moveScript.Activate();
	}
	
	/// <summary>
	/// Transitions the bar to the match info screen
	/// </summary>
	public void TransitionToMatchRecap()
	{
		// Make doubly sure that we are at the podium
		if(state != State.Podium)
		{
			return;
		}
		
		state = State.TransitionToMatchRecap;
		
		targetPosition = new Vector2(transform.localPosition.x, RecapY);
		RefreshMoveScript();
		
		moveScript.Activate();
		
		ActivateColorScripts();
	}
	
	/// <summary>
	/// Scales the bar when moving to the match recap. 
	/// </summary>
	public void ScaleToMatchRecap()
	{
		// The bar reaches MatchRecap only through this scale finishing in FinishBarScale; the move
		// finishing leaves the state unchanged.
		if(state != State.TransitionToMatchRecap)
		{
			return;
		}
		
		// Only Y scales, to 0.7; X keeps its current value.
		scaleScript.TargetScale = new Vector2(transform.localScale.x, 0.7f);
		scaleScript.duration = 0.33f;
		scaleScript.EaseType = Interpolate.EaseType.EaseOutQuad;
		scaleScript.Activate();
		scaleScript.OnScaleFinish += FinishBarScale;
	}
	
	/// <summary>
	/// Transitions to the divider.
	/// </summary>
	public void TransitionToDivider()
	{
		if(state != State.MatchRecap)
		{
			return;
		}
		
		state = State.TransitionToDivider;
		// The recap exit and the tail collapse run in parallel; Divider is reached when the tail
		// scale finishes, not when the recap exit does.
		recapInfo.GetComponentInChildren<ScoreDotEffect>().Stop();
		recapInfo.GetComponent<TransitionManager>().OnComplete += OnRecapInfoHidden;
		recapInfo.GetComponent<TransitionManager>().StartExit();
		// Subscribe before Activate so the finish event is not missed.
		transform.FindChild("Tail").GetComponent<Scale>().OnScaleFinish += FinishTailScale;
		transform.FindChild("Tail").GetComponent<Scale>().TargetScale = new Vector2(1.0f, 0.0f);
		transform.FindChild("Tail").GetComponent<Scale>().Activate();
	}
	
	/// <summary>
	/// Transitions the bar to the offscreen state
	/// </summary>
	/// <param name="hideCompletely">If set to <c>true</c> the bar is scaled away completely.</param>
	public void TransitionToOffscreen(bool hideCompletely)
	{
		if(state != State.Divider)
		{
			return;
		}
		
		state = State.TransitionToOffscreen;
		
		scaleScript.duration = 0.33f;
		scaleScript.EaseType = Interpolate.EaseType.EaseOutQuad;
		
		if(hideCompletely)
		{
			// With hideCompletely, Offscreen is reached only after the Y-to-zero scale ends.
			// Without it, the event fires immediately.
			scaleScript.TargetScale = new Vector2(transform.localScale.x, 0.0f);
			scaleScript.Activate();
			scaleScript.OnScaleFinish += FinishBarScale;
		}
		else
		{
			// Listeners run while the state is still TransitionToOffscreen.
			if(OnOffscreenState != null)
			{
				OnOffscreenState();
			}
			state = State.Offscreen;
		}
	}

	/// <summary>
	/// Gets the position corresponding to the specified value.
	/// </summary>
	/// <returns>The position from value.</returns>
	/// <param name="f">The value from 0 to 1.</param>
	Vector2 GetPositionFromValue(float f)
	{
		// Linear map where 0 gives minY and 1 gives maxY. With minY 100, maxY 300 and f 0.5 the
		// result is 200; values outside 0 to 1 extrapolate.
		float newY = f * (maxY - minY) + minY;
		return new Vector2(transform.localPosition.x, newY);
	}
	
	/// <summary>
	/// Calculates the target position.
	/// </summary>
	void CalculateTargetPosition()
	{
		targetPosition = GetPositionFromValue(targetValue);
	}

	/// <summary>
	/// Refreshes the move script.
	/// </summary>
	void RefreshMoveScript()
	{
		Vector2 target = targetPosition;
		// States not listed below keep a zero duration and Linear easing.
		float transitionTime = 0;
		Interpolate.EaseType easeType = Interpolate.EaseType.Linear;
		
		switch(state)
		{
			case State.TransitionToWinnerPodium:
			case State.TransitionToPodium:
				transitionTime = podiumDelay;
				easeType = Interpolate.EaseType.EaseOutQuart;
				break;

			case State.TransitionToOriginalPosition:
				transitionTime = 0.33f;
				easeType = Interpolate.EaseType.EaseInOutQuad;
				break;
			
			case State.TransitionToMatchRecap:
				transitionTime = 0.66f;
				easeType = Interpolate.EaseType.EaseInOutQuad;
				// The ship starts leaving while the recap move is being set up.
				ship.Hide();
				break;
		}
		
		moveScript.TargetPos = target;
		moveScript.duration = transitionTime;
		moveScript.EaseType = easeType;

		// FinishMove detaches itself, so each call here adds exactly one handler for one move.
		moveScript.OnMoveFinish += FinishMove;
	}
	
	/// <summary>
	/// Finishes the move.
	/// </summary>
	void FinishMove()
	{		
		moveScript.OnMoveFinish -= FinishMove;
		
		switch(state)
		{
			case State.TransitionToWinnerPodium:
				// The winner stops at WinnerPodium and needs TransitionToOriginalPosition to reach
				// Podium.
				state = State.WinnerPodium;
				break;

			case State.TransitionToOriginalPosition:
			case State.TransitionToPodium:
				state = State.Podium;
				break;
				
			case State.TransitionToMatchRecap:
				// State stays TransitionToMatchRecap; FinishBarScale later sets MatchRecap.
				ShowRecapInfo();
				break;
		}
		
		if(OnMoveFinished != null)
		{
			OnMoveFinished();
		}
	}
	
	/// <summary>
	/// Transitions the bar after the scaling component is finished
	/// </summary>
	void FinishBarScale()
	{
		scaleScript.OnScaleFinish -= FinishBarScale;
		
		switch(state)
		{
			case State.TransitionToMatchRecap:
				state = State.MatchRecap;
				break;

			case State.TransitionToDivider:
				// Reached after the scale in OnRecapInfoHidden; Divider is set by FinishTailScale
				// instead.
				break;
			
			case State.TransitionToOffscreen:
				if(OnOffscreenState != null)
				{
					OnOffscreenState();
				}
				state = State.Offscreen;
				break;
		}
	}
	
	/// <summary>
	/// Finishs the tail scale.
	/// </summary>
	void FinishTailScale()
	{
		transform.FindChild("Tail").GetComponent<Scale>().OnScaleFinish -= FinishTailScale;
		
		state = State.Divider;
		if(OnDividerState != null)
		{
			OnDividerState(barId);
		}
	}
	
	/// <summary>
	/// Activates the color scripts.
	/// </summary>
	void ActivateColorScripts()
	{
		for(int i = 0; i < colorScripts.Length; ++i)
		{
			colorScripts[i].TargetColor = secondaryColor;
			colorScripts[i].Activate();
		}
	}
	
	void ShowRecapInfo()
	{
		Transform finalScore = recapInfo.transform.FindChild("FinalScore");
		GameObject starburst = finalScore.FindChild("Starburst").gameObject;
		
		// The starburst shows only for rank 1.
		if(rank.Value == 1)
		{
			starburst.SetActive(true);
		}
		else
		{
			starburst.SetActive(false);
		}
		// Activate first so PopulateRecap and StartEnter run on an active object.
		recapInfo.SetActive(true);
		recapInfo.GetComponent<PopulateMatchRecap>().PopulateRecap();
		recapInfo.GetComponent<TransitionManager>().StartEnter();
	}
	
	/// <summary>
	/// Called when the recap info transitions off.
	/// </summary>
	void OnRecapInfoHidden()
	{
		recapInfo.GetComponent<TransitionManager>().OnComplete -= OnRecapInfoHidden;
		
		scaleScript.duration = 0.33f;
		scaleScript.EaseType = Interpolate.EaseType.EaseInQuad;
		// Only the Y scale shrinks; X keeps its current value.
		scaleScript.TargetScale = new Vector2(transform.localScale.x, 0.0226304f);
		scaleScript.Activate();
		scaleScript.OnScaleFinish += FinishBarScale;
		// The recap info is deactivated once its exit transition has completed.
		recapInfo.SetActive(false);
	}

	/// <summary>
	/// Hides the rank icon.
	/// </summary>
	public void HideRank()
	{
		rank.Hide();
	}

	/// <summary>
	/// Sets the rank.
	/// </summary>
	/// <value>The rank.</value>
	public int Rank
	{
		set
		{
			rank.Value = value;
		}
	}

	/// <summary>
	/// Sets the target value.
	/// </summary>
	/// <value>The target value.</value>
	public float TargetValue
	{
		set
		{
			targetValue = value;
		}
	}

	/// <summary>
	/// Sets the max value.
	/// </summary>
	/// <value>The max value.</value>
	public float MaxValue
	{
		set
		{
			maxValue = value;
		}
	}
	
	public GameObject RecapInfo
	{
		get
		{
			return recapInfo;
		}
	}
	
	/// <summary>
	/// Sets the bar ID.
	/// </summary>
	/// <value>The bar ID.</value>
	public int BarID
	{
		set
		{
			barId = value;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is match recap.
	/// </summary>
	/// <value><c>true</c> if this instance is match recap; otherwise, <c>false</c>.</value>
	public bool IsMatchRecap
	{
		get
		{
			return state == State.MatchRecap;
		}
	}
	
	public bool IsDivider
	{
		get
		{
			return state == State.Divider;
		}
	}
	
	public AudioClip WinMusic
	{
		get
		{
			return winMusicClip;
		}
	}
	
	public AudioClip CheerSound
	{
		get
		{
			return cheerClip;
		}
	}
}
