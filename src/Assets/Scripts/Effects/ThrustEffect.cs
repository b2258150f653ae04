/*
 * Animates a thrust flame by scaling this object on x through a shared Scale component, and keeps
 * a child TrailRenderer's width in step with that scale. Activate grows the flame (Starting),
 * StartFlicker loops RefreshScale on each scale finish (Active), Deactivate shrinks it (Stopping),
 * and DisableTrailRenderer ends at Inactive. Each transition removes the OnScaleFinish handler of
 * the state it leaves. Death, clear and fall events hide the flame at once. DestroyTrail and
 * CreateTrail swap the trail object while carrying its width and colour across.
 */
using UnityEngine;


public class ThrustEffect : MonoBehaviour
{
    public delegate void ThrustEffectAction();
    public ThrustEffectAction OnThrustEffectActivated;
    public ThrustEffectAction OnThrustEffectDeactivated;
    private enum ThrustState
    {
        Inactive,
        Starting,
        Active,
        Stopping
    };

    [SerializeField]
    private float minScaleTime = 0.08f;
    [SerializeField]
    private float maxScaleTime = 0.33f;
    [SerializeField]
    private float minScaleDown = 0.25f;
    [SerializeField]
    private float maxScaleDown = 0.5f;
    [SerializeField]
    private float minScaleUp = 1f;
    [SerializeField]
    private float maxScaleUp = 1.25f;

    private Scale scaleScript;
    /// <summary>
    /// This flag flips on each RefreshScale call, so flicker targets alternate down, up, down and
    /// so on.
    /// </summary>
    private bool scaleUp = false;

    /// <summary>
    /// Base width read from the trail in Awake; Update multiplies it by the flame's x scale.
    /// </summary>
    private float trailWidth;
    public GameObject trail;
    [SerializeField]
    private string[] trailPrefabs;
    private TrailScaleEffect trailScale;
    private ThrustState state = ThrustState.Inactive;
    private TrailRenderer trailRenderer;

    private GameObject syncMark;

    private PlayerDeath playerDeath;

    private FallIntoHole fallScript;

    /// <summary>
    /// DestroyTrail saves these values for the next CreateTrail, which applies them and then resets
    /// them.
    /// </summary>
    private float cachedTrailWidth;
    private Color cachedColor = Color.white;

    private float trailTime;

    private void Awake()
    {
        scaleScript = GetComponent<Scale>();
        trailRenderer = transform.GetComponentInChildren<TrailRenderer>();
        trailWidth = trailRenderer.startWidth;
        trailTime = trailRenderer.time;
        syncMark = transform.FindChild("SyncMarker").gameObject;
        // The trail and sync marker share a sorting layer, with the marker drawn above the trail.
        syncMark.GetComponent<MeshRenderer>().sortingLayerName = "MyTrail";
        trailRenderer.sortingLayerName = "MyTrail";
        syncMark.GetComponentInChildren<MeshRenderer>().sortingOrder = 3;
        trailRenderer.sortingOrder = 2;

        playerDeath = transform.GetComponentInParent<PlayerDeath>();
        fallScript = transform.GetComponentInParent<FallIntoHole>();
    }

    private void OnEnable()
    {
        if (playerDeath != null)
        {
            playerDeath.OnPlayerDeath += HideTrail;
            playerDeath.OnPlayerClear += HideTrail;
            fallScript.OnFallStart += HideTrail;
        }
    }

    private void OnDisable()
    {
        if (playerDeath != null)
        {
            playerDeath.OnPlayerDeath -= HideTrail;
            playerDeath.OnPlayerClear -= HideTrail;
            fallScript.OnFallStart -= HideTrail;
        }
    }

    private void Start()
    {
        // Don't load a trail in at runtime if we're a dummy or one was already assigned
        if (trail == null && !name.Contains("Dummy"))
        {
            int player = transform.parent.GetComponent<PlayerData>().PlayerID;
            string trailName = trailPrefabs[player];
            trail = (GameObject)Resources.Load("Prefabs/Players/Trails/" + trailName);
        }

        // The flame starts collapsed to zero width, with the trail and marker hidden until
        // Activate is called.
        transform.localScale = new Vector3(0f, transform.localScale.y, transform.localScale.z);
        syncMark.SetActive(false);
        trailRenderer.enabled = false;
    }

