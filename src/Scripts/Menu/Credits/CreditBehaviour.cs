/*
 * Base behaviour for a single credit item: it finds its Title and Subtitle text meshes and its
 * child Transitions, and writes the text that was assigned before Start. Start takes a snapshot of
 * each transition's original positions. Once the first transition finishes entering, the
 * off-screen targets are flipped and doubled so the item leaves in the opposite direction. Once it
 * finishes exiting, the snapshots are restored so the item can play again. HideEarly, also run on
 * disable, detaches both completion handlers.
 */
using UnityEngine;

public class CreditBehaviour : MonoBehaviour {
    protected int			typeIndex = -1;
    protected string		titleString = string.Empty;
    protected string		subtitleString = string.Empty;
    protected tk2dTextMesh  title;
    protected tk2dTextMesh  subtitle;

    /// <summary>
    /// Every transition found under this object; index 0 is the one whose OnComplete drives the
    /// enter-to-exit handoff, so at least one must exist.
    /// </summary>
    protected Transition[]  transitions;
    Vector2[]               originalWorldOffscreens;
    Vector2[]               originalOffscreens;
    Vector2[]               originalOnscreens;

    protected virtual void Awake() {
        title = FindHelper.FindComponentInChild<tk2dTextMesh>(this.transform, "Title");
        subtitle = FindHelper.FindComponentInChild<tk2dTextMesh>(this.transform, "Subtitle");
        transitions = this.GetComponentsInChildren<Transition>();
    }

    /// <summary>
    /// The snapshot and text are applied in Start, after the creator has set Title, Subtitle and
    /// TypeIndex on the freshly instantiated object.
    /// </summary>
    protected virtual void Start() {
        originalWorldOffscreens = new Vector2[transitions.Length];
        originalOnscreens       = new Vector2[transitions.Length];
        originalOffscreens      = new Vector2[transitions.Length];

        for(int i = 0; i < transitions.Length; i++) {
            originalWorldOffscreens[i] = transitions[i].WorldOffScreenPosition;
            originalOnscreens[i]       = transitions[i].WorldOnScreenPosition;
            originalOffscreens[i]      = transitions[i].OffScreenPosition;
        }

        if(title != null) {
            title.text = titleString;
        }

        if(subtitle != null && subtitleString != null) {
            subtitle.text = subtitleString;
        }
    }

    protected virtual void OnEnable() {
        transitions[0].OnComplete += HandleTransitionInComplete;
    }

    void OnDisable() {
        HideEarly();
    }

    public virtual int TypeIndex {
        set { typeIndex = value; }
    }

    public void HideEarly() {
        transitions[0].OnComplete -= HandleTransitionInComplete;
        transitions[0].OnComplete -= HandleTransitionOutComplete;
    }

    public string Title {
        set { titleString = value; }
    }

    public string Subtitle {
        set { subtitleString = value; }
    }

    void HandleTransitionInComplete(Transition t) {
        t.OnComplete -= HandleTransitionInComplete;

        for(int i = 0; i < transitions.Length; i++) {
            // Negating and doubling the original off-screen offset sends the exit the opposite way
            // and twice as far, e.g. (400, 0) becomes (-800, 0).
            transitions[i].OffScreenPosition = -originalOffscreens[i] * 2;
        }

        transitions[0].OnComplete += HandleTransitionOutComplete;
    }

    void HandleTransitionOutComplete(Transition t) {
        t.OnComplete -= HandleTransitionOutComplete;

        for(int i = 0; i < transitions.Length; i++) {
            // Restores every transition and moves each back to its original off-screen world
            // position, so the next enter starts from the same place.
            transitions[i].OffScreenPosition = originalOffscreens[i];
            transitions[i].WorldOffScreenPosition = originalWorldOffscreens[i];
            transitions[i].transform.position = originalWorldOffscreens[i];
        }
    }
}
