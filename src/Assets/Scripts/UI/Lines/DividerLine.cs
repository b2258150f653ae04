/*
 * Animates a divider line in and out through optional Move and Scale components, tracked by a
 * four-state machine. Show grows the line from zero width back to its original scale, then slides
 * it by activeOffset on y. Hide reverses whichever step applies: it slides back to the start, then
 * shrinks. Scale completion comes through OnScaleFinish callbacks that remove themselves, while
 * move completion comes as a MoveFinished message from this object.
 */
using UnityEngine;

public class DividerLine : ListenerBehaviour
{
    private Move moveScript;
    private Scale scaleScript;

    /// <summary>
    /// A y offset added to the start position; for example, a start of (0, 40) gives an active
    /// position of (0, -120).
    /// </summary>
    [SerializeField]
    private float activeOffset = -160.0f;
    private Vector2 origPosition = new Vector2();
    private Vector2 activePosition = new Vector2();

    private Vector2 hiddenScale = new Vector2();
    private Vector2 activeScale = new Vector2();

    private bool isActive = false;

    private enum LineState { Inactive, Entering, Active, Exiting };
    private LineState state = LineState.Inactive;

    protected override void OnStart()
    {
        origPosition = transform.position;
        activePosition = origPosition + new Vector2(0, activeOffset);

        activeScale = (Vector2)transform.localScale;
        // Keeps height and depth but zeroes the x scale, so the hidden line collapses
        // horizontally.
        hiddenScale = (Vector2)new Vector3(0, transform.localScale.y, transform.localScale.z);

        moveScript = GetComponent<Move>();
        scaleScript = GetComponent<Scale>();

        // While isActive is false, the line starts collapsed so that Show has a width to grow
        // into.
        if (!isActive)
        {
            transform.localScale = hiddenScale;
        }
        
        base.OnStart();
    }

    protected override void AddListeners()
    {
        // Without a Move component, no MoveFinished message is listened for, and Show and Hide
        // rely on the scale callbacks alone.
        if(moveScript != null)
            listeners.Add(new Listener("MoveFinished", gameObject, "HandleMessage"));
    }

    // Should only receive the message if something is moving around.. check the source.
    public void HandleMessage(Message m) {
        if (m.MessageSource != gameObject) { return; }

        if (m.MessageName == "MoveFinished")
        {
            switch (state)
            {
                case LineState.Entering:
                    state = LineState.Active;
                    break;
                // After the slide back ends, the line shrinks to hiddenScale. state becomes
                // Inactive as soon as the slide finishes, and DividerExited sets it again when the
                // shrink ends.
                case LineState.Exiting:
                    if (scaleScript != null)
                    {
                        scaleScript.OnScaleFinish += DividerExited;
                        scaleScript.TargetScale = hiddenScale;
                        scaleScript.Activate();
                    }
                    else
                    {
                        state = LineState.Inactive;
                    }
                    state = LineState.Inactive;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Runs when the grow finishes and continues into the slide. Without a Move component the line
    /// counts as Active as soon as the grow ends.
    /// </summary>
    private void DividerScaledIn()
    {
        if (moveScript != null)
        {
            moveScript.TargetPos = activePosition;
            moveScript.Activate();
        }
        else
        {
            state = LineState.Active;
        }

        scaleScript.OnScaleFinish -= DividerScaledIn;
    }

    private void DividerExited()
    {
        state = LineState.Inactive;
        scaleScript.OnScaleFinish -= DividerExited;
    }

    /// <summary>
    /// Scaling takes priority, and the slide follows from DividerScaledIn. With neither component,
    /// nothing happens and the state is unchanged.
    /// </summary>
    public void Show()
    {
        if (scaleScript != null)
        {
            scaleScript.OnScaleFinish += DividerScaledIn;
            scaleScript.TargetScale = activeScale;
            scaleScript.Activate();
            state = LineState.Entering;
        }
        else if (moveScript != null)
        {
            moveScript.TargetPos = activePosition;
            moveScript.Activate();
            state = LineState.Entering;
        }
    }

    public void Hide()
    {
        // A line caught mid-entry either slides back while it is still moving, or has its grow
        // callback swapped for DividerExited so the finished grow never starts a slide.
        if (state == LineState.Entering)
        {
            if (moveScript != null && moveScript.IsActive)
            {
                moveScript.TargetPos = origPosition;
                moveScript.Activate();
                state = LineState.Exiting;
            }
            else if (scaleScript != null)
            {
                scaleScript.OnScaleFinish -= DividerScaledIn;
                scaleScript.OnScaleFinish += DividerExited;
                scaleScript.TargetScale = hiddenScale;
                scaleScript.Activate();
                state = LineState.Exiting;
            }
        }
        else if (moveScript != null)
        {
            moveScript.TargetPos = origPosition;
            moveScript.Activate();
            state = LineState.Exiting;
        }
        else if (scaleScript != null)
        {
            scaleScript.OnScaleFinish += DividerExited;
            scaleScript.TargetScale = hiddenScale;
            scaleScript.Activate();
            state = LineState.Exiting;
        }
    }

    /// <summary>
    /// ExpandableMenuOption compares a line's local y with this value to tell that the line has
    /// reached its active position.
    /// </summary>
    public float ActiveOffset { get { return activeOffset; } }
}
