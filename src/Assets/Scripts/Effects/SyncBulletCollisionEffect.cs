/*
 * Plays a staged collision animation by chaining Scale and Move components through their
 * OnScaleFinish events. The sync marker on this object and the bullet image are first squashed,
 * then stretched, then wobbled back, with the bullet image given the same timing as each marker
 * stage. When the marker's wobble ends, the marker is hidden and the flare spikes fly outward
 * while shrinking. The sequence advances only on the marker's Scale and on the first spike's
 * Scale. Each handler unsubscribes itself before the next stage starts, so it does not fire again
 * for later stages. Activate relies on Awake having cached the components.
 */
using UnityEngine;

public class SyncBulletCollisionEffect : MonoBehaviour
{
    [SerializeField]
    private Transform flareSpikes;
    [SerializeField]
    private Transform bulletImage;

    [SerializeField]
    private Interpolate.EaseType syncMarkerSquashEaseType;
    [SerializeField]
    private float syncMarkerSquashDelay = 0.064f;
    [SerializeField]
    private Vector2 syncMarkerSquashTarget = Vector2.zero;

    [SerializeField]
    private Interpolate.EaseType syncMarkerStretchEaseType;
    [SerializeField]
    private float syncMarkerStretchDelay = 0.064f;
    [SerializeField]
    private Vector2 syncMarkerStretchTarget = Vector2.zero;
    [SerializeField]
    private Interpolate.EaseType flareSpikeStretchEaseType;

    [SerializeField]
    private Interpolate.EaseType syncMarkerWobbleEaseType;
    [SerializeField]
    private float syncMarkerWobbleDelay = .33f;

    [SerializeField]
    private float flareSpikeExitDelay = .33f;
    [SerializeField]
    private Interpolate.EaseType flareSpikeExitEase;
    [SerializeField]
    private Vector2 flareSpikeExitVector = Vector2.zero;
    [SerializeField]
    private Vector2 flareSpikeExitScale = Vector2.zero;

    [SerializeField]
    private float bulletWobbleDelay = .33f;
    [SerializeField]
    private Interpolate.EaseType bulletWobbleEaseType;
    [SerializeField]
    private Vector2 bulletWobbleScale = Vector2.zero;

    private Scale syncMarkerScale;
    private Scale[] flareSpikeScaleScripts;
    private Move[] flareSpikeMoveScripts;
    private Scale bulletImageScale;

    private void Awake()
    {
        syncMarkerScale = GetComponent<Scale>();
        flareSpikeScaleScripts = flareSpikes.GetComponentsInChildren<Scale>();
        flareSpikeMoveScripts = flareSpikes.GetComponentsInChildren<Move>();
        bulletImageScale = bulletImage.GetComponent<Scale>();
    }

    public void Activate()
    {
        ResetFlareSpikes();
        StartSyncMarkerSquash();
    }

    public void ResetFlareSpikes()
    {
        // Skips the reset when Awake has not yet cached the spikes.
        if (flareSpikeScaleScripts == null)
        {
            return;
        }

        // Spikes fan out 50 degrees apart starting at -50, so three spikes sit at -50, 0 and 50.
        float angle = -50f;

        for (int i = 0; i < flareSpikeScaleScripts.Length; i += 1)
        {
            flareSpikeScaleScripts[i].transform.localPosition = Vector3.zero;
            flareSpikeScaleScripts[i].transform.localRotation = Quaternion.Euler(
                new Vector3(0f, 0f, angle)
            );
            angle += 50f;
        }

        // This method also serves as a one-shot OnScaleFinish handler on the first spike, so it
        // removes itself here.
        flareSpikeScaleScripts[0].OnScaleFinish -= ResetFlareSpikes;
    }

    private void StartSyncMarkerSquash()
    {
        syncMarkerScale.OnScaleFinish += SyncMarkerSquashFinish;
        syncMarkerScale.duration = syncMarkerSquashDelay;
        syncMarkerScale.EaseType = syncMarkerSquashEaseType;
        syncMarkerScale.TargetScale = syncMarkerSquashTarget;

        // The bullet image mirrors the marker's squash, but its finish is not awaited; only the
        // marker's finish advances the sequence.
        bulletImageScale.duration = syncMarkerSquashDelay;
        bulletImageScale.EaseType = syncMarkerSquashEaseType;
        bulletImageScale.TargetScale = syncMarkerSquashTarget;

        syncMarkerScale.Activate();
        bulletImageScale.Activate();
    }

    private void SyncMarkerSquashFinish()
    {
        syncMarkerScale.OnScaleFinish -= SyncMarkerSquashFinish;
        StartSyncMarkerStretch();
    }

