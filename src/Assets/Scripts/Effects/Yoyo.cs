/*
 * Base class for effects that loop between an exit phase and an enter phase, with a hold after
 * each. Update polls the state and starts the Enter or Exit coroutine when it sees a SwitchTo
 * value. The phase coroutine immediately marks itself Entering or Exiting, so it is started only
 * once. When a phase finishes, it queues the opposite switch after holdDuration. Activate begins
 * the loop with Exit.
 */
using UnityEngine;
using System.Collections;


public abstract class Yoyo : MonoBehaviour
{
    public delegate void YoyoAction();
    public YoyoAction OnStateSwitch;

    protected enum State
    {
        SwitchToEnter,
        Entering,
        Holding,
        SwitchToExit,
        Exiting
    }

    [SerializeField]
    protected float enterDuration = 0.33f;
    [SerializeField]
    protected float holdDuration = 0f;
    [SerializeField]
    protected float exitDuration = 0.33f;
    [SerializeField]
    protected Interpolate.EaseType enterEaseType;
    [SerializeField]
    protected Interpolate.EaseType exitEaseType;

    protected State state;
    protected bool isActive = false;
    /// <summary>
    /// Stores how far a phase ran past its duration and credits it to the next phase. For example,
    /// an Enter ending at 0.35 with enterDuration 0.33 starts the following Exit at 0.02.
    /// </summary>
    private float carryOver = 0f;

    public abstract void ReturnToStart();

    public virtual void Activate()
    {
        isActive = true;
        state = State.SwitchToExit;
    }

    public virtual void Deactivate()
    {
        isActive = false;
        // The state is left as it was; Activate resets it to SwitchToExit.
        StopAllCoroutines();
    }

    protected void Update()
    {
        if (!isActive)
        {
            return;
        }

        switch (state)
        {
            case State.SwitchToEnter:
                StartCoroutine("Enter");
                break;
            case State.SwitchToExit:
                StartCoroutine("Exit");
                break;
            default:
                break;
        }
    }

    protected virtual IEnumerator Enter()
    {
        float elapsed = carryOver;
        state = State.Entering;

        while (elapsed < enterDuration)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        carryOver = elapsed - enterDuration;

        state = State.Holding;
        StartCoroutine(QueueStateSwitch(State.SwitchToExit));
    }

    protected virtual IEnumerator Exit()
    {
        float elapsed = carryOver;
        state = State.Exiting;

        while (elapsed < exitDuration)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        carryOver = elapsed - exitDuration;

        state = State.Holding;
        StartCoroutine(QueueStateSwitch(State.SwitchToEnter));
    }

    IEnumerator QueueStateSwitch(State nextState)
    {
        if (OnStateSwitch != null)
        {
            OnStateSwitch();
        }
        float elapsed = 0f;

        // Using <= means it waits at least one frame even when holdDuration is 0.
        while (elapsed <= holdDuration)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        // Update picks this up on the next frame and starts the matching phase.
        state = nextState;
    }

    public float Duration
    {
        get { return enterDuration + holdDuration + exitDuration; }
    }

    // Runs a phase (its timing and state switches) and applies its eased progress, 0 to 1, alongside it.
    protected IEnumerator EaseDuring(IEnumerator phase, float phaseDuration, Interpolate.EaseType easeType, System.Action<float> apply)
    {
        Interpolate.Function ease = Interpolate.Ease(easeType);
        EaseParams easeParams = new EaseParams();
        easeParams.EndValue = 1f;
        easeParams.Duration = phaseDuration;
        float elapsed = 0f;
        // Each yield of the wrapped phase is passed on, and then the progress is applied. This
        // clock starts at zero and ignores carryOver.
        while (phase.MoveNext())
        {
            yield return phase.Current;
            elapsed += Time.deltaTime;
            if (elapsed < phaseDuration)
            {
                easeParams.Elapsed = elapsed;
                apply(ease(easeParams));
            }
        }
        // Ensures the phase ends at exactly full progress.
        apply(1f);
    }
}
