using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Moves the ship by writing its own velocity field to the parent Rigidbody2D each frame, rather
/// than by adding forces. Input thrust, sticky line thrust and adrenaline boost add to that
/// velocity, and friction decays it.
/// </summary>
public class PlayerThrust : MonoBehaviour 
{
	// The acceleration rate of the ship on thrust
	[SerializeField] private float speed = 2976;
	[SerializeField] private float maxSyncThrustSpeed = 2976;
	[SerializeField] private float minSpeed = 1112.25f;
	[SerializeField] private float syncThrustIncrement = 1112.25f;
	/// <summary>
	/// Seconds the boost holds its full value before dropping to zero in one step.
	/// </summary>
	[SerializeField] private float adrenalineBoostDegradeTime = 1;
	
	[SerializeField] private float originalStickyLineMod = 1f;
	[SerializeField] private float decreasedStickyLineMod = 0.5f;
	[SerializeField] private float increasedStickyLineMod = 3f;
	/// <summary>
	/// Seconds taken to ease stickyLineMod down after entering the first sticky line.
	/// </summary>
	[SerializeField] private float stickyLineModDecreaseDelay = .66f;
	
	// Manage State (Bools)
	private bool canMove = true;
	private bool initiatedThrust = false;
	private bool isThrusting = false;
	private bool reverseThrust = false;
	
	// Timing
	private float elapsed = 0.0f;
	private bool trackThrustTime = false;
	private float timeThrusting;
	
	// Forces
	private Vector2 acceleration = Vector2.zero;
	private Vector2 velocity = Vector2.zero;
	private Vector2 otherForces = Vector2.zero; // For now, this is just the force placed on the player by the bullet; we don't want the bullet to muddy up state (isThrusting, velocity, acceleration)
	private float silentThrustSpeed = 0;
	private float adrenalineBoostSpeed = 0;
	
	private Vector2 cachedVelocity = Vector2.zero; // For hitstop
	private Vector2 cachedAcceleration = Vector2.zero; // For hitstop
	
	// Other object connections
	private PlayerInput playerInput;
	public delegate void ThrustAction();
	public event ThrustAction OnThrustStart;
	public event ThrustAction OnThrustStop;
	public event ThrustAction OnForcedThrustStart;
	public event ThrustAction OnForcedThrustStop;
	public event ThrustAction OnSilentThrustSpeedChanged;
	public event ThrustAction OnBoostStart;
	public event ThrustAction OnBoostStop;
	
	public delegate void SpecificThrustAction(GameObject go);
	public event SpecificThrustAction OnSpecificThrustStart;
	public event SpecificThrustAction OnSpecificThrustStop;
		
	private PlayerData playerData;	// For show super lazy coding I'm just getting this locally
	private PlayerDeath playerDeath;
	private int playerId = -1;
	private Rigidbody2D rbody;
	
	/// <summary>
	/// Scales both the sticky line acceleration and the velocity handed to the rigidbody. A value
	/// of 1 leaves movement unchanged.
	/// </summary>
	private float stickyLineMod = 1;
	/// <summary>
	/// Counts entries, not distinct dots, so entering the same dot twice needs two exits.
	/// </summary>
	private int numStickyLines = 0;
	private List<StickyLineDot> stickyLineDots = new List<StickyLineDot>();
	
	
	private void Awake()
	{
		playerData = GetComponent<PlayerData>(); // For show super lazy coding I'm just getting this locally
		if (playerData != null) {
			playerId = playerData.PlayerID;
		}
		
		playerInput = GetComponent<PlayerInput>();
		playerDeath = GetComponent<PlayerDeath>();
		
		rbody = GetComponentInParent<Rigidbody2D>();
	}
	
