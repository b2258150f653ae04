/*
 * Plays one credit page: it starts the page's own TransitionManager enter, then shows the page
 * contents one at a time. It moves on when each content raises OnHidden and exits the page after
 * the last one. RefreshContents must run after the content children exist, because it collects
 * them, deactivates each one and resets the index to the first. When the page's exit completes,
 * OnHidden tells the owner to move on; HideEarly cuts the current content short and goes straight
 * to the exit.
 */
using UnityEngine;

public class CreditPageBehaviour : MonoBehaviour {
    public delegate void CreditPageAction();
    public CreditPageAction OnHidden;

    TransitionManager transition;
    CreditPageContentBehaviour[] contents;
    CreditPageContentBehaviour activeContent;
    int contentIndex = -1;

    void Awake() {
        transition = this.gameObject.AddComponent<TransitionManager>();
    }

    void OnEnable() {
        // Re-enabling the page restarts it from the first content; contents is only filled by
        // RefreshContents, so before that call activeContent stays unset.
        contentIndex = 0;

        if(contents != null && contents.Length > 0) {
            activeContent = contents[contentIndex];
        }
    }

    void OnDisable() {
        transition.OnComplete -= FinishExit;
    }

    public void RefreshContents() {
        contents = GetComponentsInChildren<CreditPageContentBehaviour>();

        for(int i = 0; i < contents.Length; i++) {
            contents[i].gameObject.SetActive(false);
            contents[i].RefreshCredits();
        }

        contentIndex = 0;
        activeContent = contents[contentIndex];
    }

    void ShowActiveContent() {
        if(activeContent != null) {
            activeContent.gameObject.SetActive(true);
            // Tells the content whether it is the last one, because the last content skips its own
            // exit and lets this page's exit take it off.
            activeContent.Show(contentIndex == contents.Length - 1);
            activeContent.OnHidden += HandleContentHidden;
        }
    }

    void HandleContentHidden() {
        activeContent.OnHidden -= HandleContentHidden;

        if(++contentIndex < contents.Length) {
            // Disable the old page content
            activeContent.gameObject.SetActive(false);

            // Grab the next page content and start the show
            activeContent = contents[contentIndex];
            ShowActiveContent();
        }
        else {
            Hide();
        }
    }

    public void Show() {
        transition.StartEnter();
        ShowActiveContent();
    }

    public void HideEarly() {
        activeContent.OnHidden -= HandleContentHidden;

        activeContent.HideEarly();
        Hide();
    }

    void Hide() {
        transition.StartExit();
        transition.OnComplete += FinishExit;
    }

    void FinishExit() {
        activeContent.gameObject.SetActive(false);

        if(OnHidden != null) {
            OnHidden();
        }
    }
}