    private void StartSyncMarkerStretch()
    {
        syncMarkerScale.OnScaleFinish += SyncMarkerStretchFinish;
        syncMarkerScale.duration = syncMarkerStretchDelay;
        syncMarkerScale.EaseType = syncMarkerStretchEaseType;
        syncMarkerScale.TargetScale = syncMarkerStretchTarget;

        bulletImageScale.duration = syncMarkerStretchDelay;
        bulletImageScale.EaseType = syncMarkerStretchEaseType;
        bulletImageScale.TargetScale = syncMarkerStretchTarget;

        syncMarkerScale.Activate();
        bulletImageScale.Activate();
    }

    private void SyncMarkerStretchFinish()
    {
        syncMarkerScale.OnScaleFinish -= SyncMarkerStretchFinish;
        // The spikes start stretching at the same moment the marker begins its wobble.
        StartFlareSpikeStretch();
        StartSyncMarkerWobble();
    }

    private void StartSyncMarkerWobble()
    {
        syncMarkerScale.OnScaleFinish += HideSyncMarker;
        syncMarkerScale.duration = syncMarkerWobbleDelay;
        syncMarkerScale.EaseType = syncMarkerWobbleEaseType;
        // The wobble returns the marker to full size, and its end triggers HideSyncMarker.
        syncMarkerScale.TargetScale = Vector2.one;

        // The bullet's wobble has two legs: out to bulletWobbleScale here, then back to one in
        // BulletWobbleFinish.
        bulletImageScale.OnScaleFinish += BulletWobbleFinish;
        bulletImageScale.duration = bulletWobbleDelay;
        bulletImageScale.EaseType = bulletWobbleEaseType;
        bulletImageScale.TargetScale = bulletWobbleScale;

        syncMarkerScale.Activate();
        bulletImageScale.Activate();
    }

    private void HideSyncMarker()
    {
        syncMarkerScale.OnScaleFinish -= HideSyncMarker;
        syncMarkerScale.gameObject.SetActive(false);
        StartFlareSpikeExit();
    }

    private void BulletWobbleFinish()
    {
        bulletImageScale.OnScaleFinish -= BulletWobbleFinish;
        bulletImageScale.duration = bulletWobbleDelay;
        bulletImageScale.EaseType = bulletWobbleEaseType;
        bulletImageScale.TargetScale = Vector2.one;
        bulletImageScale.Activate();
    }

    private void StartFlareSpikeStretch()
    {
        // Only the first spike's finish is watched, since all spikes share one duration.
        // ResetFlareSpikes runs when the stretch ends and puts the spikes back at the local origin
        // with their fan rotations.
        flareSpikeScaleScripts[0].OnScaleFinish += FlareSpikeStretchFinish;
        flareSpikeScaleScripts[0].OnScaleFinish += ResetFlareSpikes;

        for (int i = 0; i < flareSpikeScaleScripts.Length; i += 1)
        {
            Scale spikeScaleScript = flareSpikeScaleScripts[i];
            // Spikes stretch over the marker's stretch duration rather than a setting of their
            // own.
            spikeScaleScript.duration = syncMarkerStretchDelay;
            spikeScaleScript.TargetScale = Vector2.one;
            spikeScaleScript.EaseType = flareSpikeStretchEaseType;
            spikeScaleScript.Activate();
        }
    }

    private void FlareSpikeStretchFinish()
    {
        flareSpikeScaleScripts[0].OnScaleFinish -= FlareSpikeStretchFinish;
    }

    private void StartFlareSpikeExit()
    {
        for (int i = 0; i < flareSpikeMoveScripts.Length; i += 1)
        {
            Move spikeMoveScript = flareSpikeMoveScripts[i];
            // Each spike leaves along the opposite of its own up axis, toward a point 200 units
            // from this object's world position. The fan rotations set by ResetFlareSpikes
            // therefore decide the directions.
            Vector2 moveDir = -spikeMoveScript.transform.up * 200f;
            spikeMoveScript.TargetPos = (Vector2)transform.position + moveDir;
            spikeMoveScript.duration = flareSpikeExitDelay;
            spikeMoveScript.EaseType = flareSpikeExitEase;
            spikeMoveScript.Activate();
        }

        for (int i = 0; i < flareSpikeScaleScripts.Length; i += 1)
        {
            Scale spikeScaleScript = flareSpikeScaleScripts[i];
            spikeScaleScript.TargetScale = flareSpikeExitScale;
            spikeScaleScript.duration = flareSpikeExitDelay;
            spikeScaleScript.EaseType = flareSpikeExitEase;
            spikeScaleScript.Activate();
        }
    }
}
