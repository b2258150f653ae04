/*
 * Builds every credit page from CreditManager data as a GameObject hierarchy, then plays the pages
 * in order. PopulateContent creates one object per page, puts its headings directly under it and
 * each page content under it as a child group, and then calls RefreshContents so the page collects
 * those groups. While building, CreateCredit places each credit at a running vertical offset and
 * staggers its enter and exit delays; this running state is saved and restored around each content
 * group. ShowCurrentPage starts a page, HandlePageHidden steps to the next, and Finish raises
 * OnContentFinished, while FinishEarly hides the current page early instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsContent : MonoBehaviour {
    public delegate void CreditsContentAction();
    public CreditsContentAction OnContentFinished;

    /// <summary>
    /// creditOffset is the vertical step between consecutive credits; creditDelay and
    /// creditExitDelay are added to the running enter and exit delays for each credit.
    /// </summary>
    [SerializeField] float			creditOffset = -250f;
    [SerializeField] float			creditDelay = 0.33f;
    [SerializeField] float          creditExitDelay = 0.16f;
    [SerializeField] GameObject     sectionHeadingPrefab;
    [SerializeField] GameObject 	shipPrefabLeft;
    [SerializeField] GameObject		shipPrefabRight;
    [SerializeField] GameObject 	companyCreditPrefab;
    [SerializeField] GameObject     pillPrefabLeft;
    [SerializeField] GameObject     pillPrefabRight;
    [SerializeField] GameObject     omdcPrefab;

    CreditManager creditManager;
    int numPages = -1;
    /// <summary>
    /// offsetPos, enterDelay and exitDelay are cursors that CreateCredit advances while a page is
    /// built, restored between content groups and pages.
    /// </summary>
    Vector3 offset = Vector2.zero;
    Vector3 offsetPos = Vector3.zero;
    float enterDelay = 0.0f;
    float exitDelay = 0.0f;
    List<CreditPageBehaviour> pages;

    int currentPage = -1;
    bool isFinished = false;

    void Awake() {
        creditManager = Singleton<CreditManager>.Instance;
        numPages = creditManager.NumPages;
        offset = new Vector3(0.0f, creditOffset, 0.0f);
        pages = new List<CreditPageBehaviour>();
    }

    void OnEnable() {
        currentPage = 0;
        isFinished = false;
    }

    public void PopulateContent() {
        for(int i = 0; i < numPages; i++) {
            CreditPageData pageData = creditManager.GetCreditPage(i);
            int refCount = pageData.NumCredits;
            int contentCount = pageData.NumPageContents;

            GameObject creditRoot = new GameObject();
            CreditPageBehaviour page = creditRoot.AddComponent<CreditPageBehaviour>();
            creditRoot.name = pageData.Name;
            creditRoot.transform.parent = this.transform;

            // Headings (1 page)
            for(int j = 0; j < refCount; j++) {
                CreateCredit(creditRoot.transform, pageData.GetCreditData(j));
            }

            // Credits (N pages creation)
            Vector3 tempPos = offsetPos;
            float delayCache = enterDelay;
            float exitDelayCache = exitDelay;
            for(int j = 0; j < contentCount; j++) {
                GameObject content = new GameObject();
                CreditPageContentBehaviour pageContent = content.AddComponent<CreditPageContentBehaviour>();
                PageContentData pageContentData = pageData.GetPageContentData(j);
                int contentItemCount = pageContentData.NumCredits;

                // Reset pos but offset we start at
                offsetPos += new Vector3(0.0f, pageContentData.YOffset);

                for(int k = 0; k < contentItemCount; k++) {
                    CreateCredit(content.transform, pageContentData.GetCreditData(k));
                }

                content.name = "Page Content " + (j+1);
                content.transform.parent = creditRoot.transform;
                pageContent.Duration = pageContentData.Duration;

                // Go back to the start
                offsetPos = tempPos;
                enterDelay = delayCache;
                exitDelay = exitDelayCache;
            }

            // Refresh content
            page.RefreshContents();

            pages.Add(page);

            // Full reset
            offsetPos = Vector3.zero;
            enterDelay = 0.0f;
        }
    }

    void CreateCredit(Transform root, CreditData creditData) {
        CreditBehaviour credit = null;
        TransitionManager transition = null;
        GameObject newCredit = null;

        switch(creditData.CreditType) {
            case C.CreditType.SectionHeading:
                // Positioned credits go at this object's position plus the cursor; Company, OMDC
                // and BabyShip instances keep their prefab's own position, though the cursor still
                // advances for them.
                newCredit = Instantiate(sectionHeadingPrefab, this.transform.position + offsetPos, sectionHeadingPrefab.transform.rotation) as GameObject;
                break;
            case C.CreditType.Ship:
                if(creditData.LeftAlign) {
                    newCredit = Instantiate(shipPrefabLeft, this.transform.position + offsetPos, shipPrefabLeft.transform.rotation) as GameObject;
                }
                else {
                    newCredit = Instantiate(shipPrefabRight, this.transform.position + offsetPos, shipPrefabRight.transform.rotation) as GameObject;
                }

                break;
            case C.CreditType.Company:
                newCredit = Instantiate(companyCreditPrefab) as GameObject;
                break;
            case C.CreditType.Pill:
                if(creditData.LeftAlign) {
                    newCredit = Instantiate(pillPrefabLeft, this.transform.position + offsetPos, pillPrefabLeft.transform.rotation) as GameObject;
                    // Stepping back one offset before the shared step at the end cancels it out,
                    // so a left pill and the next credit share a row: y -250 becomes 0, then -250
                    // again.
                    offsetPos -= offset;
                }
                else {
                    newCredit = Instantiate(pillPrefabRight, this.transform.position + offsetPos, pillPrefabRight.transform.rotation) as GameObject;
                }
                break;
            case C.CreditType.OMDC:
                newCredit = Instantiate(omdcPrefab) as GameObject;
                break;
            case C.CreditType.BabyShip:
                newCredit = Instantiate(shipPrefabLeft) as GameObject;
                // BabyShip reuses the left ship prefab and needs it to carry a ShipCredit in order
                // to show the baby sack.
                newCredit.GetComponent<ShipCredit>().ShowBabySack();
                break;
            default:
                break;
        }

        newCredit.name = creditData.Title;
        newCredit.transform.parent = root;

        credit = newCredit.GetComponent<CreditBehaviour>();
        credit.Title = creditData.Title;
        credit.Subtitle = creditData.Subtitle;
        credit.TypeIndex = creditData.TypeIndex;

        transition = newCredit.GetComponent<TransitionManager>();
        // Delays are read from the cursors before this credit advances them, so with creditDelay
        // 0.33 and no holdDelay, credits enter at 0, then 0.33, then 0.66.
        transition.EnterDelay = enterDelay;
        transition.ExitDelay = exitDelay;

        offsetPos += offset;
        // HoldDelay only widens the gap before the next credit enters; exit delays grow by
        // creditExitDelay alone.
        enterDelay += creditDelay + creditData.HoldDelay;
        exitDelay += creditExitDelay;
    }

    public void ShowCurrentPage() {
        pages[currentPage].Show();
        pages[currentPage].OnHidden += HandlePageHidden;
    }

    void HandlePageHidden() {
        pages[currentPage].OnHidden -= HandlePageHidden;

        // Moving past the last page calls Finish; currentPage goes back to 0 only in OnEnable.
        if(++currentPage < pages.Count) {
            ShowCurrentPage();
        }
        else {
            Finish();
        }
    }

    public void FinishEarly() {
        // Swaps the normal handler for HandleEarlyFinish, so the page's OnHidden ends the whole
        // sequence instead of moving to the next page.
        pages[currentPage].OnHidden -= HandlePageHidden;
        pages[currentPage].OnHidden += HandleEarlyFinish;
        pages[currentPage].HideEarly();
    }

    void HandleEarlyFinish() {
        pages[currentPage].OnHidden -= HandleEarlyFinish;
        Finish();
    }

    void Finish() {
        isFinished = true;

        if(OnContentFinished != null) {
            OnContentFinished();
        }
    }

    public bool IsFinished {
        get { return isFinished; }
    }
}