    public void Activate()
    {
        // Cancels a shrink in progress so that its pending DisableTrailRenderer cannot turn off
        // the trail re-enabled below.
        if (state == ThrustState.Stopping)
        {
            scaleScript.Deactivate();
            scaleScript.OnScaleFinish -= DisableTrailRenderer;
        }

        state = ThrustState.Starting;
        scaleScript.EaseType = Interpolate.EaseType.EaseOutBack;
        scaleScript.TargetScale = new Vector2(1, 1);
        scaleScript.duration = 0.16f;
        scaleScript.Activate();

        if (trailRenderer != null)
        {
            trailRenderer.enabled = true;
            // Clearing drops points left from the previous thrust so the new trail does not
            // connect to them.
            trailRenderer.Clear();
            trailRenderer.time = trailTime;
        }

        // StartFlicker runs once the 0.16 second grow to full x scale ends.
        scaleScript.OnScaleFinish += StartFlicker;
        if (OnThrustEffectActivated != null) OnThrustEffectActivated();
    }

    public void Deactivate()
    {
        // A second Deactivate while shrinking, or while already off, does nothing, so
        // DisableTrailRenderer is not added twice.
        if (state == ThrustState.Inactive || state == ThrustState.Stopping)
        {
            return;
        }

        scaleScript.Deactivate();

        // Removes the current stage's handler so it cannot start flickering after the shrink
        // begins.
        switch (state)
        {
            case ThrustState.Starting:
                scaleScript.OnScaleFinish -= StartFlicker;
                break;
            case ThrustState.Active:
                scaleScript.OnScaleFinish -= RefreshScale;
                break;
        }

        state = ThrustState.Stopping;
        scaleScript.EaseType = Interpolate.EaseType.EaseInBack;
        scaleScript.TargetScale = new Vector2(0, 1);
        scaleScript.duration = 0.16f;
        scaleScript.Activate();
        // DisableTrailRenderer runs when the shrink to zero x scale ends.
        scaleScript.OnScaleFinish += DisableTrailRenderer;
        if (OnThrustEffectDeactivated != null) OnThrustEffectDeactivated();
    }

    public void DeactivateImmediately()
    {
        switch (state)
        {
            case ThrustState.Starting:
                scaleScript.OnScaleFinish -= StartFlicker;
                break;
            case ThrustState.Active:
                scaleScript.OnScaleFinish -= RefreshScale;
                break;
            case ThrustState.Stopping:
                scaleScript.OnScaleFinish -= DisableTrailRenderer;
                break;
        }

        // DisableTrailRenderer sets the state to Inactive and removes the remaining handlers, so
        // nothing stays pending on the Scale event.
        DisableTrailRenderer();
        scaleScript.Deactivate();
        transform.localScale = new Vector3(0f, transform.localScale.y, transform.localScale.z);
    }

    private void DisableTrailRenderer()
    {
        if (state != ThrustState.Inactive)
        {
        scaleScript.OnScaleFinish -= DisableTrailRenderer;
        scaleScript.OnScaleFinish -= RefreshScale;
            if (trailRenderer != null)
            {
                // The zero width stays in place, because Update does not touch the width while the
                // state is Inactive.
                trailRenderer.startWidth = 0;
                trailRenderer.enabled = false;
            }
            state = ThrustState.Inactive;
        }
    }