	/// <summary>
	/// Every subscription made here must be mirrored in OnDisable.
	/// </summary>
	private void OnEnable()
	{
		PlayerDeath death = GetComponent<PlayerDeath>();
		if (death != null) {
			death.OnPlayerDeath += HandlePlayerDeath;
			death.OnSilentKill += HandlePlayerDeath;
			death.OnPlayerClear += HandlePlayerDeath;
		}
		
		FallIntoHole fallIntoHole = GetComponent<FallIntoHole>();
		if (fallIntoHole != null) {
			fallIntoHole.OnFallStart += StopThrust;
			fallIntoHole.OnFallComplete += HandlePlayerDeath;
			fallIntoHole.OnFallCancelled += HandleFallCancelled;
		}
		
		PlayerSpawn playerSpawn = GetComponent<PlayerSpawn>();
		if (playerSpawn != null) {
			playerSpawn.OnSpawnFinished += HandlePlayerSpawn;
		}
		
		CloneShip cloneShip = GetComponent<CloneShip>();
		if (cloneShip != null) {
			cloneShip.OnCloneDeath += HandlePlayerDeath;
			cloneShip.OnHatchFinished += HandlePlayerSpawn;
		}
		
		PlayerGhost ghost = GetComponent<PlayerGhost>();
		if (ghost != null) {
			ghost.OnGhostAppearance += HandleGhostAppearance;
		}
		
		if (playerInput != null) {	
			playerInput.OnAction1IsPressed += HandleAction1IsPressed;
			playerInput.OnAction1Released += HandleAction1Released;
		}
		
		// Since the bullet is being connected to the ship, we use it to send the knockback event
		HandleBulletHit handleBulletHit = GetComponentInParent<HandleBulletHit>();
		if (handleBulletHit != null) {
			handleBulletHit.OnKnockback += HandleKnockback;
		}
		
		Singleton<PauseManager>.Instance.OnPause += HandlePause;
		Singleton<PauseManager>.Instance.OnResume += HandleResume;
	}
	
	private void OnDisable()
	{
		PlayerDeath death = GetComponent<PlayerDeath>();
		if (death != null) {
			death.OnPlayerDeath -= HandlePlayerDeath;
			death.OnSilentKill -= HandlePlayerDeath;
			death.OnPlayerClear -= HandlePlayerDeath;
		}
		
		FallIntoHole fallIntoHole = GetComponent<FallIntoHole>();
		if (fallIntoHole != null) {
			fallIntoHole.OnFallStart -= StopThrust;
			fallIntoHole.OnFallComplete -= HandlePlayerDeath;
			fallIntoHole.OnFallCancelled -= HandleFallCancelled;
		}
		
		PlayerSpawn playerSpawn = GetComponent<PlayerSpawn>();
		if (playerSpawn != null) {
			playerSpawn.OnSpawnFinished -= HandlePlayerSpawn;
		}
		
		CloneShip cloneShip = GetComponent<CloneShip>();
		if (cloneShip != null) {
			cloneShip.OnCloneDeath -= HandlePlayerDeath;
			cloneShip.OnHatchFinished -= HandlePlayerSpawn;
		}
		
		PlayerGhost ghost = GetComponent<PlayerGhost>();
		if (ghost != null) {
			ghost.OnGhostAppearance -= HandleGhostAppearance;
		}
		
		if (playerInput != null) {
			playerInput.OnAction1IsPressed -= HandleAction1IsPressed;
			playerInput.OnAction1Released -= HandleAction1Released;
		}
		
		HandleBulletHit handleBulletHit = GetComponentInParent<HandleBulletHit>();
		if (handleBulletHit != null) {
			handleBulletHit.OnKnockback -= HandleKnockback; 
		}
		
		PauseManager pauseManager = Singleton<PauseManager>.Instance;
		if (pauseManager != null) {
			pauseManager.OnPause -= HandlePause;
			pauseManager.OnResume -= HandleResume;
		}
	}
	
