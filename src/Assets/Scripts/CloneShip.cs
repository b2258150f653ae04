/*
 * Turns a pooled clone into a mirror of one player ship. Assigning Player points the clone's
 * thrust, shooting, marker, death and collision components at that player and copies its trail,
 * icon and death explosion. Hatch then grows the ship through the Scale component, and when
 * scaling finishes the speed, thrust-effect, thrust and shot sync components are switched on. A
 * death reported by CloneDeath switches them off again and is passed on through OnCloneDeath.
 * Player and HatchDuration must be set before Hatch, because FinishHatch reads the player and
 * Hatch reads the duration.
 */
using UnityEngine;

public class CloneShip : MonoBehaviour
{	
	public delegate void CloneShipAction();
	
	/// <summary>
	/// Raised after the hatch scale finishes and before the sync components are activated.
	/// </summary>
	public event CloneShipAction OnHatchFinished;
	/// <summary>
	/// Raised after Deactivate, when CloneDeath reports the clone's death.
	/// </summary>
	public event CloneShipAction OnCloneDeath;
	
	private float hatchDuration;
	
	private GameObject player;
	
	private PlayerShield shield;
	
	private SyncThrust thrustSync;
	
	private ManageSyncSpeed syncSpeedManager;
	
	private SyncShoot shotSync;
	
	private Scale scaleScript;
	
	private SyncRotation syncRotation;
	
	private ShowThrustEffect thrustEffectManager;
	
	private CloneDeath deathScript;
	
	private CloneCollisionBehaviour collision;
	
	private ShootBullet shootScript;
	
	private ShowSyncMarker syncThrustMarker;
	
	private AdrenalineBoost boostScript;
	
	private SpawnHole holeScript;
	
	private tk2dSprite sprite;
	
	/// <summary>
	/// First tk2dSprite found under the player; Update, MatchPlayerIcon and MatchDeathEffect read
	/// from it.
	/// </summary>
	private tk2dSprite playerSprite;
	
	private bool isActive;

	void Awake()
	{
		thrustSync = GetComponent<SyncThrust>();
		scaleScript = GetComponent<Scale>();
		syncSpeedManager = GetComponent<ManageSyncSpeed>();
		syncRotation = GetComponent<SyncRotation>();
		thrustEffectManager = GetComponent<ShowThrustEffect>();
		deathScript = GetComponent<CloneDeath>();
		shootScript = GetComponent<ShootBullet>();
		shotSync = GetComponent<SyncShoot>();
		syncThrustMarker = GetComponent<ShowSyncMarker>();
		boostScript = GetComponent<AdrenalineBoost>();
		holeScript = GetComponent<SpawnHole>();
		// The shield is searched among children and the collision behaviour among parents, while
		// every other lookup here expects its component on this same object.
		shield = GetComponentInChildren<PlayerShield>();
		collision = GetComponentInParent<CloneCollisionBehaviour>();
		sprite = GetComponent<tk2dSprite>();
	}
	
	void OnEnable()
	{
		deathScript.OnCloneDeath += HandleCloneDeath;
	}

	void OnDisable()
	{
		deathScript.OnCloneDeath -= HandleCloneDeath;
	}
	
	void Update()
	{
		// The player's color is copied only when it differs, so the trail lookup below runs just
		// on frames where the color changed.
		if (sprite != null && playerSprite != null && sprite.color != playerSprite.color)
		{
			// change clone color
			Color tempColor = playerSprite.color;
			sprite.color = tempColor;
			
			// change clone trail color
			TrailRenderer trail = FindHelper.FindComponentInChild<TrailRenderer>(transform, "Trail");
			
			if (trail)
			{
				Material trailMaterial = trail.material;
				Color color = trailMaterial.GetColor("_Color");
				// Only the alpha is taken from the player; the trail keeps its own RGB, so fading
				// the player fades the clone's trail.
				color.a = tempColor.a;
				trailMaterial.SetColor("_Color", color);
			}
		}
	}
	
	public void Hatch()
	{
		scaleScript.duration = hatchDuration;
		scaleScript.EaseType = Interpolate.EaseType.EaseOutQuart;
		scaleScript.TargetScale = Vector2.one;
		scaleScript.Activate();
		// FinishHatch removes itself from this event, and Deactivate removes it too, so a clone
		// reused from the pool does not collect duplicate handlers.
		scaleScript.OnScaleFinish += FinishHatch;
	}
	
	private void FinishHatch()
	{
		PlayerThrust thrustRef = player.GetComponentInChildren<PlayerThrust>();
		
		syncRotation.Player = player;

		scaleScript.OnScaleFinish -= FinishHatch;
		
		if (OnHatchFinished != null)
			OnHatchFinished();
		
		syncSpeedManager.Activate();
		thrustEffectManager.Activate();
		thrustSync.Activate();
		shotSync.Activate();
		
		thrustSync.ResyncThrust();
		syncSpeedManager.ResyncThrust();
		
		isActive = true;
	}
	
