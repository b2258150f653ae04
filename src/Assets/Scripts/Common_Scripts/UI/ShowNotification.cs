/*
 * Slides a notification to a serialized on-screen position through the Move component, then slides
 * it back to where it started once showDuration seconds have passed. Show sets Move's target and
 * activates it; Move's OnMoveFinish callback sets shown, which lets Update count time; Hide reuses
 * Move with the remembered position and sets hidden, which stops Update.
 */
using UnityEngine;

[RequireComponent(typeof(Move))]
public class ShowNotification : MonoBehaviour
{
    private Move move;

    [SerializeField]
    private Vector2 shownPosition = Vector2.zero;
    private Vector2 hiddenPosition = Vector2.zero;

    [SerializeField]
    private float showDuration;
    private bool shown;
    private bool hidden;
    private float elapsed;

    private void Awake()
    {
        move = GetComponent<Move>();
    }

    private void Start()
    {
        hiddenPosition = transform.position;

        GetComponentInChildren<tk2dSprite>().SortingOrder = 4;
        GetComponentInChildren<tk2dTextMesh>().SortingOrder = 4;
    }

    private void OnEnable()
    {
        move.OnMoveFinish += FinishShowing;
    }

    private void OnDisable()
    {
        move.OnMoveFinish -= FinishShowing;
    }

    private void Update()
    {
        if (hidden)
        {
            return;
        }

        // Time counts only after the show move has finished and Move is idle; a showDuration of
        // zero or less keeps the notification on screen.
        if (shown && !move.IsActive && showDuration > 0)
        {
            elapsed += Time.deltaTime;
            if (elapsed >= showDuration)
            {
                Hide();
            }
        }
    }

    /// <summary>
    /// Begins the animation to "show" this object.
    /// </summary>
    public void Show()
    {
        hiddenPosition = transform.position;

        move.TargetPos = shownPosition;
        move.Activate();

        elapsed = 0;
        shown = false;
        hidden = false;
    }

    /// <summary>
    /// Called after the animation to show this object has finished.
    /// </summary>
    private void FinishShowing()
    {
        shown = true;
    }

    /// <summary>
    /// Begins the animation to "hide" this object.
    /// </summary>
    private void Hide()
    {
        move.TargetPos = hiddenPosition;
        move.Activate();

        hidden = true;
    }
}
