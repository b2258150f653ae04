/*
 * Each shot, whether from OnShoot or OnSyncMasterShoot, puts a point 30 units along the ship's
 * negative up axis, or its positive up axis under reverse thrust, and may start a splat there. It
 * then lays one segment of pooled dots from the previous point to the new one. Segments are queued
 * oldest first, and trimming disconnects their dots so GetFreeDot can hand them out again.
 * Round-over and early-match-ending events from whichever game mode is current clear every segment
 * and forget the previous point.
 */
using UnityEngine;
using System.Collections.Generic;

// "sticky lines": every shot lays a point behind the ship, joined to the ship's previous point by a
// line of StickyLineDots; the oldest stretch goes when there are more than maxPoints points.
public class CreatePointInStickyLine : MonoBehaviour
{
	/// <summary>
	/// Distance along transform.up; CreatePoint negates it while ReverseThrust is set.
	/// </summary>
	private const float SpawnOffset = -30f;

	[SerializeField]
	private GameObject stickyLineDot;

	[SerializeField]
	private float dotSpacing = 15f;

	[SerializeField]
	private int maxPoints = 4;

	private ShootBullet shootScript;

	private PlayerThrust thrustScript;

	private SplatEffect splatEffect;

	private Transform stickyLineContainer;

	private ManageGameState gameState;

	private Color lineColor = Color.white;

	/// <summary>
	/// Every dot ever instantiated; one whose IsConnected is false is free for reuse.
	/// </summary>
	private List<StickyLineDot> dotPool = new List<StickyLineDot>();

	/// <summary>
	/// One list of dots per point laid, oldest at index 0.
	/// </summary>
	private List<List<StickyLineDot>> segments = new List<List<StickyLineDot>>();

	/// <summary>
	/// Only meaningful while hasLastPoint is true.
	/// </summary>
	private Vector2 lastPoint;

	private bool hasLastPoint;

	void Awake()
	{
		shootScript = GetComponent<ShootBullet>();
		thrustScript = GetComponent<PlayerThrust>();
		splatEffect = GetComponent<SplatEffect>();

		PlayerData playerData = GetComponent<PlayerData>();
		if (playerData != null)
		{
			lineColor = C.PlayerSecondaryColors[playerData.PlayerID];
		}

		GameObject tempContainer = GameObject.Find("StickyLineContainer");

		if (tempContainer != null)
		{
			stickyLineContainer = tempContainer.transform;
		}

		GameObject tempGameState = GameObject.Find("Game");

		if (tempGameState != null)
		{
			gameState = tempGameState.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
	}

	void OnEnable()
	{
		shootScript.OnShoot += CreatePoint;

		shootScript.OnSyncMasterShoot += CreatePoint;

		if (gameState != null)
		{
			// Keeps the Reset subscriptions on whichever mode is current after a mode change.
			gameState.OnGameModeChanged += RefreshEventSubscriptions;

			if (gameState.CurrentGameMode != null)
			{
				gameState.CurrentGameMode.OnRoundOver += Reset;
				gameState.CurrentGameMode.OnEarlyMatchEnding += Reset;
			}
		}
	}

	void OnDisable()
	{
		shootScript.OnShoot -= CreatePoint;

		shootScript.OnSyncMasterShoot -= CreatePoint;

		if (gameState != null)
		{
			gameState.OnGameModeChanged -= RefreshEventSubscriptions;

			if (gameState.CurrentGameMode != null)
			{
				gameState.CurrentGameMode.OnRoundOver -= Reset;
				gameState.CurrentGameMode.OnEarlyMatchEnding -= Reset;
			}
		}
	}

	void RefreshEventSubscriptions()
	{
		// Without this, the previous mode's round events would still clear the lines.
		if (gameState.PrevMode != null)
		{
			gameState.PrevMode.OnRoundOver -= Reset;
			gameState.PrevMode.OnEarlyMatchEnding -= Reset;
		}

		if (gameState.CurrentGameMode != null)
		{
			gameState.CurrentGameMode.OnRoundOver += Reset;
			gameState.CurrentGameMode.OnEarlyMatchEnding += Reset;
		}
	}

	void Reset()
	{
		while (segments.Count > 0)
		{
			RemoveOldestSegment();
		}

		// The next shot then places a single dot instead of a line back to the old point.
		hasLastPoint = false;
	}

	void CreatePoint()
	{
		float offset = (thrustScript != null && thrustScript.ReverseThrust) ? -SpawnOffset : SpawnOffset;
		Vector2 point = (Vector2)(transform.position + offset * transform.up);

		if (splatEffect != null && splatEffect.enabled)
		{
			splatEffect.StartSplatEffect(point);
		}

		List<StickyLineDot> segment = new List<StickyLineDot>();
		Vector2 delta = point - lastPoint;

		// a ship that wrapped around the screen starts a new line instead of crossing the screen
		if (!hasLastPoint || Mathf.Abs(delta.x) > C.HalfScreenWidth || Mathf.Abs(delta.y) > C.HalfScreenHeight)
		{
			segment.Add(PlaceDot(point));
		}
		else
		{
			// Max(1, …) still gives one dot when the ship has not moved, since ceil(0) is 0.
			int numDots = Mathf.Max(1, Mathf.CeilToInt(delta.magnitude / dotSpacing));

			// Starting at 1 skips lastPoint, which the previous segment already covers; the last
			// dot lands on the new point. With a length of 40, the dots sit at 13.3, 26.7 and 40.
			for (int i = 1; i <= numDots; i++)
			{
				segment.Add(PlaceDot(lastPoint + delta * ((float)i / numDots)));
			}
		}

		segments.Add(segment);
		lastPoint = point;
		hasLastPoint = true;

		while (segments.Count > maxPoints)
		{
			RemoveOldestSegment();
		}
	}

	void RemoveOldestSegment()
	{
		// Dequeued before its dots are disconnected; disconnected dots become free in the pool.
		List<StickyLineDot> segment = segments[0];
		segments.RemoveAt(0);

		for (int i = 0; i < segment.Count; i++)
		{
			// Skips dots whose objects have been destroyed.
			if (segment[i] != null)
			{
				segment[i].Disconnect();
			}
		}
	}

	StickyLineDot PlaceDot(Vector2 position)
	{
		StickyLineDot dot = GetFreeDot();
		dot.Connect(position);
		return dot;
	}

	StickyLineDot GetFreeDot()
	{
		// Linear scan; the first unconnected dot is reused before any new one is made.
		for (int i = 0; i < dotPool.Count; i++)
		{
			if (dotPool[i] != null && !dotPool[i].IsConnected)
			{
				return dotPool[i];
			}
		}

		// A new dot is named by its pool index and parented under the container, or under the
		// scene root if none was found.
		GameObject dotObj = (GameObject) Instantiate(stickyLineDot);
		dotObj.name = "StickyLineDot" + dotPool.Count.ToString();
		dotObj.transform.parent = stickyLineContainer;

		tk2dSprite[] sprites = dotObj.GetComponentsInChildren<tk2dSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			// Only new dots are tinted, so every dot keeps the player's color from creation.
			sprites[i].color = lineColor;
		}

		StickyLineDot dot = dotObj.GetComponent<StickyLineDot>();
		dotPool.Add(dot);
		return dot;
	}
}