	/// <summary>
	/// Copies the player's shield visibility, the enabled state of its sync marker, boost and hole
	/// components, and its bullet type. If the player lacks one of these components, the clone's
	/// matching setting stays as it was. PlayerClone calls this before every launch.
	/// </summary>
	public void RefreshForPlayer()
	{		
		// shield
		if (player.GetComponentInChildren<PlayerShield>().IsShown)
		{
			shield.Show();
		}
		else
		{
			shield.Hide();
		}
		
		// sync thrust marker
		if (player.GetComponentInChildren<ShowSyncMarker>() != null)
		{
			syncThrustMarker.enabled = player.GetComponentInChildren<ShowSyncMarker>().enabled;
		}
		
		// boost
		if (player.GetComponentInChildren<AdrenalineBoost>() != null)
		{
			boostScript.enabled = player.GetComponentInChildren<AdrenalineBoost>().enabled;
		}
		
		// spawn hole
		if (player.GetComponentInChildren<SpawnHole>() != null)
		{
			holeScript.enabled = player.GetComponentInChildren<SpawnHole>().enabled;
		}
		
		// bullet type
		if (player.GetComponentInChildren<ShootBullet>() != null)
		{
			shootScript.BulletType = player.GetComponentInChildren<ShootBullet>().BulletType;
		}
	}
	
	public void HandleCloneDeath()
	{
		Deactivate();
		
		if (OnCloneDeath != null)
			OnCloneDeath();
	}
	
	public void Deactivate()
	{	
		// Stops a hatch that is still scaling and removes its finish handler, so a clone that dies
		// mid-hatch never runs FinishHatch.
		scaleScript.Deactivate();
		scaleScript.OnScaleFinish -= FinishHatch;
		
		syncSpeedManager.Deactivate();
		thrustEffectManager.Deactivate();
		thrustSync.Deactivate();
		shotSync.Deactivate();
		
		isActive = false;
	}
	
	private void MatchPlayerTrail()
	{
		ThrustEffect playerThrustEffect = FindHelper.FindComponentInChild<ThrustEffect>(player.transform, "TrailContainer");
		ThrustEffect cloneThrustEffect = FindHelper.FindComponentInChild<ThrustEffect>(transform, "TrailContainer");
		
		tk2dSprite playerTrail = FindHelper.FindComponentInChild<tk2dSprite>(playerThrustEffect.transform, "Trail");
		tk2dSprite cloneTrail = FindHelper.FindComponentInChild<tk2dSprite>(cloneThrustEffect.transform, "Trail");
		
		if (playerThrustEffect && cloneThrustEffect)
		{
			// The clone takes the player's trail setting, then destroys and recreates its own
			// trail so the copied setting is used.
			cloneThrustEffect.trail = playerThrustEffect.trail;
			cloneThrustEffect.DestroyTrail();
			cloneThrustEffect.CreateTrail();
			cloneTrail.color = playerTrail.color;
		}
	}
	
	private void MatchPlayerIcon()
	{
		tk2dSprite cloneIconLight = FindHelper.FindComponentInChild<tk2dSprite>(transform, "IconLight");
		tk2dSprite cloneIconDark = FindHelper.FindComponentInChild<tk2dSprite>(transform, "IconDark");
		
		tk2dSprite playerIconLight = FindHelper.FindComponentInChild<tk2dSprite>(playerSprite.transform, "IconLight");
		tk2dSprite playerIconDark = FindHelper.FindComponentInChild<tk2dSprite>(playerSprite.transform, "IconDark");
		
		// set sprites
		cloneIconLight.SetSprite(playerIconLight.spriteId);
		cloneIconDark.SetSprite(playerIconDark.spriteId);
		
		// set color
		cloneIconLight.GetComponent<ShotTimer>().fillingColor = playerIconLight.GetComponent<ShotTimer>().fillingColor;
		cloneIconDark.color = playerIconDark.color;
	}
	
	private void MatchDeathEffect()
	{
		ShowDeathEffect cloneEffect = GetComponent<ShowDeathEffect>();
		ShowDeathEffect playerEffect = playerSprite.GetComponent<ShowDeathEffect>();
		
		cloneEffect.ExplosionPath = playerEffect.ExplosionPath;
	}
	
	public GameObject Player
	{
		set
		{
			player = value;
			
			// Assigning null only clears the stored player; the components wired below keep
			// whatever they were last given.
			if (player != null)
			{
				syncSpeedManager.ThrustOverride = player.GetComponentInChildren<PlayerThrust>();
				thrustSync.ThrustOverride = player.GetComponentInChildren<PlayerThrust>();
				
				deathScript.Player = player;
				
				shotSync.ShootOverride = player.GetComponentInChildren<ShootBullet>();
				shootScript.PlayerOverride = player;
				shootScript.BulletType = player.GetComponentInChildren<ShootBullet>().BulletType;
				
				syncThrustMarker.ThurstOverride = player.GetComponentInChildren<PlayerThrust>();
				
				collision.Player = player;
				
				playerSprite = player.GetComponentInChildren<tk2dSprite>();
				
				// MatchPlayerIcon and MatchDeathEffect search from playerSprite, which is assigned
				// just above, so these calls must stay after it.
				MatchPlayerTrail();
				MatchPlayerIcon();
				MatchDeathEffect();
			}
		}
	}
	
	public float HatchDuration
	{
		set
		{
			hatchDuration = value;
		}
	}
	
	public ObjectPooler BulletPool
	{
		set
		{
			shootScript.BulletPool = value;
		}
	}
}
