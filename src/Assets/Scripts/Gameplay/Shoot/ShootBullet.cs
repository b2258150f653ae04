/*
 * Fires one player's shot. Input, StartShot or TryShot calls SpawnBullet, which starts the
 * BulletSpawn child and the ShotCharge animation. When BulletSpawn raises OnBulletSpawn, Shoot
 * takes a pooled bullet, places and initializes it, applies recoil through PlayerThrust, raises
 * the matching event and sets reloading until Reload completes. ForceShot follows the same path
 * with forced set, ignoring reloading and marking the shot as a sync copy. Round events from the
 * current game mode switch canShoot, and knockback cancels a charging shot.
 */
using UnityEngine;

public class ShootBullet : MonoBehaviour
{
	public delegate void ShotAction();
	public delegate void ShotStartAction();
	public event ShotStartAction OnShotStarted;
	public event ShotAction OnShoot;
	public event ShotAction OnSyncMasterShoot;
	public event ShotAction OnSyncDummyShoot;
	public event ShotAction OnShotCancel;
	public event ShotAction OnWallop;
	public event ShotAction OnCloneShoot;

	public delegate void ShooterAction(
			int playerId
			);
	/// <summary>
	/// Carries playerData.PlayerID and is never raised for clones. With syncShots on it is also not
	/// raised for forced shots.
	/// </summary>
	public event ShooterAction OnShotInitiated;

	public delegate void BulletSpawnAction(Bullet b);
	public BulletSpawnAction OnBulletSpawn;

	public delegate void ShotDirectionAction(Vector2 vector);	
	public event ShotDirectionAction OnShotFiredInDirection;

	[SerializeField] private C.BulletType bulletType;

	public C.BulletType BulletType {
		get { return bulletType; }
		set { bulletType = value; }
	}

	public const float KickbackForce = 200.0f;
	public const float KickbackMinimumThreshold = 5.0f;
	public const float KickbackMinimumAngleThreshold = 100;
	public const float KickbackMaximumAngleThreshold = 260;

	private ManageGameState gameState;
	private const string BulletPath = "Prefabs/Game/Bullet";
	/// <summary>
	/// Set by FinishShot after every bullet and cleared by HandleReloadComplete, Reset or
	/// DisableShot. While it is set, input shots and non-forced Shoot calls are refused.
	/// </summary>
	private bool reloading;
	private GameObject bulletPrefab;
	private PlayerData playerData;
	private PlayerInput playerInput;
	private PlayerThrust playerThrust;
	private BulletSpawn bulletSpawn;
	/// <summary>
	/// True from SpawnSyncBullet until FinishShot, so that Shoot, SetBulletSyncStatus and
	/// NotifySyncShot can tell a synced copy from a shot this player started.
	/// </summary>
	private bool forced;
	private bool didShoot;
	private AudioSource audioSource;

	[SerializeField] private bool syncShots;
	[SerializeField] private UnityEngine.Audio.AudioMixerGroup mixerGroup;

	private SpawnHole holeSpawner;
	private AdrenalineBoost adrenalineBoost;
	private bool isClone;
	private MeshRenderer meshRenderer;
	private ShotCharge shotCharge;
	[SerializeField] private ObjectPooler bulletPool;
	private GameObject playerOverride;
	private bool canShoot = true;
	private GameData gameData;

	public bool CanShoot {
		get { return canShoot; }
		set { canShoot = value; }
	}

	public bool SyncShotsEnabled {
		get { return syncShots; }
		set { syncShots = value; }
	}

	public GameObject PlayerOverride {
		set { playerOverride = value; }
	}

	public ObjectPooler BulletPool {
		get { return bulletPool; }
		set { bulletPool = value; }
	}

