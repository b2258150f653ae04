/*
 * Moves an object between an off-screen and an on-screen pose by setting up its sibling Move,
 * Scale and Fade components and running them together, with optional delays and sound clips.
 * StartEnter or StartExit either acts at once or waits in a delay state that Update counts down.
 * Enter or Exit then starts each effect that applies and subscribes to its finish event. Each
 * finish handler asks AllEffectsComplete, and the last effect to finish sets OnScreen or OffScreen
 * and raises OnComplete. Positions are kept as local and world pairs that the property setters
 * keep in step, and Awake takes the object's scene placement as the on-screen pose.
 */
using UnityEngine;

/// <summary>
/// Wrapper script that simulataneously runs move, scale and fade scripts 
/// </summary>
public class Transition : MonoBehaviour
{
    public delegate void TransitionAction(Transition t);
    /// <summary>
    /// Raised when the object settles OnScreen or OffScreen. StartExit also raises it immediately
    /// when the object is already off screen, so listeners always get one report per start.
    /// </summary>
    public TransitionAction OnComplete;
    private enum TransitionState
    {
        OffScreen,
        EnterDelay,
        Entering,
        OnScreen,
        ExitDelay,
        Exiting
    }

    // Onscreen and offscreen are relative to the hierarchy of parents -- i.e. use local coordinates
    [SerializeField]
    private float enterDelay;
    [SerializeField]
    private float exitDelay;
    [SerializeField]
    private AudioClip enterClip;
    [SerializeField]
    private AudioClip exitClip;
    private AudioSource audioSource;
    
    /// <summary>
    /// Local to the parent. Awake fills it from transform.localPosition, so the scene placement
    /// defines the on-screen pose.
    /// </summary>
    private Vector2 onscreenPosition = Vector2.zero;
    [SerializeField]
    private Vector2 offscreenPosition = Vector2.zero;
    private Vector2 worldOnscreenPosition = Vector2.zero;
    private Vector2 worldOffscreenPosition = Vector2.zero;

    [SerializeField]
    private Vector2 offscreenScale = Vector2.zero;
    [SerializeField]
    private Vector2 onscreenScale = new Vector2(1f, 1f);

    [SerializeField]
    private float onscreenAlpha = 1f;
    [SerializeField]
    private float offscreenAlpha = 0f;

    public Vector2 OnScreenPosition
    {
        get { return onscreenPosition; }
        set { 
            onscreenPosition = value;
            // Without a parent, local and world coordinates coincide, so the value is copied
            // unchanged.
            worldOnscreenPosition = transform.parent != null ? (Vector2)transform.parent.TransformPoint(onscreenPosition) : onscreenPosition; 
        }
    }

    public Vector2 WorldOnScreenPosition
    {
        get { return worldOnscreenPosition; }
        set 
        {
            worldOnscreenPosition = value;
            onscreenPosition = transform.parent != null ? (Vector2)transform.parent.InverseTransformPoint(worldOnscreenPosition) : worldOnscreenPosition;
        }
    }
    
