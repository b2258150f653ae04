/*
 * Drives one pooled clone from egg to ship. Launch resets the ship and egg scales, sets a launch
 * velocity and starts Incubate. After hatchTime, Hatch grows the ship and shrinks the egg, and
 * once the ship's hatch finishes the collider and collision behaviour are enabled. When the ship
 * reports its death, both are disabled and the object is deactivated, which frees it for the
 * pool's activeInHierarchy check.
 */
using UnityEngine;
using System.Collections;

public class PlayerClone : MonoBehaviour
{	
	private const float MinSpeed = 5f;
	
	[SerializeField]
	private float hatchTime = 1.33f;
	
	[SerializeField]
	private float hatchDuration = 0.66f;
	
	[SerializeField]
	private float eggHideDelay = 0.16f;

	[SerializeField]
	private float launchForce = 100f;
	
	private GameObject player;
	
	private Vector2 velocity = Vector2.zero;
	
	private CloneShip cloneShip;
	
	private CloneDeath deathScript;
	
	private CloneEgg cloneEgg;
	
	private Scale shipScale;
	
	private Scale eggScale;
	
	private PolygonCollider2D polygonCollider;
	
	private CloneCollisionBehaviour collision;

	void Awake()
	{
		cloneShip = GetComponentInChildren<CloneShip>();
		cloneEgg = GetComponentInChildren<CloneEgg>();
		deathScript = GetComponentInChildren<CloneDeath>();
		shipScale = cloneShip.GetComponent<Scale>();
		eggScale = cloneEgg.GetComponent<Scale>();
		polygonCollider = GetComponent<PolygonCollider2D>();
		collision = GetComponent<CloneCollisionBehaviour>();
	}
	
	void Start()
	{
		collision.enabled = false;
	}
	
	void OnEnable()
	{
		cloneShip.OnCloneDeath += HandleCloneDeath;
	}
	
	void OnDisable()
	{
		cloneShip.OnCloneDeath -= HandleCloneDeath;
	}

	void Reset()
	{
		cloneShip.RefreshForPlayer();
		
		cloneShip.Deactivate();
		// Vector3.forward is (0,0,1), so the ship starts with zero x and y scale and only appears
		// as Hatch scales it toward one.
		cloneShip.transform.localScale = Vector3.forward;
		
		cloneEgg.transform.localScale = Vector3.one;
	}

	public void Launch(float mod)
	{
		Reset();
		// mod is 1 or -1 from the dropper, so the clone drifts against or along the player's up
		// direction at launchForce.
		velocity = -player.transform.up * launchForce * mod;
		StartCoroutine("Incubate");
	}

	void Update()
	{
		// gradual slow down
		if (velocity.magnitude > MinSpeed)
		{
			transform.position += ((Vector3)velocity) * Time.deltaTime;
			// Raising the factor to Time.deltaTime keeps the slowdown per second independent of
			// frame rate. A speed of 100 would fall to about 1.5 within a second, so it drops
			// below MinSpeed and is zeroed in under a second.
			velocity *= Mathf.Pow(0.015406381f, Time.deltaTime);
		}
		else
			velocity = Vector2.zero;
	}

	private IEnumerator Incubate()
	{
		// count to hatch
		float elapsed = 0f;

		while (elapsed < hatchTime)
		{
			yield return null;
			// Time is added after each yield, so Hatch runs on the first frame by which hatchTime
			// has passed.
			elapsed += Time.deltaTime;
		}

		Hatch();
	}
	
	private void Hatch()
	{
		cloneShip.HatchDuration = hatchDuration;
		cloneShip.Hatch();
		cloneShip.OnHatchFinished += HandleHatchFinished;
		
		eggScale.TargetScale = Vector2.zero;
		eggScale.Activate();
	}
	
	private IEnumerator HideEgg()
	{
		// count to hide
		float elapsed = 0f;

		while (elapsed < eggHideDelay)
		{
			yield return null;
			elapsed += Time.deltaTime;
		}

		eggScale.TargetScale = Vector2.zero;
		eggScale.Activate();
	}
	
	private void HandleHatchFinished()
	{
		polygonCollider.enabled = true;
		collision.enabled = true;
	}
	
	private void HandleCloneDeath()
	{
		polygonCollider.enabled = false;
		collision.enabled = false;
		cloneShip.OnHatchFinished -= HandleHatchFinished;
		
		StopCoroutine("HideEgg");
		eggScale.Deactivate();
		
		gameObject.SetActive(false);
	}

	public GameObject Player
	{
		set
		{
			player = value;
			
			cloneShip.Player = player;
			cloneEgg.Player = player;
		}
	}

	public Vector2 Velocity
	{
		get
		{
			return velocity;
		}
		set
		{
			velocity = value;
		}
	}
	
	public ObjectPooler BulletPool
	{
		set
		{
			cloneShip.BulletPool = value;
		}
	}
}
