/*
 * Keeps a pool of reflector walls that the owner's shots spawn. Start sizes the pool at
 * maxReflectorWalls plus ReflectorBuffer and instantiates every wall inactive under the
 * ReflectorContainer object. Each OnShoot or OnSyncMasterShoot from ShootBullet takes the first
 * inactive wall, places it behind the shooter and calls Spawn. The wall's own events then drive
 * the bookkeeping: a successful spawn adds it to activeReflectors, a depleted life bar removes and
 * despawns it, and the end of a round despawns the active ones. Round-over subscriptions follow
 * the game mode through OnGameModeChanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreateReflectorWall : MonoBehaviour
{
	/// <summary>
	/// Extra walls above maxReflectorWalls; with the default of 1 the pool holds 2.
	/// </summary>
	private const int ReflectorBuffer = 1;
	
	private const float SpawnOffset = -15f;
	
	private const float HeightThreshold = 495f + 20f; // +20 b/c ReflectorLifeBar anchor to determine off camera or not
	
	private const float WeightThreshold = 695f;
	
	private const float OneEightyOffset = 30f;

	[SerializeField]
	private int maxReflectorWalls = 1;
	
	[SerializeField]
	private GameObject reflectorWallPrefab;
	
	private ShootBullet shootScript;

	private ReflectorWall[] reflectorWalls;
	
	private Transform reflectorContainer;
	
	private int totalReflectorWalls;
	
	/// <summary>
	/// Walls whose spawn succeeded and that have not yet been depleted or reset.
	/// </summary>
	private List<ReflectorWall> activeReflectors;
	
	private ManageGameState gameState;
	
	void Awake()
	{
		shootScript = GetComponent<ShootBullet>();
		activeReflectors = new List<ReflectorWall>();
		
		GameObject tempContainer = GameObject.Find("ReflectorContainer");

		if (tempContainer != null)
		{
			reflectorContainer = tempContainer.transform;
		}
		
		GameObject tempGameState = GameObject.Find("Game");
		
		if (tempGameState != null)
		{
			// Either lookup may fail; a null gameState leaves round-over handling unsubscribed
			// wherever it is checked.
			gameState = tempGameState.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
	}
	
	void Start()
	{		
		totalReflectorWalls = maxReflectorWalls + ReflectorBuffer;

		InitReflectorWalls();
	}

	void OnEnable()
	{
		shootScript.OnShoot += SpawnReflectorWall;
		
		shootScript.OnSyncMasterShoot += SpawnReflectorWall;
		
		if (gameState != null)
		{
			gameState.OnGameModeChanged += RefreshEventSubscriptions;
			
			if (gameState.CurrentGameMode != null)
				gameState.CurrentGameMode.OnRoundOver += Reset;
		}
	}
	
	void OnDisable()
	{
		shootScript.OnShoot -= SpawnReflectorWall;
		
		shootScript.OnSyncMasterShoot -= SpawnReflectorWall;
		
		if (gameState != null)
		{
			gameState.OnGameModeChanged -= RefreshEventSubscriptions;
			if (gameState.CurrentGameMode != null)
				gameState.CurrentGameMode.OnRoundOver -= Reset;
		}
	}
	
	void RefreshEventSubscriptions()
	{
		// Moves the Reset subscription from the previous game mode to the new one, so Reset
		// follows only the current mode's rounds.
		if (gameState.PrevMode != null)
			gameState.PrevMode.OnRoundOver -= Reset;
		
		if (gameState.CurrentGameMode != null)
			gameState.CurrentGameMode.OnRoundOver += Reset;
	}
	
	void InitReflectorWalls()
	{
		if (reflectorContainer != null)
		{
			reflectorWalls = new ReflectorWall[totalReflectorWalls];
			
			tk2dSprite iconSprite = FindHelper.FindComponentInChild<tk2dSprite>(transform, "IconLight");
			
			for (int i = 0; i < totalReflectorWalls; ++i)
			{
				GameObject reflectorWallObj = (GameObject) Instantiate(reflectorWallPrefab);
				
				ReflectorWall reflectorWallScript = reflectorWallObj.GetComponent<ReflectorWall>();
				
				reflectorWallObj.name = "ReflectorWall" + i.ToString();
				reflectorWallObj.transform.parent = reflectorContainer;
				// Each wall is pushed along z by its index, giving pooled walls distinct depths.
				reflectorWallObj.transform.position = reflectorWallObj.transform.position + new Vector3(0f, 0f, i);
				
				reflectorWallScript.Icon = iconSprite;
				
				reflectorWallObj.SetActive(false);
				
				reflectorWalls[i] = reflectorWallObj.GetComponent<ReflectorWall>();
			}
		}
	}
	
	void Reset()
	{
		for (int i = activeReflectors.Count, j = 0; j < i; ++j)
		{			
			activeReflectors[j].Despawn();
		}
		
		activeReflectors.Clear();
	}
	
	void SpawnReflectorWall()
	{
		ReflectorWall reflector = GetFreeReflectorWall();
		
		if (reflector != null)
		{
			// snap to default first then to nearest edge
			Vector3 colliderPos = transform.position;
			
			bool snapToBorder = false;
			
			float playerRot = transform.eulerAngles.z;
			float minusThreeSixty = playerRot - 360f;
        
			// SpawnOffset is negative, so the wall starts 15 units behind the ship's facing
			// direction.
			colliderPos += SpawnOffset * transform.up;
        
			// Near the top edge, a ship facing down (135 to 225 degrees) has the wall moved 1080
			// units down, and one facing within 45 degrees of straight up keeps its position; both
			// cases set snapToBorder. Example: at y 520 with rotation 180, up is (0,-1), so y
			// becomes 520 + 15 - 1080 = -545.
			if (transform.position.y >= HeightThreshold)
			{
				if (playerRot >= 135f && playerRot <= 225f)
				{
					colliderPos.y -= 1080f;
					snapToBorder = true;
				}
				else if (minusThreeSixty >= -45f || playerRot <= 45f)
				{
					if (playerRot >= 315f || minusThreeSixty <= -45f)
					{
						snapToBorder = true;
					}
				}
			}
			else if (transform.position.y <= -HeightThreshold)
			{
				if ((minusThreeSixty >= -45f || playerRot <= 45f) && (playerRot >= 315f || minusThreeSixty <= -45f))
				{
					colliderPos.y += 1080f;
					snapToBorder = true;
				}
				else if (playerRot >= 135f && playerRot <= 225f)
				{
					snapToBorder = true;
				}
			}

			// The side edges follow the same pattern with 1440-unit shifts. At the right edge, 45
			// to 135 degrees moves the wall left and 225 to 315 only snaps; the left edge swaps
			// the two ranges.
			if (transform.position.x >= WeightThreshold)
			{
				if (playerRot >= 45f && playerRot <= 135f)
				{
					colliderPos.x -= 1440f;
					snapToBorder = true;
				}
				else if (playerRot >= 225f && playerRot <= 315f)
				{
					snapToBorder = true;
				}
			}
			else if (transform.position.x <= -WeightThreshold)
			{
				if (playerRot >= 225f && playerRot <= 315f)
				{
					colliderPos.x += 1440f;
					snapToBorder = true;
				}
				else if (playerRot >= 45f && playerRot <= 135f)
				{
					snapToBorder = true;
				}
			}

			reflector.gameObject.SetActive(true);
			// The wall keeps its own pooled z and takes only the computed x and y.
			reflector.transform.position = new Vector3(colliderPos.x, colliderPos.y, reflector.transform.position.z);
			reflector.transform.localRotation = transform.rotation;
			
			reflector.Spawn(snapToBorder);
			
			reflector.OnSuccessfulSpawn += HandleSpawnSuccess;
			reflector.OnCancelledSpawn += HandleSpawnCancel;
			
			reflector.OnLifebarTransitionIn += HandleLifebarTransition;
			// Removing before adding keeps a reused wall from holding the depleted handler twice.
			reflector.OnReflectorWallDepleted -= HandleLifebarDepleted;
			reflector.OnReflectorWallDepleted += HandleLifebarDepleted;
			
			// This round-over subscription is removed again in RemoveSpawnEvents once the spawn
			// succeeds or is cancelled.
			if (gameState != null && gameState.CurrentGameMode != null)
				gameState.CurrentGameMode.OnRoundOver += reflector.ForceDespawn;
		}
	}
	
	void HandleSpawnSuccess(ReflectorWall wall)
	{
		RemoveSpawnEvents(wall);
		
		activeReflectors.Add(wall);
	}
	
	void HandleSpawnCancel(ReflectorWall wall)
	{
		RemoveSpawnEvents(wall);
		// A cancelled wall never reaches activeReflectors, and it also drops the transition
		// handler that would otherwise remove itself.
		wall.OnLifebarTransitionIn -= HandleLifebarTransition;
	}
	
	void RemoveSpawnEvents(ReflectorWall wall)
	{
		wall.OnSuccessfulSpawn -= HandleSpawnSuccess;
		wall.OnCancelledSpawn -= HandleSpawnCancel;
		
		if (gameState != null && gameState.CurrentGameMode != null)
			gameState.CurrentGameMode.OnRoundOver -= wall.ForceDespawn;
	}
	
	void HandleLifebarTransition(ReflectorWall wall)
	{
		wall.OnLifebarTransitionIn -= HandleLifebarTransition;
	}
	
	ReflectorWall GetFreeReflectorWall()
	{
		ReflectorWall reflector = null;
		
		for (int i = 0; i < totalReflectorWalls; ++i)
		{
			// The first wall inactive in the hierarchy is returned; null means every wall is in
			// use.
			if (!reflectorWalls[i].gameObject.activeInHierarchy)
			{
				reflector = reflectorWalls[i];
				break;
			}
		}

		return reflector;
	}
	
	void HandleLifebarDepleted(ReflectorWall wall)
	{
		if (activeReflectors.Contains(wall))
		{
			activeReflectors.Remove(wall);
		}
		
		wall.Despawn();
	}
	
	void RecycleReflectors()
	{
	}
	
	void DecreaseReflectorLifebars()
	{
		int i = 0;

		foreach (ReflectorWall wall in activeReflectors)
		{
			// skip last one
			if (i >= activeReflectors.Count - 1)
			{
				break;
			}
			
			wall.DecreaseLife();
			++i;
		}
	}
}
