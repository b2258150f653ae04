/*
 * Menu option that opens its divider lines showDelay seconds after focus. Every menu option after
 * it follows the second line down each frame. When that line's slide ends at its active offset,
 * the Content child is shown and the cursor is told to rotate to 180. Unfocusing, or a PopMenu
 * from the menu's parent, hides the lines and content; unfocusing also sends a rotation to 270.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpandableMenuOption : BasicMenuOption
{
    private DividerLine[] lines;
    private MenuOption[] optionsToMove;
    private float optionOffset = 0f;

    protected GameObject content;
    private float elapsed;
    private bool showQueued;

    private float showDelay = 0.22f;

    protected override void Awake()
    {
        Transform t = transform.FindChild("Lines");
        if (t != null)
        {
            lines = t.GetComponentsInChildren<DividerLine>();
        }

        t = transform.FindChild("Content");
        if (t != null)
        {
            content = t.gameObject;
        }

        Transform menu = transform.parent;

        // myIndex is the index just after this option. For example, with 5 options and this one at
        // index 1, myIndex is 2 and options 2 to 4 become the ones to move.
        MenuOption[] options = menu.GetComponentsInChildren<MenuOption>();
        int myIndex = -1;
        for (int i = 0; i < options.Length; ++i)
        {
            if (options[i].transform == transform)
            {
                myIndex = i + 1;
                break;
            }
        }

        int optionCount = options.Length - myIndex;

        if (optionCount > 0)
        {
            optionsToMove = new MenuOption[optionCount];
            for (int i = myIndex; i < options.Length; ++i)
            {
                optionsToMove[i - myIndex] = options[i];
            }

            // The spacing between this option and the next; for example, the next at y -40 and
            // this at 0 gives -40.
            optionOffset = optionsToMove[0].transform.localPosition.y - transform.localPosition.y;
        }
        
        base.Awake();
    }

    protected override void AddListeners()
    {
        listeners.Add(new Listener("PopMenu", gameObject, "HandleMessage"));
        listeners.Add(new Listener("MoveFinished", gameObject, "HandleMessage"));
    }

    public override void Focus()
    {
        base.Focus();
        QueueShow();
    }

    public override void Unfocus()
    {
        base.Unfocus();
        HideContents();

        if(Messenger != null)
            Messenger.SendToListeners(new FloatMessage(gameObject, "RotateCursorTo", string.Empty, 270f));
    }

    protected override void Update()
    {
        if (optionsToMove != null)
        {
            for (int i = 0; i < optionsToMove.Length; ++i)
            {
                Transform t = optionsToMove[i].transform;

                // Each follower sits below the second line by a multiple of the spacing. For
                // example, this option at 0, the line at -160 and a spacing of -40 put followers
                // at -200 and -240. This needs at least two lines.
                float y = transform.localPosition.y + lines[1].transform.localPosition.y + (optionOffset * (i + 1));
                t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);

                // A focused follower is moving, so the cursor is pointed at its current world
                // position to keep up.
                if (optionsToMove[i].IsFocused)
                {
                    Transform cursor = transform.parent.FindChild("Cursor");
                    if (cursor != null) { cursor.SendMessage("OverrideTarget", new Vector2(t.position.x, t.position.y)); }
                }
            }
        }

        // Focus resets elapsed, so the lines open showDelay seconds after the latest focus.
        if (showQueued)
        {
            elapsed += Time.deltaTime;
            if (elapsed >= showDelay)
            {
                ShowContents();
            }
        }

        base.Update();
    }

    public void HandleMessage(Message m)
    {
        // PopMenu is acted on only when it comes from this option's grandparent.
        if (m.MessageSource.transform == transform.parent.parent)
        {
            if (m.MessageName == "PopMenu")
            {
                HideContents();
            }
        }
        else if (m.MessageSource == lines[1].gameObject && m.MessageName == "MoveFinished")
        {
            // Content appears only when the line stops exactly at ActiveOffset, so the slide back
            // during Hide does not reopen it.
            if (lines[1].transform.localPosition.y == lines[1].ActiveOffset)
            {
                if (content != null)
                {
                    content.SetActive(true);
                }

                Messenger.SendToListeners(new FloatMessage(gameObject, "RotateCursorTo", string.Empty, 180f));
            }
        }
    }

    private void QueueShow()
    {
        showQueued = true;
        elapsed = 0f;
    }

    private void ShowContents()
    {
        showQueued = false;

        if (lines == null) { return; }

        for (int i = 0; i < lines.Length; ++i)
        {
            lines[i].Show();
        }
    }

    private void HideContents()
    {
        // Clearing the flag cancels a delayed show that is still pending.
        showQueued = false;

        if (lines == null) { return; }

        for (int i = 0; i < lines.Length; ++i)
        {
            lines[i].Hide();
        }

        if (content != null && content.activeInHierarchy)
        {
            content.SetActive(false);
        }
    }
}
