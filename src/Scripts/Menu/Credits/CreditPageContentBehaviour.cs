/*
 * Shows one group of credits within a page: it plays its TransitionManager enter, waits Duration
 * seconds once the enter completes, then plays the exit and raises OnHidden. The last content in a
 * page skips its own exit and raises OnHidden straight away, so the page's exit removes the
 * credits together. HideEarly cuts the sequence short, hiding each credit early and raising
 * OnHidden at once.
 */
using UnityEngine;
using System.Collections;

public class CreditPageContentBehaviour : MonoBehaviour {
    public delegate void CreditPageContentAction();
    public CreditPageContentAction OnHidden;

    float duration;
    TransitionManager	transition;
    bool lastPageContent;
    CreditBehaviour[]   credits;

    void Awake() {
        transition = this.gameObject.AddComponent<TransitionManager>();
    }

    public void RefreshCredits() {
        credits = GetComponentsInChildren<CreditBehaviour>();
    }

    void OnDisable() {
        transition.OnComplete -= QueueExit;
        transition.OnComplete -= FinishExit;
    }

    void QueueExit() {
        transition.OnComplete -= QueueExit;
        StartCoroutine("ExitAfterDelay");
    }

    IEnumerator ExitAfterDelay() {
        float elapsed = 0f;

        // Frame time is counted only after the enter completes, so the hold starts once the
        // credits are fully in; a Duration of 0 or less skips the wait entirely.
        while(elapsed < duration) {
            yield return null;
            elapsed += Time.deltaTime;
        }

        if(!lastPageContent) {
            transition.StartExit();
            transition.OnComplete += FinishExit;
        }
        else {
            FinishExit();
        }
    }

    void FinishExit() {
        transition.OnComplete -= FinishExit;

        if(OnHidden != null) {
            OnHidden();
        }
    }

    public float Duration {
        set { duration = value; }
    }

    public void Show(bool isLast) {
        transition.StartEnter();
        transition.OnComplete += QueueExit;
        lastPageContent = isLast;
    }

    public void HideEarly() {
        for(int i = 0; i < credits.Length; i++) {
            credits[i].HideEarly();
        }

        transition.OnComplete -= QueueExit;

        StartCoroutine("ExitAfterDelay");
        transition.StopEnter();

        FinishExit();
    }
}
