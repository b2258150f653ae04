using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StandardScoreTracker : ScoreTracker
{
    [SerializeField]
    private GameObject pointMarker;
    [SerializeField]
    private Vector2 markerOffset = new Vector2(32f, -32f);
    private List<PointMarker> pointMarkers;
    private int lastMarkerPopped = -1;

    private ShowNotification notification;
    [SerializeField]
    private GenericPlayerSoundManager playerSounds;

    protected override void Awake()
    {
        pointMarkers = new List<PointMarker>();

        notification = GetComponentInChildren<ShowNotification>();

        // base.Awake runs after the notification lookup. ShowNotification's own Start later sets
        // its parts to 4, below the 7 applied here.
        base.Awake();
    }

    private void Start()
    {
        InitPointMarkers();
        
        Reset();
    }

    /// <summary>
    /// Resets the score in between matches.
    /// </summary>
    public override void Reset()
    {
        // Only clears the markers; score and isTracking keep their values.
        for (int i = 0; i < pointMarkers.Count; i++)
        {
            pointMarkers[i].IsFull = false;
        }

        lastMarkerPopped = -1;
    }

    private void InitPointMarkers()
    {
        // The marker count is fixed at Start from RoundsToWin. With an offset of (32, -32), marker
        // 2 sits at (32, -64) from this tracker.
        for (int i = 0; i < Singleton<GameData>.Instance.RoundsToWin; i++)
        {
            GameObject marker = Instantiate(pointMarker) as GameObject;
            marker.transform.parent = transform;
            marker.transform.position = transform.position + new Vector3(markerOffset.x, markerOffset.y * i, 0);
            marker.name = pointMarker.name + i.ToString();

            PointMarker pm = marker.GetComponent<PointMarker>();
            pm.Player = player;
            pointMarkers.Add(pm);

            ResetColorOnHudHidden rcohh = marker.GetComponent<ResetColorOnHudHidden>();

            // The HUD should be a grandparent of this object.
            rcohh.HUD = FindHelper.FindComponentInParent<PlayerHUD>(transform.parent, "PlayerHUD" + playerId.ToString());
        }
    }

    /// <summary>
    /// Pops the next point marker and refills it, if this player won the round.
    /// </summary>
    public override void HandleRoundWin()
    {
        // After n round wins this is n-1, the marker to fill. For example, the third win pops
        // markers 0, 1 and 2 and fills marker 2.
        lastMarkerPopped++;
        gameData.AddPlayerScore(playerId, 1);

        notification.Show();

        // Started by name, so renaming PopMarkers stops it from starting.
        StartCoroutine("PopMarkers");
    }

    /// <summary>
    /// Pops the necessary point markers in a staggered fashion leading up to the last one, which is then refilled.
    /// </summary>
    private IEnumerator PopMarkers()
    {
        for (int i = 0; i <= lastMarkerPopped; i++)
        {
            float elapsed = 0;
            // Each marker waits 0.08 s, so three pops finish after about 0.24 s.
            while (elapsed < 0.08f)
            {
                yield return null;
                elapsed += Time.deltaTime;
            }

            PointMarker marker = pointMarkers[i];
            marker.Pop();

            playerSounds.PlaySound(playerId);

            // Refill the popped marker if this is the last one that needed to be popped.
            if (i == lastMarkerPopped)
            {
                marker.IsFull = true;
            }
        }
    }
}