    public Vector2 OffScreenPosition
    {
        get { return offscreenPosition; }
        set 
        {
            offscreenPosition = value;
            // Dividing by local scale and rotating by the negative local z angle undoes what
            // TransformPoint applies next. The result is the current position plus the offset in
            // parent space. For example, with scale (2,2), no rotation and offset (10,0), the
            // point is (5,0), which TransformPoint scales back to 10 parent units. The result
            // depends on where the object sits when this runs.
            float x = offscreenPosition.x / transform.localScale.x;
            float y = offscreenPosition.y / transform.localScale.y;
            float angle = -transform.localEulerAngles.z * Mathf.Deg2Rad;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);
            float newX = x * cos - y * sin;
            float newY = x * sin + y * cos;
            worldOffscreenPosition = transform.TransformPoint(new Vector2(newX, newY));

        }
    }

    public Vector2 WorldOffScreenPosition
    {
        get { return worldOffscreenPosition; }
        set
        {
            worldOffscreenPosition = value;
            // Converted through this object's own transform, not its parent's, at its placement at
            // the time of the call.
            offscreenPosition = transform.InverseTransformPoint(worldOffscreenPosition);
        }
    }
    
    public Vector2 OnScreenScale
    {
        set { onscreenScale = value; }
    }

    public Vector2 OffScreenScale
    {
        set { offscreenScale = value; }
    }

    /// <summary>
    /// Before or during entry, the running or next fade-in is retargeted so it ends at the new
    /// alpha. In the OnScreen and exit states the value is only stored for the next Enter.
    /// </summary>
    public float OnScreenAlpha
    {
        set 
        { 
            onscreenAlpha = value;
            switch (state)
            {
                case TransitionState.OffScreen:
                case TransitionState.EnterDelay:
                case TransitionState.Entering:
                    if(fadeScript != null)
                        fadeScript.TargetAlpha = onscreenAlpha;
                    break;
                default:
                    break;
            }
        }
    }
    
    // Reference these scripts
    private Move moveScript;
    private Scale scaleScript;
    private Fade fadeScript;
    
    /// <summary>
    /// Seconds counted by Update in a delay state. It is reset to zero by StartEnter and StartExit.
    /// </summary>
    private float elapsed;

    [SerializeField]
    private float moveDuration; 
    [SerializeField]
    private float scaleDuration;
    [SerializeField]
    private float fadeDuration;

    public float MoveDuration
    {
        get { return moveDuration; }
        set { moveDuration = value; }
    }

    public float ScaleDuration
    {
        set { scaleDuration = value; }
    }

    public float FadeDuration
    {
        get { return fadeDuration; }
    }

    public float EnterDelay
    {
        set { enterDelay = value; }
    }

    public float ExitDelay
    {
        set { exitDelay = value; }
    }

    // Ease Types
    [SerializeField]
    private Interpolate.EaseType moveInEaseType;
    [SerializeField]
    private Interpolate.EaseType moveOutEaseType;
    [SerializeField]
    private Interpolate.EaseType scaleInEaseType;
    [SerializeField]
    private Interpolate.EaseType scaleOutEaseType;
    [SerializeField]
    private Interpolate.EaseType fadeInEaseType;
    [SerializeField]
    private Interpolate.EaseType fadeOutEaseType;

    // Track which state the transition is in
    [SerializeField]
    private TransitionState state = TransitionState.OffScreen;
    /// <summary>
    /// True only once every entering effect has finished, or after StopEnter or ForceOnScreen.
    /// </summary>
    public bool IsOnScreen
    {
        get {return state == TransitionState.OnScreen; }
    }
    public bool IsOffScreen
    {
        get { return state == TransitionState.OffScreen; }
    }
	
    // Use this for initialization
    void Awake()
    {
        moveScript = GetComponent<Move>();
        scaleScript = GetComponent<Scale>();
        fadeScript = GetComponent<Fade>();

        // Must be read before ForceOffScreen below moves the object, or the off-screen pose would
        // be taken as on-screen.
        onscreenPosition = transform.localPosition;

        worldOnscreenPosition = transform.position;

        // Calculate world off screen position
        float x = offscreenPosition.x / transform.localScale.x;
        float y = offscreenPosition.y / transform.localScale.y;
        float angle = -transform.localEulerAngles.z * Mathf.Deg2Rad;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);
        float newX = x * cos - y * sin;
        float newY = x * sin + y * cos;
        worldOffscreenPosition = transform.TransformPoint(new Vector2(newX, newY));

        audioSource = GetComponent<AudioSource>();

        // Objects serialized in any other state keep their scene pose.
        if (state == TransitionState.OffScreen)
        {
            ForceOffScreen();
        }
	}

    // Use this for initialization
    void Start()
    {
        if (state == TransitionState.OffScreen)
        {
            ForceOffScreen();
        }
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case TransitionState.EnterDelay:
                elapsed += Time.deltaTime;
                // With enterDelay 0.5 at 60 frames per second, elapsed reaches 0.5 on about the
                // 30th frame.
                if(elapsed >= enterDelay)
                {
                    Enter();
                }
                break;
            case TransitionState.ExitDelay:
                elapsed += Time.deltaTime;
                if (elapsed >= exitDelay)
                {
                    Exit();
                }
                break;
        }
    }

    public void StartEnter()
    {
        elapsed = 0;
        // A zero delay enters in the same call. A negative delay goes through EnterDelay and
        // enters on the next Update, because elapsed already meets it.
        if (enterDelay == 0)
        {
            Enter();
        }
        else
        {
            state = TransitionState.EnterDelay;
        }
    }

    public void StopEnter()
    {
        // Uses the same conditions as Enter, so only the effects Enter could have started are
        // unhooked and deactivated. The state jumps to OnScreen without snapping to the final pose
        // and without raising OnComplete.
        if (moveScript != null && worldOnscreenPosition != worldOffscreenPosition)
        {
            moveScript.OnMoveFinish -= MovedIn;
            moveScript.Deactivate();
        }

        if (scaleScript != null && scaleDuration > 0)
        {
            scaleScript.OnScaleFinish -= ScaledIn;
            scaleScript.Deactivate();
        }

        if (fadeScript != null && fadeDuration > 0)
        {
            fadeScript.OnFadeFinish -= FadedIn;
            fadeScript.Deactivate();
        }

        state = TransitionState.OnScreen;
    }

    public void StartExit()
    {
        // Already off screen: completion is reported at once so a waiting manager is not left
        // hanging.
        if (state == TransitionState.OffScreen)
        {
            if (OnComplete != null) { OnComplete(this); }
            return;
        }
        elapsed = 0;
        if (exitDelay == 0)
        {
            Exit();
        }
        else
        {
            state = TransitionState.ExitDelay;
        }
    }

	// Explicitly enter the effect onscreen
	public void Enter()
    {
        // Each effect runs only when it applies: Move when the two world positions differ, Scale
        // and Fade when their durations are above zero.
        state = TransitionState.Entering;

        // If using a move script and onscreen and offscreen are different
        if (moveScript != null && worldOnscreenPosition != worldOffscreenPosition)
        {
            moveScript.OnMoveFinish += MovedIn;
            moveScript.EaseType = moveInEaseType;
            moveScript.duration = moveDuration;
            moveScript.TargetPos = worldOnscreenPosition;
            moveScript.Activate();
        }

        // If using a scale script and there's a valid onscreen scale
        if (scaleScript != null && scaleDuration > 0)
        {
            scaleScript.OnScaleFinish += ScaledIn;
            scaleScript.EaseType = scaleInEaseType;
            scaleScript.duration = scaleDuration;
            scaleScript.TargetScale = onscreenScale;
            scaleScript.Activate();
        }
        
        if (fadeScript != null && fadeDuration > 0)
        {
            fadeScript.OnFadeFinish += FadedIn;
            fadeScript.EaseType = fadeInEaseType;
            fadeScript.duration = fadeDuration;
            fadeScript.TargetAlpha = onscreenAlpha;
            fadeScript.Activate();
        }
        // The clip plays once per entry, whichever effects run.
        if (enterClip != null && audioSource != null)
        {
            audioSource.PlayOneShot(enterClip);
        }
    }

	// Explicitly exit the effect back offscreen
	public void Exit()
    {
        state = TransitionState.Exiting;


        if (moveScript != null && worldOnscreenPosition != worldOffscreenPosition)
        {
            moveScript.OnMoveFinish += MovedOut;
            moveScript.EaseType = moveOutEaseType;
            moveScript.duration = moveDuration;
            moveScript.TargetPos = worldOffscreenPosition;
            moveScript.Activate();
        }
        
        if (scaleScript != null && scaleDuration > 0)
        {
            scaleScript.OnScaleFinish += ScaledOut;
            scaleScript.EaseType = scaleOutEaseType;
            scaleScript.duration = scaleDuration;
            scaleScript.TargetScale = offscreenScale;
            scaleScript.Activate();
        }
        
        if (fadeScript != null && fadeDuration > 0)
        {
            fadeScript.OnFadeFinish += FadedOut;
            fadeScript.EaseType = fadeOutEaseType;
            fadeScript.duration = fadeDuration;
            fadeScript.TargetAlpha = offscreenAlpha;
            fadeScript.Activate();
        }
        if (exitClip != null && audioSource != null)
        {
            audioSource.PlayOneShot(exitClip);
        }
        // With no effect running, such as when no Move, Scale or Fade is present, the exit
        // finishes within this call.
        if (AllEffectsComplete())
        {
            state = TransitionState.OffScreen;
            if (OnComplete != null){ OnComplete(this); }
        }
    }

    void MovedIn()
    {
        // Ignores a finish event from a phase that is over, such as a move in completing after
        // Exit began. When the state matches, the handler detaches after checking, so later uses
        // of the Move script do not call it.
        if (state != TransitionState.Entering) { return; }
        TryToCompleteEnter();
        moveScript.OnMoveFinish -= MovedIn;
    }

    void ScaledIn()
    {
        if (state != TransitionState.Entering) { return; }
        TryToCompleteEnter();
        scaleScript.OnScaleFinish -= ScaledIn;
    }

    void FadedIn()
    {
        if (state != TransitionState.Entering) { return; }
        TryToCompleteEnter();
        fadeScript.OnFadeFinish -= FadedIn;
    }

    void MovedOut()
    {
        if (state != TransitionState.Exiting) { return; }
        TryToCompleteExit();
        moveScript.OnMoveFinish -= MovedOut;
    }

    void ScaledOut()
    {
        if (state != TransitionState.Exiting) { return; }
        TryToCompleteExit();
        scaleScript.OnScaleFinish -= ScaledOut;
    }

    void FadedOut()
    {
        if (state != TransitionState.Exiting) { return; }
        TryToCompleteExit();
        fadeScript.OnFadeFinish -= FadedOut;
    }

    /// <summary>
    /// Only the last effect to finish sees all of them inactive and flips the state. Earlier
    /// finishers find the others still active and do nothing.
    /// </summary>
    void TryToCompleteEnter()
    {
        if (AllEffectsComplete())
        {
            state = TransitionState.OnScreen;
            if (OnComplete != null) { OnComplete(this); }
        }
    }

    void TryToCompleteExit()
    {
        if (AllEffectsComplete())
        {
            state = TransitionState.OffScreen;
            if (OnComplete != null) { OnComplete(this); }
        }
    }


    // Enables object to be onscreen, useful for preview and debugging
    public void ForceOnScreen()
    {
        // Snaps to the end values only for effects that are present with a duration above zero,
        // and keeps z. Running effects are not deactivated, and OnComplete is not raised.
        if(moveScript != null && moveDuration > 0)
        {
            transform.position = new Vector3(worldOnscreenPosition.x, worldOnscreenPosition.y, transform.position.z);
        }
        if (fadeScript != null && fadeDuration > 0)
        {
            tk2dSprite sprite = GetComponent<tk2dSprite>();
            tk2dTextMesh text = GetComponent<tk2dTextMesh>();
            // When the object has both a tk2dSprite and a tk2dTextMesh, both get the new alpha.
            Color c = new Color();
            if (sprite != null)
            {
                c = sprite.color;
                c.a = onscreenAlpha;
                sprite.color = c;
            }
            if (text != null)
            {
                c = text.color;
                c.a = onscreenAlpha;
                text.color = c;
            }
        }
        if (scaleScript != null && scaleDuration > 0)
        {
            transform.localScale = new Vector3(onscreenScale.x, onscreenScale.y, transform.localScale.z);
        }
        state = TransitionState.OnScreen;
    }
    // Enables object to be offscreen, useful for preview and debugging
    public void ForceOffScreen()
    {
        if (moveScript != null && moveDuration > 0)
        {
            moveScript.Deactivate();
            // Deactivating Move first keeps it from pulling the object away from the snapped pose.
            transform.localPosition = new Vector3(onscreenPosition.x, onscreenPosition.y, transform.localPosition.z) + new Vector3(offscreenPosition.x, offscreenPosition.y, 0);
        }
        if (fadeScript != null && fadeDuration > 0)
        {
            tk2dSprite sprite = GetComponent<tk2dSprite>();
            tk2dTextMesh text = GetComponent<tk2dTextMesh>();
            Color c = new Color();
            if (sprite != null)
            {
                c = sprite.color;
                c.a = offscreenAlpha;
                sprite.color = c;
            }
            if (text != null)
            {
                c = text.color;
                c.a = offscreenAlpha;
                text.color = c;
            }
        }
        if (scaleScript != null && scaleDuration > 0)
        {
            scaleScript.Deactivate();
            transform.localScale = new Vector3(offscreenScale.x, offscreenScale.y, transform.localScale.z);
        }
        state = TransitionState.OffScreen;
    }

    // Returns true if all effects are complete
    private bool AllEffectsComplete()
    {
        // Move and Fade count as pending only when their duration is above zero and they are
        // active. Scale counts whenever its script is active, whatever scaleDuration is.
        if (moveScript != null && moveDuration > 0 && moveScript.IsActive)
        {
            return false;
        }
        if (scaleScript != null && scaleScript.IsActive)
        {
            return false;
        }
        if (fadeScript != null && fadeDuration > 0 && fadeScript.IsActive)
        {
            return false;
        }
        return true;
    }
}
