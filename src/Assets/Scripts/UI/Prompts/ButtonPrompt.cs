/*
 * Holds one button prompt made of a Text child, a Transition and a ButtonIcon. RefreshText records
 * the label but commits only non-empty text. An empty label leaves the old text on screen while
 * TransitionAppropriately slides the prompt out, and a non-empty label slides an off-screen prompt
 * in.
 */
using UnityEngine;

public class ButtonPrompt : MonoBehaviour {
    private tk2dTextMesh textMesh;
    private Transition transition;
    private ButtonIcon buttonIcon;
    private string promptText = string.Empty;

    private void Awake()
    {
        var text = transform.FindChild("Text");
        if (text != null)
        {
            textMesh = text.GetComponent<tk2dTextMesh>();
        }
        transition = GetComponent<Transition>();
        buttonIcon = GetComponentInChildren<ButtonIcon>();
	}

    public void RefreshText(string newText)
    {
        // Without a Text child, the label is never recorded and TransitionAppropriately also
        // returns early.
        if (textMesh == null) { return; }

        promptText = newText;

        if (promptText != string.Empty)
        {
            textMesh.text = newText;
            textMesh.Commit();
        }
    }

    public void RefreshButtonIcon(int playerId)
    {
        buttonIcon.PlayerId = playerId;
        buttonIcon.RefreshIcon();
    }

    public void TransitionAppropriately()
    {
        if (textMesh == null) { return; }

        if (transition.IsOnScreen)
        {
            if (promptText == string.Empty)
            {
                transition.StartExit();
            }
            else { return; }
        }
        else
        {
            if (promptText != string.Empty)
            {
                transition.StartEnter();
            }
        }
    }
}
