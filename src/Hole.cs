/*
 * Runs one hole through a spawn, shrink and collapse cycle. Spawn starts the TransitionManager
 * enter transition, and FinishSpawn marks the hole active when that transition completes. While
 * the hole is active and not expanding, Update shrinks the void, indicator and collider scales
 * until the indicators reach 0.4. Collapse then plays the exit transition, and FinishCollapse
 * deactivates and resets the object. Push and Expand grow the void through Scale tweens chained by
 * OnScaleFinish callbacks, while AddForce, Velocity and SpeedMod move it, and the current game
 * mode's round start and round over events also call Collapse.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Audio;

public class Hole : MonoBehaviour {
	private ManageGameState gameState;
	private TransitionManager transition;
	private tk2dSprite innerVoid;
	private Scale outerVoidScale;
	private Scale innerVoidScale;
	private Scale indicatorsScale;
	private Scale collisionScale;
	private bool isCollapsing = false;
	/// <summary>
	/// Stays true from Expand until the indicator tween finishes, pausing the per-frame shrink in
	/// the meantime.
	/// </summary>
	private bool isExpanding = false;
	/// <summary>
	/// True only between FinishSpawn and the next Collapse; it gates the shrink in Update and the
	/// collider shutdown in FixedUpdate.
	/// </summary>
	private bool isActive = false;
	private Vector3 origScale = Vector3.zero;

	[SerializeField]
	private float gravityPull = 100.0f;
	[SerializeField]
	private Color inactiveColor = new Color();
	[SerializeField]
	private Color activeColor = new Color();
	[SerializeField]
	private AudioMixerGroup mixerGroup;
	private ChangeColor colorScript;

	private GameObject targetHole = null;
	private bool willAbsorbTargetHole = false;
	private Vector2 velocity = Vector2.zero;
	private Vector2 acceleration = Vector2.zero;
	private float speedMod = 1.0f;
	private float expandRate;
	private Transform spawnPoint;

	private GameObject hitBy = null;

	public bool wasBanked = false;
	private Rigidbody2D rbody;

	[SerializeField]
	private AudioClip[] spawnStartClips;
	[SerializeField]
	private AudioClip[] spawnFinishClips;
	[SerializeField]
	private AudioClip[] growthClips;
	[SerializeField]
	private AudioClip quietImpactClip;
	[SerializeField]
	private AudioClip impactClip;
	[SerializeField]
	private AudioClip collapseClip;
	
	private AudioSource audioSource;
	private AudioSource finishSpawnSource;
	private AudioSource impactAudioSource;

	/// <summary>
	/// Children are found by name, so OuterVoid, InnerVoid, HoleCollision, HoleIndicators and
	/// SpawnPoint must exist; without a Game object, gameState stays null and the hole never
	/// subscribes to round events.
	/// </summary>
	void Awake () {
		GameObject game = GameObject.Find("Game");
		if (game != null) {
			gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}

		transition = GetComponent<TransitionManager>();
		outerVoidScale = transform.FindChild("OuterVoid").GetComponent<Scale>();
		innerVoid = transform.FindChild("InnerVoid").GetComponent<tk2dSprite>();
		innerVoidScale = innerVoid.GetComponent<Scale>();
		collisionScale = transform.FindChild("HoleCollision").GetComponent<Scale>();
		indicatorsScale = transform.FindChild("HoleIndicators").GetComponent<Scale>();
		spawnPoint = transform.FindChild ("SpawnPoint");

		origScale = transform.localScale;
		// Push divides this by the root scale, so with the root at its original scale each push
		// grows the void by 1.33.
		expandRate = 1.33f * origScale.x;

		colorScript = innerVoid.GetComponent<ChangeColor>();
		innerVoid.color = inactiveColor;

		// audioSource carries the spawn, growth, impact and collapse clips, so each new clip cuts
		// off the last; the spawn finish clip has its own source so its delayed play survives.
		audioSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, false);
		audioSource.outputAudioMixerGroup = mixerGroup;
		finishSpawnSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, false);
		finishSpawnSource.outputAudioMixerGroup = mixerGroup;
		impactAudioSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, false);
		impactAudioSource.outputAudioMixerGroup = mixerGroup;
		rbody = GetComponentInChildren<Rigidbody2D>();
	}

	void Start() {
		// Runs after Awake set the inactive colour; the active colour becomes the target that
		// QueueColorChange switches on with Activate.
		colorScript.TargetColor = activeColor;
	}

	/// <summary>
	/// Handlers attach to the mode that is current now, RefreshEventSubscriptions moves them on
	/// mode changes, and OnDisable removes them, including when FinishCollapse switches the object
	/// off.
	/// </summary>
	void OnEnable ()
	{
		if (gameState != null)
		{
			gameState.OnGameModeChanged += RefreshEventSubscriptions;
			if (gameState.CurrentGameMode != null)
			{
				gameState.CurrentGameMode.OnRoundStart += Collapse;
				gameState.CurrentGameMode.OnRoundOver += Collapse;
			}
		}
	}

	void OnDisable ()
	{
		if (gameState != null)
		{
			gameState.OnGameModeChanged -= RefreshEventSubscriptions;
			if (gameState.CurrentGameMode != null)
			{
				gameState.CurrentGameMode.OnRoundStart -= Collapse;
				gameState.CurrentGameMode.OnRoundOver -= Collapse;
			}
		}
	}

	private void RefreshEventSubscriptions ()
	{
		if (gameState.PrevMode != null)
		{
			gameState.PrevMode.OnRoundStart -= Collapse;
			gameState.PrevMode.OnRoundOver -= Collapse;
		}

		if (gameState.CurrentGameMode != null)
		{
			gameState.CurrentGameMode.OnRoundStart += Collapse;
			gameState.CurrentGameMode.OnRoundOver += Collapse;
		}
	}

	/// <summary>
	/// Clears any pending merge and leaves isActive false until the enter transition's OnComplete
	/// calls FinishSpawn; the spawn finish clip plays 0.5 seconds later.
	/// </summary>
	public void Spawn() {
		willAbsorbTargetHole = false;
		targetHole = null;
		GetComponentInChildren<CircleCollider2D>().enabled = true;
		isActive = false;

		transition.OnComplete += FinishSpawn;
		transition.StartEnter();

		StartCoroutine("QueueColorChange");

		audioSource.clip = Singleton<AudioHelper>.Instance.SelectRandomAudioClip(spawnStartClips);
		audioSource.Play();
		finishSpawnSource.clip = Singleton<AudioHelper>.Instance.SelectRandomAudioClip(spawnFinishClips);
		finishSpawnSource.PlayDelayed(0.5f);

		// Update shrank the collider scale during the previous life, so it is restored here.
		collisionScale.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Elapsed time is scaled frame time, so a lower Time.timeScale delays the 0.7 second wait
	/// before the colour script is activated.
	/// </summary>
	IEnumerator QueueColorChange() {
		float elapsed = 0.0f;
		while (elapsed < 0.7f) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		colorScript.Activate();
	}

	void FinishSpawn() {
		// Removing itself keeps later transitions, such as the exit in Collapse, from calling this
		// again.
		transition.OnComplete -= FinishSpawn;
		GetComponentInChildren<CircleCollider2D>().enabled = true;
		spawnPoint.localScale = new Vector3(0, 0, spawnPoint.localScale.z);
		isActive = true;
	}

	void FinishCollapse() {
		// FinishCollapse never leaves OnComplete, so this guard turns calls from later transitions
		// into no-ops; deactivating the object also runs OnDisable.
		if (isCollapsing) {
			isCollapsing = false;
			transform.localScale = origScale;
			gameObject.SetActive(false);
			innerVoid.color = inactiveColor;
			velocity = Vector2.zero;
			acceleration = Vector2.zero;
			speedMod = 1.0f;
		}
	}

	void Update() {

		if (Singleton<PauseManager>.Instance.Paused) {
			return;
		}

		if (isActive && !isExpanding)
		{
			// Outer, inner and indicator scales each lose 0.2 per second on x and y, and the
			// collider copies the inner scale. Indicators starting at 1.0 reach 0.4 after 3
			// seconds; Collapse then clears isActive, so it fires once.
			outerVoidScale.transform.localScale = outerVoidScale.transform.localScale - new Vector3(0.2f * Time.deltaTime, 0.2f * Time.deltaTime, 0); 
			Transform colliderTransform = collisionScale.transform;
			Vector3 curVoidScale = innerVoidScale.transform.localScale - new Vector3(0.2f * Time.deltaTime, 0.2f * Time.deltaTime, 0); 
			innerVoidScale.transform.localScale = curVoidScale;
			colliderTransform.localScale = curVoidScale;
			indicatorsScale.transform.localScale = indicatorsScale.transform.localScale - new Vector3(0.2f * Time.deltaTime, 0.2f * Time.deltaTime, 0); 
			collisionScale.transform.localScale = innerVoidScale.transform.localScale;

			Vector3 vScale = indicatorsScale.transform.localScale;
			if (vScale.x <= 0.4f || indicatorsScale.transform.localScale.y <= 0.4f)
			{
				Collapse();
			}
		}

		// AddForce totals accumulate between frames, are integrated once here and then cleared, so
		// a single call acts for one frame.
		velocity += acceleration * Time.deltaTime;
		acceleration = Vector2.zero;

		if (velocity != Vector2.zero) {
			rbody.velocity = velocity;
			transform.localPosition = transform.localPosition + new Vector3(velocity.x * Time.deltaTime, velocity.y * Time.deltaTime, 0) * speedMod;
			// Damping multiplies velocity by the constant raised to the elapsed seconds, giving
			// the same decay per second at any frame rate. A speedMod above 1 drains by one per
			// second, so 1.5 returns to 1 after 0.5 seconds; below 1, neither damping nor recovery
			// happens.
			if (speedMod >= 1.0f) {
				velocity *= Mathf.Pow(0.015406381f, Time.deltaTime);
				if (speedMod > 1.0f) {
					speedMod -= Time.deltaTime;
					if (speedMod < 1.0f) {
						speedMod = 1.0f;
					}
				}
			}

			// Under 5 units per second the hole stops, and this block is skipped until a push or
			// force arrives.
			if (Mathf.Abs(velocity.magnitude) <= 5.0f) {
				velocity = Vector2.zero;
			}
		}
	}

	public void FixedUpdate() {
		// While the hole is spawning or collapsing with its collider on, each physics step starts
		// a coroutine that turns the collider off after 0.032 seconds of scaled time.
		if (!isActive && GetComponentInChildren<CircleCollider2D>().enabled) {
			StartCoroutine("DisableColliderTemporarily");
		}
	}

	IEnumerator DisableColliderTemporarily() {
		float elapsed = 0.0f;
		while (elapsed < 0.032f) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		GetComponentInChildren<CircleCollider2D>().enabled = false;
	}

	public void Push(Vector2 hitVector) {
		// The kick scales with root scale over original scale: it is hitVector times 1960 at the
		// original size and 3920 at twice that size.
		Expand(expandRate / transform.localScale.x);
		velocity += hitVector * (1960.0f / (origScale.x / transform.localScale.x));
	}

	void Merge() {
		// When absorbing, the hole grows by 1 plus half the target's VoidScale over its own, so a
		// target of 0.5 against 1.0 gives 1.25; targetHole must then carry a Hole component.
		if (willAbsorbTargetHole) {
			float heightRatio = targetHole.GetComponent<Hole>().VoidScale / VoidScale * 0.5f;
			Expand(1.0f + heightRatio);
		} else {
			Collapse();
		}

		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		targetHole = null;
		willAbsorbTargetHole = false;
	}

	/// <summary>
	/// Starts the indicator tween that Expand and Shrink only configure, then unsubscribes so it
	/// fires once per call.
	/// </summary>
	public void OnOuterVoidScaleFinish() {
		indicatorsScale.Activate();
		outerVoidScale.OnScaleFinish -= OnOuterVoidScaleFinish;
	}

	public void OnIndicatorVoidScaleFinish() {
		indicatorsScale.OnScaleFinish -= OnIndicatorVoidScaleFinish;

		// Clearing isExpanding ends the chain and lets the shrink in Update resume.
		isExpanding = false;
	}

	/// <summary>
	/// Running tweens are stopped and retargeted from the current scales, so pushes compound: a
	/// factor of 1.33 on an inner scale of 0.6 targets 0.798. Indicators aim at the inner scale
	/// times the factor and start only in OnOuterVoidScaleFinish.
	/// </summary>
	public void Expand(float growthPercentage) {
		outerVoidScale.Deactivate();
		innerVoidScale.Deactivate();

		outerVoidScale.easeType = Interpolate.EaseType.EaseInOutBack;
		outerVoidScale.duration = 0.33f;
		outerVoidScale.TargetScale = outerVoidScale.transform.localScale * growthPercentage;

		innerVoidScale.easeType = Interpolate.EaseType.EaseInOutBack;
		innerVoidScale.duration = 0.33f;
		innerVoidScale.TargetScale = innerVoidScale.transform.localScale * growthPercentage;

		indicatorsScale.duration = 0.66f;
		indicatorsScale.TargetScale = innerVoidScale.transform.localScale * growthPercentage;

		outerVoidScale.Activate();
		innerVoidScale.Activate();

		outerVoidScale.OnScaleFinish += OnOuterVoidScaleFinish;
		indicatorsScale.OnScaleFinish += OnIndicatorVoidScaleFinish;

		isExpanding = true;

		audioSource.clip = Singleton<AudioHelper>.Instance.SelectRandomAudioClip(growthClips);
		audioSource.Play();
	}

	public void Shrink(float shrinkPercentage) {
		// Pending callbacks are removed first so re-adding them below cannot register them twice;
		// isExpanding is cleared at once, so the per-frame shrink keeps running during this tween.
		if (isExpanding) {
			outerVoidScale.OnScaleFinish -= OnOuterVoidScaleFinish;
			indicatorsScale.OnScaleFinish -= OnIndicatorVoidScaleFinish;

			outerVoidScale.Deactivate();
			innerVoidScale.Deactivate();
		}

		outerVoidScale.easeType = Interpolate.EaseType.EaseInOutBack;
		outerVoidScale.duration = 0.33f;
		outerVoidScale.TargetScale = outerVoidScale.transform.localScale * shrinkPercentage;
		
		innerVoidScale.easeType = Interpolate.EaseType.EaseInOutBack;
		innerVoidScale.duration = 0.33f;
		innerVoidScale.TargetScale = innerVoidScale.transform.localScale * shrinkPercentage;
		
		indicatorsScale.duration = 0.66f;
		indicatorsScale.TargetScale = innerVoidScale.transform.localScale * shrinkPercentage;
		
		outerVoidScale.Activate();
		innerVoidScale.Activate();
		
		outerVoidScale.OnScaleFinish += OnOuterVoidScaleFinish;
		indicatorsScale.OnScaleFinish += OnIndicatorVoidScaleFinish;

		isExpanding = false;

		audioSource.clip = impactClip;
		audioSource.Play();
	}

	public void Collapse() {
		// The collider goes off immediately, and FinishCollapse runs when the exit transition
		// completes.
		GetComponentInChildren<CircleCollider2D>().enabled = false;

		transition.OnComplete += FinishCollapse;
		transition.StartExit();

		isCollapsing = true;
		isActive = false;

		audioSource.clip = collapseClip;
		audioSource.Play();
	}

	public void AddForce(Vector2 force) {
		acceleration += force;
	}

	public float GravityPull {
		get { return gravityPull; }
		set { gravityPull = value; }
	}

	IEnumerator ExpireHitBy() {
		float elapsed = 0.0f;
		while (elapsed < 0.33f) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		hitBy = null;
	}

	public GameObject TargetHole {
		set { targetHole = value; }
	}

	public bool WillAbsorbTargetHole {
		set { willAbsorbTargetHole = value; }
	}

	public float VoidScale {
		get { return outerVoidScale.transform.localScale.x; }
	}

	public Vector2 Velocity {
		get { return velocity; }
		set { velocity = value; }
	}

	public bool IsActive {
		get { return isActive; }
	}

	/// <summary>
	/// Each assignment starts its own 0.33 second timer, after which hitBy is cleared.
	/// </summary>
	public GameObject HitBy {
		get { return hitBy; }
		set {
			hitBy = value;
			StartCoroutine("ExpireHitBy");
		}
	}

	public float SpeedMod {
		set { speedMod = value; }
	}
}