	private void Update()
	{
        // When online, this component leaves the rigidbody alone.
        if (Singleton<GameData>.Instance.IsOnline) return;

		// Dirty fix for weird last-body thing
		if (!GetComponent<Renderer>().enabled || Singleton<PauseManager>.Instance.Paused) {
			// Both are zeroed while hidden or paused. HandleResume restores the velocity saved at
			// pause.
			rbody.velocity = Vector2.zero;
			velocity = Vector2.zero;
			return;
		}
		
		if (trackThrustTime) {
			timeThrusting += Time.deltaTime;
		}
		
		if (canMove) {
			ApplyThrust(Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Calculates the velocity of the ship given the game object's Up direction and the current velocity of the ship.
	/// </summary>
    private void ApplyThrust(float deltaTime)
	{
		// Rebuilt from zero every frame, so acceleration never carries over between frames.
		acceleration = Vector2.zero;

		// Add acceleration from player thrust, if the button is pressed
		if (isThrusting) {
			acceleration += UpdateAcceleration(transform.up);
		}

		// Welp, shoot. Also add acceleration based on sticky lines
		acceleration += UpdateSilentAcceleration(transform.up);
		
		// Do physics magic
		velocity = UpdateVelocity(velocity, acceleration, deltaTime);
        // The rigidbody gets this frame's speed before friction runs, so friction only shows in
        // the next frame.
        rbody.velocity = (Vector2) UpdatePosition(velocity, deltaTime);

        // Phys.ics magical friction. Shhh... You can't see it.
		velocity = ApplyFriction(velocity, deltaTime);
	}
	
	private void HandlePause()
	{
		rbody.velocity = Vector2.zero;
		// Cached because Update holds velocity at zero for as long as the game is paused.
		cachedVelocity = velocity;
		velocity = Vector2.zero;
	}
	
	private void HandleResume()
	{
		velocity = cachedVelocity;
		rbody.velocity = velocity;
	}
	
	private void HandleAction1IsPressed()
	{
		if (canMove) {
			Thrust();
			trackThrustTime = true;
		}
	}
	
	private void HandleAction1Released()
	{
		StopThrust();
		// Logged on every release, whether or not thrust was running, and this resets the timer.
		LogThrustTime();
	}
	
	private void HandlePlayerDeath()
	{
		StopThrust();
		// Also clears sticky line speed. canMove stays false until the spawn finishes, hatching
		// ends or a ghost appears.
		ForceStopThrust();
		velocity = Vector2.zero;
		rbody.velocity = velocity;
		adrenalineBoostSpeed = 0;
		if (GetComponent<PlayerData>() != null) {
			LogThrustTime();
		}
		canMove = false;
	}
	
	private void HandleFallCancelled()
	{
		if (isThrusting) {
			// Cleared first so that Thrust's early return is skipped and the start events fire
			// again.
			isThrusting = false;
			Thrust();
		}
	}
	
	private void HandlePlayerSpawn()
	{
		canMove = true;
	}
	
	// A timed-mode ghost may move but not fire (PlayerGhost), and keeps moving once revived
	private void HandleGhostAppearance(PlayerGhost ghost)
	{
		canMove = true;
	}
	
	private void HandleKnockback(Vector2 force)
	{
		StopThrust();
		// Replaces velocity rather than adding to it, so knockback discards the current motion.
		velocity = force;
		acceleration = Vector2.zero;	// Could wace here
	}
	
	/// <summary>
	/// Increments the time spent thrusting in the tracker and resets the current timing to 0.
	/// </summary>
	private void LogThrustTime()
	{	
		trackThrustTime = false;
		// Needs PlayerData on this object, since playerData is only fetched in Awake.
		Singleton<StatTracker>.Instance.AddValueToStat(playerData.PlayerID, "TimeThrusting", timeThrusting);
		timeThrusting = 0;
	}
	
	/// <summary>
	/// Performs behaviors that should occur when the player input has triggered the ship to thrust.
	/// </summary>
	public void Thrust()
	{
		// Repeat calls while thrusting do nothing, so the start events fire once per thrust.
		if (isThrusting) {
			return;
		}

		isThrusting = true;
		initiatedThrust = true;

		if (OnThrustStart != null) {
			OnThrustStart();
		}
		
		if (OnSpecificThrustStart != null) {
			OnSpecificThrustStart(transform.parent.gameObject);
		}
	}
	
	public void ForceThrust()
	{
		if (canMove && OnForcedThrustStart != null) {
			OnForcedThrustStart();
		}
	}
	
	/// <summary>
	/// Performs behaviors that should occur when the player input has triggered the end of thrusting.
	/// </summary>
	public void ForceStopThrust()
	{
		// Acceleration is left alone while input thrust is on, but silent thrust speed is always
		// zeroed.
		if (!isThrusting) {
			acceleration = Vector2.zero;
		}
		
		silentThrustSpeed = 0;
		
		if (OnForcedThrustStop != null) {
			OnForcedThrustStop();
		}
	}
	
	/// <summary>
	/// Performs behaviors that should occur when the player input has triggered the end of thrusting.
	/// </summary>
	public void StopThrust()
	{
		// Needs both flags. Thrust turned on only through the IsThrusting setter is not stopped
		// here.
		if (!isThrusting || !initiatedThrust) {
			return;
		}

		isThrusting = false;
		initiatedThrust = false;
		
		acceleration = Vector2.zero;

		if (OnThrustStop != null) {
			OnThrustStop();
		}
		
		if (OnSpecificThrustStop != null) {
			OnSpecificThrustStop(transform.parent.gameObject);
		}
	}
	
	/// <summary>
	/// Calculates the acceleration placed on the player's ship from the player input: thrust in the direction of the player's forward (Up) given
	/// the forward direction 'up'.
	/// </summary>
	/// <returns>The vector indicating the amount of acceleration being placed on the ship.</returns>
	/// <param name="up">This player game object's forward direction, or Up.</param>
	public Vector2 UpdateAcceleration(Vector3 up)
	{
		Vector2 acceleration = Vector2.zero;

		if (reverseThrust) {
			acceleration = up * -speed;
		} else {
			acceleration = up * speed;
		}

		return acceleration;
	}

	/// <summary>
	/// Calculates the silent acceleration placed on the player's ship by sticky lines: thrust in the direction of the sticky line forward given
	/// the forward direction 'up'.
	/// </summary>
	/// <returns>The vector indicating the amount of acceleration being placed on the ship.</returns>
	/// <param name="up">This player game object's forward direction, or Up.</param>
	public Vector2 UpdateSilentAcceleration(Vector3 up)
	{
        Vector2 acceleration = Vector2.zero;

		if (reverseThrust) {
			// Follows the same reverse rule as input thrust, scaled by stickyLineMod.
			acceleration = (Vector2) up * -(silentThrustSpeed * stickyLineMod);
		} else {
			acceleration = (Vector2) up * (silentThrustSpeed * stickyLineMod);
		}
		
		return acceleration;
	}
		
	/// <summary>
	/// Calculates the velocity of the ship given its current velocity, acceleration, and elapsed time. Factors in boost speed, too.
	/// </summary>
	/// <returns>The updated velocity of the ship.</returns>
	/// <param name="v">Velocity.</param>
	/// <param name="a">The acceleration.</param>
	/// <param name="time">The change in time since the last position update.</param>
	public Vector2 UpdateVelocity(Vector2 v, Vector2 a, float deltaTime)
	{
		v += a * deltaTime;
		// Boost always pushes along the ship's facing, whatever reverseThrust is set to.
		v += (Vector2) transform.up * adrenalineBoostSpeed * deltaTime;

		// Cap the speed if we're over-boosting
		if (adrenalineBoostSpeed > speed && v.magnitude > adrenalineBoostSpeed) {
			v = v.normalized * adrenalineBoostSpeed;
		}

		return v;
	}
	
	/// <summary>
	/// Calculates the new position of the player's ship given its current velocity, acceleration, and change in time.
	/// </summary>
	/// <returns>The updated position of the ship.</returns>
	/// <param name="velocity">Velocity.</param>
	/// <param name="a">The acceleration.</param>
	/// <param name="time">The change in time since the last position update.</param>
	public Vector3 UpdatePosition(Vector2 velocity, float deltaTime)
	{
		// Used as the rigidbody velocity, not a position. With stickyLineMod 0.5 the ship moves at
		// half its stored velocity, and the stored velocity is unchanged.
		return velocity * stickyLineMod;
	}

	/// <summary>
	/// Resets the other forces.
	/// </summary>
	public void ClearOtherForces()
	{
		otherForces = Vector2.zero;
	}
	
	/// <summary>
	/// Updates the other forces.
	/// </summary>
	/// <param name="force">Force.</param>
	public void AddOtherForce(Vector2 force)
	{
		otherForces += force;
	}
	
	/// <summary>
	/// Slows the player's ship down a bit. You wouldn't notice.
	/// </summary>
    public Vector2 ApplyFriction(Vector2 v, float deltaTime)
	{
        // The per-frame factors multiply to base^(total deltaTime), so decay does not depend on
        // frame rate. After one second, velocity is about 1.5% of its start; after half a second,
        // about 12.4%.
        v *= Mathf.Pow(0.015406381f, deltaTime);  // Damping factor per second.
        return v;
	}

	public void AddForce(Vector2 force)
	{
		velocity += force;
	}
	
	/// <summary>
	/// Disables the thruster for a short time. This is mostly used when the ship has fallen, so the player can't move while falling.
	/// </summary>
	public void DisableThruster(float duration) {
		// Stopping by name only affects coroutines started by name, as EnableThruster is below. A
		// new call restarts the wait, so an earlier, shorter timer cannot re-enable movement
		// early.
		StopCoroutine("EnableThruster");
		StopThrust();
		canMove = false;
		StartCoroutine("EnableThruster", duration);
	}
	
	/// <summary>
	/// Purposely waits a delay until enabling the thruster.
	/// </summary>
	public IEnumerator EnableThruster(float duration) {
		float elapsed = 0;
		while (elapsed < duration) {
			// Yields before checking time, so even a zero duration keeps movement off for one
			// frame.
			yield return null;
			elapsed += Time.deltaTime;
		}
		
		canMove = true;
	}
	
	/// <summary>
	/// Gets or sets the velocity vector of the ship
	/// </summary>
	/// <value>The velocity.</value>
	public Vector2 Velocity
	{
		get {
			return this.velocity;
		}
		set {
			this.velocity = value;
		}
	}

	/// <summary>
	/// Gets or sets the acceleration vector of the ship
	/// </summary>
	/// <value>The accleration.</value>
	public Vector2 Accleration
	{
		get {
			return this.acceleration;
		}
		set {
			this.acceleration = value;
		}
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether the ship is thrusting.
	/// </summary>
	/// <value><c>true</c> if is thrusting; otherwise, <c>false</c>.</value>
	public bool IsThrusting 
	{
		get { return this.isThrusting; }
		set { this.isThrusting = value; }
	}
	
	/// <summary>
	/// Gets or sets the silent thrust speed. This is the amount of acceleration the ship experiences from sticky lines
	/// </summary>
	/// <value>The silent thrust speed.</value>
	public float SilentThrustSpeed
	{
		get { return silentThrustSpeed; }
		set 
		{
			silentThrustSpeed = value;
			
			// Trigger an event to denote that the silent thrust speed changed.
			if (OnSilentThrustSpeedChanged != null) {
				OnSilentThrustSpeedChanged();
			}
		}
	}
	
	/// <summary>
	/// Gets the total thrust speed in any given direction, combining the base acceleration with the accleration placed by 
	/// sticky lines.
	/// </summary>
	/// <value>The total speed.</value>
	public float TotalSpeed 
	{
		// The sum of base and sticky line speed, without stickyLineMod applied.
		get { return speed + silentThrustSpeed; }
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether the player thruster is reversed. This happens during the Tutorial.
	/// </summary>
	/// <value><c>true</c> if reverse thrust; otherwise, <c>false</c>.</value>
	public bool ReverseThrust 
	{
		get { return this.reverseThrust; }
		set { this.reverseThrust = value; }
	}
	
	private IEnumerator DegradeAdrenalineBoost() {
		float originalBoost = adrenalineBoostSpeed;
		float elapsed = 0.0f;
		while (elapsed < adrenalineBoostDegradeTime) {
			yield return null;
			elapsed += Time.deltaTime;
		}
		adrenalineBoostSpeed = 0;
		
		if (OnBoostStop != null) {
			OnBoostStop();
		}
	}

	public float AdrenalineBoostSpeed {
		get { return this.adrenalineBoostSpeed; }
		set {
			// OnBoostStart fires only when rising from no boost. Each set restarts the degrade
			// timer from zero.
			if (OnBoostStart != null && adrenalineBoostSpeed == 0) {
				OnBoostStart();
			}
			
			StopCoroutine("DegradeAdrenalineBoost");
			adrenalineBoostSpeed = value;
			StartCoroutine("DegradeAdrenalineBoost");
		}
	}
	public void EnterStickyLine(StickyLineDot dot)
	{
		// Start decreasing
		if (numStickyLines++ == 0) {
			StopCoroutine("ResetStickyLineMod");
			StartCoroutine("DecreaseStickyLineMod");
		}
		dot.OnDisconnect += HandleStickyLineDisconnect;
		stickyLineDots.Add(dot);
	}
	
	public void ExitStickyLine(StickyLineDot dot)
	{
		// Start increasing
		dot.OnDisconnect -= HandleStickyLineDisconnect;
		stickyLineDots.Remove(dot);
		if (--numStickyLines == 0) {
			StopCoroutine("DecreaseStickyLineMod");
			// Leaving the last line jumps the multiplier to increasedStickyLineMod, then eases it
			// back to originalStickyLineMod.
			stickyLineMod = increasedStickyLineMod;
			StartCoroutine("ResetStickyLineMod");
		}
	}
	
	public void HandleStickyLineDisconnect(StickyLineDot dot)
	{
		ExitStickyLine(dot);
	}
	
	public void ResetStickyLine()
	{
		// Unsubscribing every dot means a later disconnect cannot call ExitStickyLine after the
		// count is reset.
		numStickyLines = 0;
		foreach (StickyLineDot stickyDot in stickyLineDots) {
			stickyDot.OnDisconnect -= HandleStickyLineDisconnect;
		}
		stickyLineDots.Clear();
		StopCoroutine("DecreaseStickyLineMod");
		StopCoroutine("ResetStickyLineMod");
		stickyLineMod = originalStickyLineMod;
	}
	
	private IEnumerator DecreaseStickyLineMod()
	{
		float temp = stickyLineMod;
		// targetMod holds the distance to travel, not the end value. From 1 with decreased 0.5 it
		// is 0.5, easing 1 to 0.5. From 3 it is 2.5, easing 3 to 0.5.
		float targetMod = stickyLineMod - decreasedStickyLineMod;
		
		float elapsed = 0;
		while (elapsed < stickyLineModDecreaseDelay) {
			float fraction = elapsed /stickyLineModDecreaseDelay;
			stickyLineMod = temp - fraction * targetMod;
			
			yield return null;
			elapsed += Time.deltaTime;
		}
		stickyLineMod = decreasedStickyLineMod;
	}
	
	private IEnumerator ResetStickyLineMod()
	{
		float temp = stickyLineMod;
		float targetMod = stickyLineMod - originalStickyLineMod;
		
		float elapsed = 0;
		// Runs a fixed 0.66 s, independent of stickyLineModDecreaseDelay. From 3 with original 1,
		// it eases 3 down to 1.
		while (elapsed < 0.66f) {
			float fraction = elapsed / 0.66f;
			stickyLineMod = temp - fraction * targetMod;
			
			yield return null;
			elapsed += Time.deltaTime;
		}
		stickyLineMod = originalStickyLineMod;
	}
}