    public void DestroyTrail()
    {

        if (trailRenderer != null)
        {
            switch (state)
            {
                // Stops the flicker loop but leaves the state Active, so CreateTrail can restart
                // the loop on the new trail.
                case ThrustState.Active:
                    scaleScript.OnScaleFinish -= RefreshScale;
                    trailRenderer.startWidth = 0;
                    trailRenderer.enabled = false;
                    break;
            }
            // This is captured after the Active case above, so a flickering trail is cached with
            // width zero.
            cachedTrailWidth = trailRenderer.startWidth;
            cachedColor = trailRenderer.material.GetColor("_Color");
            trailRenderer.Clear();
            trailRenderer = null;
        }

        for (int i = 0; i < transform.childCount; i += 1)
        {
            Transform child = transform.GetChild(i);

            if (child != null && child.name == "Trail")
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void CreateTrail()
    {
        TrailRenderer[] trails = FindHelper.FindComponentsInChildren<TrailRenderer>(transform);

        // DestroyTrail runs once per renderer found, each time on the renderer referenced at that
        // point, and every call removes all children named Trail.
        for (int i = 0; i < trails.Length; i += 1)
        {
            DestroyTrail();
            trailRenderer = trails[i];
        }

        GameObject trailInst = (GameObject)Instantiate(trail);
        trailInst.transform.parent = this.transform;
        // The prefab's own position is used as the offset from this object.
        trailInst.transform.localPosition = trail.transform.position;
        trailInst.name = "Trail";
        trailInst.transform.localScale = new Vector2(1, 1);
        trailInst.GetComponent<MatchPlayerAlpha>().RefreshParentSprite();
        trailRenderer = trailInst.GetComponent<TrailRenderer>();
        trailRenderer.time = this.trailTime;
        trailRenderer.sortingOrder = 2;
        trailRenderer.startWidth = cachedTrailWidth;
        trailRenderer.material.SetColor("_Color", cachedColor);
        cachedTrailWidth = 0f;
        cachedColor = Color.white;

        switch (state)
        {
            case ThrustState.Active:
                trailRenderer.enabled = true;
                // Restarts the flicker loop that DestroyTrail stopped.
                RefreshScale();
                scaleScript.OnScaleFinish += RefreshScale;
                break;
            case ThrustState.Inactive:
                trailRenderer.startWidth = 0;
                trailRenderer.enabled = false;
                break;
        }
    }

    private void Update()
    {
        if (state != ThrustState.Inactive && trailRenderer != null)
        {
            // Example: a base width of 0.5 and an x scale of 0.25 give a start width of 0.125.
            trailRenderer.startWidth = trailWidth * transform.localScale.x;
        }
    }

    private void StartFlicker()
    {
        // The Starting state ends here. Easing becomes linear, and RefreshScale stays subscribed
        // to each finish, so the flame keeps flickering.
        scaleScript.OnScaleFinish -= StartFlicker;
        scaleScript.EaseType = Interpolate.EaseType.Linear;
        RefreshScale();
        state = ThrustState.Active;
        scaleScript.OnScaleFinish += RefreshScale;
    }

    private void HideTrail()
    {
        // Unlike Deactivate, this does not animate the shrink or raise OnThrustEffectDeactivated.
        switch (state)
        {
            case ThrustState.Starting:
                scaleScript.OnScaleFinish -= StartFlicker;
                scaleScript.Deactivate();
                break;
            case ThrustState.Active:
                scaleScript.OnScaleFinish -= RefreshScale;
                scaleScript.Deactivate();
                break;
            case ThrustState.Stopping:
                scaleScript.OnScaleFinish -= DisableTrailRenderer;
                scaleScript.Deactivate();
                break;
        }

        state = ThrustState.Inactive;
        transform.localScale = new Vector3(0f, transform.localScale.y, transform.localScale.z);
        if (trailRenderer != null)
        {
            trailRenderer.enabled = false;
        }
    }

    private void RefreshScale()
    {
        // With the defaults, each flicker step lasts 0.08 to 0.33 seconds and alternates between
        // 0.25–0.5 and 1–1.25 of full x scale.
        float time = Random.Range(minScaleTime, maxScaleTime);
        scaleScript.duration = time;
        float scaleAmount = 0f;

        if (scaleUp)
        {
            scaleAmount = Random.Range(minScaleUp, maxScaleUp);
        }
        else
        {
            scaleAmount = Random.Range(minScaleDown, maxScaleDown);
        }

        scaleScript.TargetScale = new Vector2(scaleAmount, 1);
        scaleUp = !scaleUp;
        scaleScript.Activate();
    }

    public bool IsActive
    {
        // Returns false while shrinking, even though the flame is still visible then.
        get { return state == ThrustState.Active || state == ThrustState.Starting; }
    }
}