	void Awake ()
	{
		GameObject game = GameObject.Find("Game");
		if(game != null)
		{
			// gameState stays null when no Game object exists, and OnEnable and OnDisable then
			// skip all round-event wiring.
			gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}

		gameData = Singleton<GameData>.Instance;
		playerData = GetComponent<PlayerData>();
		playerInput = GetComponent<PlayerInput>();
		playerThrust = GetComponent<PlayerThrust>();
		bulletPrefab = (GameObject)Resources.Load(BulletPath);
		// A child named BulletSpawn is required; without it this line throws and the references
		// after it are never set.
		bulletSpawn = transform.FindChild("BulletSpawn").gameObject.GetComponent<BulletSpawn>();
		audioSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, false);
		audioSource.outputAudioMixerGroup = mixerGroup;
		holeSpawner = GetComponent<SpawnHole>();
		adrenalineBoost = GetComponent<AdrenalineBoost>();
		// A shooter without PlayerData counts as a clone: it fires without sound, stats or
		// OnShotInitiated and raises only OnCloneShoot.
		isClone = (playerData == null) ? true : false;
		meshRenderer = GetComponent<MeshRenderer>();
		shotCharge = GetComponent<ShotCharge>();
	}

	void OnEnable ()
	{
		if(gameState != null)
		{
			// Round events are not hooked here directly; they are attached to the current mode
			// only when OnGameModeChanged fires.
			gameState.OnGameModeChanged += RefreshEventSubscriptions;
		}

		HandleBulletHit bulletHit = GetComponentInParent<HandleBulletHit>();
		if(bulletHit != null)
		{
			bulletHit.OnKnockback += HandleBulletKnockback;
		}

		Reload reload = GetComponent<Reload>();
		if(reload != null)
		{
			reload.OnReloadComplete += HandleReloadComplete;
		}

		if(playerInput != null)
		{
			playerInput.OnAction3Pressed += OnAction3Pressed;
		}

		if(bulletSpawn != null)
		{
			bulletSpawn.OnBulletSpawn += HandleBulletSpawn;
		}
	}

	void RefreshEventSubscriptions()
	{
		// Unhooking the previous mode first keeps Reset and DisableShot from running on rounds of
		// a mode that is no longer current.
		if(gameState.PrevMode != null)
		{
			gameState.PrevMode.OnRoundStart -= Reset;
			gameState.PrevMode.OnRoundWon -= DisableShot;
		}

		if(gameState.CurrentGameMode != null)
		{
			gameState.CurrentGameMode.OnRoundStart += Reset;
			gameState.CurrentGameMode.OnRoundWon += DisableShot;
		}
	}

	void OnDisable ()
	{
		if(gameState != null)
		{
			gameState.OnGameModeChanged -= RefreshEventSubscriptions;
			if(gameState.CurrentGameMode != null)
			{
				gameState.CurrentGameMode.OnRoundStart -= Reset;
				gameState.CurrentGameMode.OnRoundWon -= DisableShot;
			}
		}

		if(playerInput != null)
		{
			playerInput.OnAction3Pressed -= OnAction3Pressed;
		}

		HandleBulletHit bulletHit = GetComponentInParent<HandleBulletHit>();
		if(bulletHit != null)
		{
			bulletHit.OnKnockback -= HandleBulletKnockback;
		}

		Reload reload = GetComponent<Reload>();
		if(reload != null)
		{
			reload.OnReloadComplete -= HandleReloadComplete;
		}

		if (bulletSpawn != null)
		{
			bulletSpawn.OnBulletSpawn -= HandleBulletSpawn;
		}
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	private void Reset ()
	{
		canShoot = true;
		reloading = false;
	}

	private void DisableShot()
	{
		canShoot = false;
		reloading = false;
	}

	public void ForceShot()
	{
		SpawnSyncBullet();
	}

	private void SpawnBullet()
	{
		// Refuses while hidden, while reloading, or while a charge is already running, so one
		// press cannot queue a second bullet.
		if(!meshRenderer.enabled || reloading || bulletSpawn.IsActive)
		{
			return;
		}

		forced = false;
		if(syncShots)
		{
			bulletSpawn.Activate(true);
		}
		else
		{
			bulletSpawn.Activate(false);
		}

		shotCharge.Activate();
	}

	private void SpawnSyncBullet()
	{
		// Unlike SpawnBullet there is no reloading check, so a synced shot can fire while this
		// player is reloading.
		if(!meshRenderer.enabled || bulletSpawn.IsActive)
		{
			return;
		}

		forced = true;
		bulletSpawn.Activate(false);
		shotCharge.Activate();
	}

	public void StartShot()
	{
		didShoot = true;
		SpawnBullet();
		// Raised even when SpawnBullet refused the shot. SyncShoot listens here to force shots on
		// other players.
		if(OnShotStarted != null)
		{
			OnShotStarted();
		}
	}

	private void HandleBulletSpawn()
	{
		Shoot();
	}

	private void OnAction3Pressed()
	{
		if(!canShoot || reloading)
		{
			return;
		}

		StartShot();
	}

	private void HandleReloadComplete()
	{
		reloading = false;
	}

	private void HandleBulletKnockback(Vector2 v)
	{
		CancelShot();
	}

	/// <summary>
	/// Resets the bullet spawn if a shot is being charged
	/// </summary>
	private void CancelShot()
	{
		if(!bulletSpawn.IsActive)
		{
			return;
		}

		bulletSpawn.Reset();
		if(OnShotCancel != null) { OnShotCancel(); }
	}

	private void Shoot()
	{
		// Checked again because visibility or reload state can change while the charge runs.
		// Forced shots skip the reload check.
		if(!meshRenderer.enabled || (!forced && reloading))
		{
			return;
		}

		Vector3 position = DetermineSpawnPoint();
		// Recoil uses the velocity from before the shot, and it is applied only after
		// OnBulletSpawn listeners have run.
		Vector2 kickback = CalculateKickbackForce(playerThrust.Velocity, transform.up);

		Bullet bullet = InstantiateBullet(position, transform.rotation);
		RegisterBullet(bullet);
		bullet.Init(transform.up, bulletType, playerThrust.Velocity.magnitude);
		bullet.RegisterEvents(holeSpawner);
		bullet.OnPlayerHit = NotifyWallop;
		if(OnBulletSpawn != null) { OnBulletSpawn(bullet); }
		playerThrust.AddForce(kickback);
		TrackShotsFired();
		NotifyShotFired();
		FinishShot();
		bullet.Activate();

		if(playerData != null)
		{
			AudioClip shootSfx = Singleton<PlayerAudioManager>.Instance.GetRandomShootSFX(playerData.PlayerID);
			audioSource.PlayOneShot(shootSfx);
		}
	}

	private void FinishShot()
	{
		bulletSpawn.Reset();
		forced = false;
		didShoot = false;
		reloading = true;
	}

	private void NotifyShotFired()
	{
		if(isClone)
		{
			if(OnCloneShoot != null)
			{
				OnCloneShoot();
			}
			return;
		}
		else if(syncShots)
		{
			NotifySyncShot();
		}
		else
		{
			NotifyShot();
		}
	}

	/// <summary>
	/// Calculates the kickback force.
	/// </summary>
	public Vector2 CalculateKickbackForce(Vector2 velocity, Vector3 up)
	{
		Vector2 force = Vector2.zero;
		if(!adrenalineBoost.enabled)
		{
			// Example with up (0,1) and velocity (0,10): force is (0,-210) and the angle to
			// velocity is 180, inside the limits, so the speed stays in the recoil. With velocity
			// (0,-10) the angle is 0, so force becomes -transform.up times 200. Below speed 5 the
			// speed is always kept, and an enabled AdrenalineBoost gives zero.
			force = up * -1 * (velocity.magnitude + KickbackForce);

			//Get the angular difference, and if it is out of range, don't add the velocity to the kickback
			if(velocity.magnitude >= KickbackMinimumThreshold)
			{
				float ang = Vector2.Angle(velocity, force);
				if(ang <= KickbackMinimumAngleThreshold || ang >= KickbackMaximumAngleThreshold)
				{
					force = transform.up * -1 * KickbackForce;
				}
			}
		}

		return force;
	}

	public Vector3 DetermineSpawnPoint()
	{
		float distance = (float)bulletSpawn.HalfSize;
		Vector2 offset = transform.up * (float)distance;
		Vector2 point = (Vector2)bulletSpawn.transform.position + offset;

		// Wraps the point once into a 1440 by 1080 field centered on the origin; for example, x
		// 730 becomes -710. A point more than one field width out stays outside.
		if(point.x > 720f)
		{
			point.x -= 1440f;
		}
		else if(point.x < -720f)
		{
			point.x += 1440f;
		}

		if(point.y > 540f)
		{
			point.y -= 1080f;
		}
		else if(point.y < -540f)
		{
			point.y += 1080f;
		}

		return new Vector3(point.x, point.y, bulletPrefab.transform.position.z);
	}

	public Bullet InstantiateBullet (Vector3 position, Quaternion rotation)
	{
		// Bullets come from the pool, not from bulletPrefab. The pooled object is used without a
		// null check and must carry a Bullet component.
		GameObject obj = bulletPool.GetPooledObject();
		Bullet newBullet = obj.GetComponent<Bullet>();

		obj.transform.position = position;
		obj.transform.rotation = rotation;
		obj.name = "Bullet";

		return newBullet;
	}

	/// <summary>
	/// Updates newly instantiated bullet with its player and sync status
	/// </summary>
	public void RegisterBullet(Bullet bullet)
	{
		AssignBulletPlayer(bullet);
		SetBulletSyncStatus(bullet);
	}

	private void AssignBulletPlayer(Bullet bullet)
	{
		if(playerOverride != null)
		{
			bullet.Player = playerOverride;
			bullet.NonPlayerSource = transform.parent.gameObject;
		}
		else
		{
			bullet.Player = transform.parent.gameObject;
		}
	}

	private void SetBulletSyncStatus(Bullet bullet)
	{
		if(syncShots)
		{
			bullet.IsSyncBullet = forced ? false : true;
		}
		else
		{
			bullet.IsSyncBullet = false;
		}
	}

	private void NotifySyncShot()
	{
		// The player who fired raises the master event. Forced copies raise OnSyncDummyShoot
		// instead, which keeps SyncShoot, listening on OnSyncMasterShoot, from re-triggering on
		// copies.
		if(!forced)
		{
			if(OnSyncMasterShoot != null)
			{
				OnSyncMasterShoot();
			}

			if(OnShotInitiated != null)
			{
				OnShotInitiated(playerData.PlayerID);
			}
		}
		else if(OnSyncDummyShoot != null)
		{
			OnSyncDummyShoot();
		}
	}

	private void NotifyShot()
	{
		if(OnShoot != null)
		{
			OnShoot();
		}

		if(OnShotInitiated != null)
		{
			OnShotInitiated(playerData.PlayerID);
		}
	}

	private void NotifyWallop()
	{
		if(OnWallop != null) { OnWallop(); }
	}

	private void TrackShotsFired()
	{
		if(didShoot && !isClone)
		{
			Singleton<StatTracker>.Instance.IncrementStat(playerData.PlayerID, "ShotsFired");
		}
	}

	private void PlayShotAudio()
	{
		AudioClip shootSfx = Singleton<PlayerAudioManager>.Instance.GetRandomShootSFX(playerData.PlayerID);
		audioSource.PlayOneShot(shootSfx);
	}

	public void TryShot()
	{
		// Unlike StartShot this does not raise OnShotStarted, so SyncShoot does not copy the shot
		// to other players.
		if(canShoot)
		{
			didShoot = true;
			SpawnBullet();
		}
	}
}
