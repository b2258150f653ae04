/*
 * Drives a roaming enemy through a state machine of sleeping, searching, hunting, following a
 * bullet, being hit, being angry and returning to its bed. Player shots wake it and redirect its
 * search point, a sight component reports the closest visible player or bullet to chase, and hits
 * start pause-aware coroutines that escalate to anger and later cool down into sleep. Update reads
 * the shared state each frame to steer the rigidbody with accelerated, friction-damped velocity
 * and to spin the spike layers. Round-over events from the current game mode send it back to its
 * bed, where it stops and sleeps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Betty : MonoBehaviour {
  [SerializeField]
  private Transform outerSpikes;
  [SerializeField]
  private Transform angrySpikes;
  [SerializeField]
  private Scale eyebrow;
  [SerializeField]
  private Scale eyelid;
  [SerializeField]
  private Vector2 bettysBed = Vector2.zero;
  [SerializeField]
  private float scaleTime = 0.16f;
  private ScaleYoyo angrySpikeAnim;
  [SerializeField]
  private float angerDelay = 0.66f;
  [SerializeField]
  private float cooldownDelay = 3f;
  [SerializeField]
  private Vector2 hitScale = Vector2.zero;
  /// <summary>
  /// Used only by ScaleToDefault; the pop animation in StartPop and FinishPop sets its own scales.
  /// </summary>
  private readonly Vector2 ShrinkScale = new Vector2(0.66f, 0.66f);
  private readonly Vector2 DefaultScale = new Vector2(1f, 1f);
  [SerializeField]
  private AudioClip hitSFX;
  [SerializeField]
  private Transform searchPoint;
  [SerializeField]
  private float defaultSpeed = 750f;
  [SerializeField]
  private float speedIncrement = 50f;
  private float currentSpeed;
  [SerializeField]
  private float maxSpeed = 1500f;
  [SerializeField]
  private float angrySpeed = 1800f;
  [SerializeField]
  private Transform membraneSpikes;
  [SerializeField]
  private float outerRotationSpeed = 180f;
  [SerializeField]
  private float angryRotationSpeed = 180f;
  private GroupYoyo membraneSpikeAnim;
  [SerializeField]
  private Transform innerLayer;
  [SerializeField]
  private Transform membrane;
  [SerializeField]
  private TransitionManager teeth;
  [SerializeField]
  private MorphIcon morphIcon;
  [SerializeField]
  private string[] iconSprites;
  [SerializeField]
  private Color[] primaryTargetColors;
  [SerializeField]
  private Color[] secondaryTargetColors;
  [SerializeField]
  private DrawLineToTarget trackingLine;
  [SerializeField]
  private ChangeLineColor lineColor;
  [SerializeField]
  private ManageGameState gameState;
  private GameObject target;
  [SerializeField]
  private Transform[] players;
  [SerializeField]
  private float searchRadius = 900f;
  [SerializeField]
  private float minDegreeVariance = 22.5f;
  [SerializeField]
  private float maxDegreeVariance = 45f;
  [SerializeField]
  private float angryPulseDelay = 0.31f;
  [SerializeField]
  private Color primaryIdleColor = Color.white;
  [SerializeField]
  private Color secondaryIdleColor = Color.white;
  private float speed;
  private Rigidbody2D rbody;
  /// <summary>
  /// Stored separately from rbody.velocity so pausing, hits and bullet-following can zero the body
  /// while HandleResume restores the stored value.
  /// </summary>
  private Vector2 velocity = Vector2.zero;
  private Vector2 acceleration = Vector2.zero;
  private const float TimeMod = 0.016566f;
  /// <summary>
  /// Per-second decay factor applied as Friction^deltaTime, so damping does not depend on frame
  /// rate; at 60 fps each frame keeps about 93.3% of the velocity.
  /// </summary>
  private const float Friction = 0.015406381f;
  private State state;
  private Scale scaleScript;
  /// <summary>
  /// Body parts tinted with the primary colour: inner layer, eyebrow and eyelid.
  /// </summary>
  private List<ChangeColor> primaryColorScripts;
  /// <summary>
  /// Body parts tinted with the secondary colour: membrane, morph icon, and every ChangeColor under
  /// the membrane spikes and the teeth.
  /// </summary>
  private List<ChangeColor> secondaryColorScripts;
  private BettySight sight;
  [SerializeField]
  private UnityEngine.Audio.AudioMixerGroup mixerGroup;
  private AudioSource hitSource;

  private void Awake() {
    angrySpikeAnim = angrySpikes.GetComponent<ScaleYoyo>();
    membraneSpikeAnim = membraneSpikes.GetComponent<GroupYoyo>();
    scaleScript = GetComponentInChildren<Scale>();
    rbody = GetComponent<Rigidbody2D>();
    primaryColorScripts = new List<ChangeColor>();
    primaryColorScripts.Add(innerLayer.GetComponent<ChangeColor>());
    primaryColorScripts.Add(eyebrow.GetComponent<ChangeColor>());
    primaryColorScripts.Add(eyelid.GetComponent<ChangeColor>());
    secondaryColorScripts = new List<ChangeColor>();
    secondaryColorScripts.Add(membrane.GetComponent<ChangeColor>());
    secondaryColorScripts.Add(morphIcon.GetComponent<ChangeColor>());
    ChangeColor[] tempScripts = membraneSpikeAnim.GetComponentsInChildren<ChangeColor>();
    for(int i = 0; i < tempScripts.Length; i++) {
      secondaryColorScripts.Add(tempScripts[i]);
    }
    tempScripts = teeth.GetComponentsInChildren<ChangeColor>();
    for(int i = 0; i < tempScripts.Length; i++) {
      secondaryColorScripts.Add(tempScripts[i]);
    }
    sight = morphIcon.GetComponent<BettySight>();
    // The hit sound gets its own AudioSource routed through the serialized mixer group.
    hitSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1f, false);
    hitSource.outputAudioMixerGroup = mixerGroup;
  }

  private void OnEnable() {
    // Every enable starts asleep, so the first shot is needed to wake it.
    state = State.Sleeping;
    for(int i = 0; i < players.Length; i++) { 
      if(players[i].gameObject.activeInHierarchy) {
        // TryToFindBullet is subscribed before Wake, so on the first shot it runs while still
        // Sleeping and does nothing, then Wake switches to Searching; later shots while Searching
        // redirect the search point.
        players[i].GetComponentInChildren<ShootBullet>().OnShotInitiated += TryToFindBullet;
        players[i].GetComponentInChildren<ShootBullet>().OnShotInitiated += Wake;
        players[i].GetComponentInChildren<ShootBullet>().OnBulletSpawn += HandleBulletSpawn;
        players[i].GetComponentInChildren<PlayerDeath>().OnPlayerDeath += CheckForTargetDeath;
      }
    }
    gameState.OnGameModeChanged += RefreshEventSubscriptions;
    // Called once directly so the mode already active at enable gets its round-over handlers, not
    // only later mode changes.
    RefreshEventSubscriptions();
    sight.OnNewClosestVisiblePlayer += HandleNewTarget;
    Singleton<PauseManager>.Instance.OnPause += HandlePause;
    Singleton<PauseManager>.Instance.OnResume += HandleResume;
  }

  private void TryToFindBullet(int playerId) {
    if(state == State.Searching) {
      RefreshMoveTarget(players[playerId]);
    }
  }

  private void HandleBulletSpawn(Bullet b) {
    if(b.OriginalPlayer == target && state == State.Hunting) {
      FollowBullet(b);
      currentSpeed += speedIncrement;
      speed = currentSpeed;
    }
    sight.AddTarget(b.transform);
    b.OnSpecificBulletDestroyed += HandleBulletDestroyed;
  }

  private void OnDisable() {
    for(int i = 0; i < players.Length; i++) {
      if(players[i].gameObject.activeInHierarchy) {
        players[i].GetComponentInChildren<ShootBullet>().OnShotInitiated -= Wake;
        players[i].GetComponentInChildren<ShootBullet>().OnShotInitiated -= TryToFindBullet;
        players[i].GetComponentInChildren<ShootBullet>().OnBulletSpawn -= HandleBulletSpawn;
        players[i].GetComponentInChildren<PlayerDeath>().OnPlayerDeath -= CheckForTargetDeath;
      }
    }
    state = State.None;
    gameState.OnGameModeChanged -= RefreshEventSubscriptions;
    sight.OnNewClosestVisiblePlayer -= HandleNewTarget;
    // Pause handlers are removed only when a PauseManager instance still exists.
    if(Singleton<PauseManager>.Instance != null) {
      Singleton<PauseManager>.Instance.OnPause -= HandlePause;
      Singleton<PauseManager>.Instance.OnResume -= HandleResume;
    }
    // Disabling parks the enemy at its bed position, keeping the current z.
    transform.position = new Vector3(bettysBed.x, bettysBed.y, transform.position.z);
    target = null;
  }

  private void RefreshEventSubscriptions() {
    // Moves the GoToBed handlers from the previous game mode to the current one so only the active
    // mode can send the enemy to bed.
    if(gameState.PrevMode != null) {
      gameState.PrevMode.OnRoundOver -= GoToBed;
      gameState.PrevMode.OnEarlyMatchEnding -= GoToBed;
    }
    if(gameState.CurrentGameMode != null) {
      gameState.CurrentGameMode.OnRoundOver += GoToBed;
      gameState.CurrentGameMode.OnEarlyMatchEnding += GoToBed;
    }
  }

  // Use this for initialization
  void Start() {
    // currentSpeed grows with each bullet followed and each target switch while hunting; GoToBed
    // resets it to defaultSpeed.
    currentSpeed = defaultSpeed;
    lineColor.SetLineColor(secondaryIdleColor);
  }

  private IEnumerator QueueAngryPulse() {
    float elapsed = 0;
    // The inner loop holds while paused so paused time is never added to elapsed;
    // QueueAngerIncrease, QueueMembraneSpikesDeactivation, QueueAnger and CoolDown use the same
    // pattern.
    while(elapsed < angryPulseDelay) {
      while(Singleton<PauseManager>.Instance.Paused) {
        yield return null;
      }
      yield return null;
      elapsed += Time.deltaTime;
    }
    StartAngryPulse();
  }

  /// <summary>
  /// Subscribed to the eyebrow's scale finish in Hit, so anger starts once the eyebrow animation
  /// from QueueAnger completes; it unsubscribes itself so it fires once per hit.
  /// </summary>
  private void BecomeAngry() {
    eyebrow.OnScaleFinish -= BecomeAngry;
    speed = angrySpeed;
    state = State.Angry;
    trackingLine.Hide();
    // Started by name so CheckForTargetDeath can stop it with StopCoroutine("QueueAngryPulse").
    StartCoroutine("QueueAngryPulse");
  }

  private void HandleNewTarget(Transform t) {
    // The sight reports either bullets or players; bullets are told apart by their tag.
    if(t.gameObject.CompareTag("Bullet")) {
      FollowBullet(t.GetComponent<Bullet>());
    }
    else {
      SwitchTarget(t);
    }
  }

  /// <summary>
  /// Used when hit while already angry: after 0.24 s of unpaused time speed rises by 10%, e.g. 1800
  /// becomes 1980, and a fresh CoolDown starts.
  /// </summary>
  private IEnumerator QueueAngerIncrease() {
    float elapsed = 0f;
    while(elapsed < 0.24f) {
      while(Singleton<PauseManager>.Instance.Paused) {
        yield return null;
      }
      yield return null;
      elapsed += Time.deltaTime;
    }
    IncreaseAnger();
  }

  private void IncreaseAnger() {
    speed *= 1.1f;
    state = State.Angry;
    StartCoroutine("CoolDown");
  }

  private void ScaleToDefault() {
    scaleScript.duration = scaleTime;
    scaleScript.TargetScale = DefaultScale;
    scaleScript.Activate();
  }

  private void StartAngryPulse() {
    angrySpikeAnim.Activate();
    membraneSpikeAnim.Activate();
  }

  private void EndAngryPulse() {
    membraneSpikeAnim.Deactivate();
    teeth.StartExit();
    StartCoroutine("QueueMembraneSpikesDeactivation");
  }

  private IEnumerator QueueMembraneSpikesDeactivation() {
    float elapsed = 0f;
    while(elapsed < 0.33f) {
      while(Singleton<PauseManager>.Instance.Paused) {
        yield return null;
      }
      yield return null;
      elapsed += Time.deltaTime;
    }
    angrySpikeAnim.Deactivate();
  }

  private enum State {
    None,
    Sleeping,
    Searching,
    Hunting,
    FollowingBullet,
    Hit,
    Angry,
    GoingToBed
  }

  // Update is called once per frame
  void Update() {
    if(Singleton<PauseManager>.Instance.Paused) {
      return;
    }
    // Sleeping, Searching and None fall through to default and leave the body unmoved.
    switch(state) {
      case State.Hunting:
        UpdatePosition();
        UpdateRotation();
        break;
      // Hit zeroed the velocity, so the enemy stays still until anger sets the state to Angry.
      case State.Hit:
        break;
      case State.Angry:
        UpdatePosition();
        UpdateRotation();
        break;
      case State.GoingToBed:
        UpdatePosition();
        UpdateRotation();
        // Update sets Sleeping before calling GoToSleep because GoToSleep returns early while the
        // state is GoingToBed.
        if((bettysBed - (Vector2)transform.position).magnitude <= 5f) {
          velocity = Vector2.zero;
          acceleration = Vector2.zero;
          rbody.velocity = velocity;
          state = State.Sleeping;
          GoToSleep();
        }
        break;
      case State.FollowingBullet:
        // Only the rigidbody is zeroed; the stored velocity is kept and used again once hunting
        // resumes.
        rbody.velocity = Vector2.zero;
        break;
      default: break;
    }
  }

  /// <summary>
  /// Accelerates toward the target, or toward the bed when there is no target, at speed units per
  /// second squared, then damps the stored velocity by Friction. With speed 750 at 60 fps, velocity
  /// settles near 175 units per second, where the frame's added 12.5 balances the decay.
  /// </summary>
  private void UpdatePosition() {
    // Translation
    Vector2 pos = new Vector2(transform.position.x, transform.position.y);
    Vector2 targetPos = Vector2.zero;
    if(target != null) {
      targetPos = new Vector2(target.transform.position.x, target.transform.position.y);
    }
    else {
      targetPos = bettysBed;
    }
    // When the enemy is already at the target position, normalized gives a zero vector, so no
    // acceleration is added.
    Vector2 direction = targetPos - pos;
    Vector2 normalizedDirection = direction.normalized;
    acceleration = normalizedDirection * speed;
    velocity += acceleration * Time.deltaTime;
    rbody.velocity = velocity;

    // Damping is applied after assigning rbody.velocity, so it affects the next frame's velocity.
    velocity *= Mathf.Pow(Friction, Time.deltaTime);
  }

  private void UpdateRotation() {
    // Angry uses angryRotationSpeed; every other moving state uses outerRotationSpeed, in degrees
    // per second.
    float rotationRate = outerRotationSpeed;
    switch(state) {
      case State.Angry: {
        rotationRate = angryRotationSpeed;
        break;
      }
    }
    outerSpikes.Rotate(new Vector3(0f, 0f, rotationRate * Time.deltaTime));
    angrySpikes.Rotate(new Vector3(0f, 0f, rotationRate * Time.deltaTime));
    // The membrane spins opposite to the outer and angry spikes.
    membraneSpikes.Rotate(new Vector3(0f, 0f, -rotationRate * Time.deltaTime));
  }

  /// <summary>
  /// Public and shaped to match OnShotInitiated; it only acts from Sleeping, placing the search
  /// point near the shooter and starting the Search loop.
  /// </summary>
  public void Wake(int playerId) {
    if(state != State.Sleeping) {
      return;
    }
    state = State.Searching;
    InitSearchPoint(players[playerId].position);
    morphIcon.GetComponent<FollowTargetWithinRadius>().Target = searchPoint;
    trackingLine.Target = searchPoint.gameObject;
    sight.Activate(searchPoint);
    StartCoroutine("Search");
  }

  private void InitSearchPoint(Vector2 playerPos) {
    Vector2 pos = Vector2.zero;
    pos = GenerateSearchPoint(playerPos);
    searchPoint.transform.position = pos;
  }

  /// <summary>
  /// Rotates startPos about the origin by a random angle between minDegreeVariance and
  /// maxDegreeVariance, in either direction, then puts it on the search circle. For example, (900,
  /// 0) rotated by +30° gives about (779, 450), which already has length 900.
  /// </summary>
  private Vector2 GenerateSearchPoint(Vector2 startPos) {
    float randomDegree = Random.Range(minDegreeVariance, maxDegreeVariance);
    float x = 0, y = 0, cos = 0, sin = 0;
    // A coin flip picks the sign, and the same multiply converts degrees to radians for Cos and
    // Sin.
    randomDegree *= Random.Range(0f, 1f) <= 0.5f ? (-1 * Mathf.Deg2Rad) : Mathf.Deg2Rad;
    cos = Mathf.Cos(randomDegree);
    sin = Mathf.Sin(randomDegree);
    x = startPos.x * cos - startPos.y * sin;
    y = startPos.x * sin + startPos.y * cos;
    // A zero startPos normalizes to zero, so the result is then the origin.
    return new Vector2(x, y).normalized * searchRadius;
  }

  /// <summary>
  /// Keeps the search point moving around the circle for as long as the tracking line points at it;
  /// SwitchTarget, FollowBullet or GoToSleep retargeting the line ends the loop after its current
  /// wait.
  /// </summary>
  private IEnumerator Search() {
    Move moveScript = searchPoint.GetComponent<Move>();
    while(trackingLine.Target == searchPoint.gameObject) {
      if(!moveScript.IsActive) {
        // Each new leg rotates the current point by another random angle, so the search sweeps
        // along the circle.
        Vector2 newTarget = GenerateSearchPoint(searchPoint.position);
        moveScript.duration = 1.33f;
        moveScript.TargetPos = newTarget;
        moveScript.Activate();
      }
      float elapsed = 0f;
      // Waits 1.5 times the move duration, about 2 s with 1.33, and projects the point back onto
      // the circle every frame because Move travels in a straight line.
      while(elapsed < moveScript.duration * 1.5f) {
        searchPoint.position = MovePositionToSearchRadius(searchPoint.position);
        yield return null;
        elapsed += Time.deltaTime;
      }
    }
    moveScript.Deactivate();
  }

  /// <summary>
  /// Points the search point toward the shooter. The duration multiplier is the angle divided by
  /// maxDegreeVariance, clamped between 1 and 1.75. With maxDegreeVariance 45, a 60° turn gives
  /// 1.33 × 1.33 ≈ 1.77 s, and a 90° turn is capped at 1.33 × 1.75 ≈ 2.33 s.
  /// </summary>
  private void RefreshMoveTarget(Transform t) {
    if(state == State.Searching) {
      StopSearch();
      // The vector runs from the enemy to the shooter and is then projected onto the circle
      // centred at the origin.
      Vector2 searchPointToProjectile = t.position - transform.position;
      Vector2 redirectPos = MovePositionToSearchRadius(searchPointToProjectile);
      float angleToRedirectPoint = Mathf.Abs(Vector2.Angle(searchPoint.position, redirectPos));
      float extraSpeed = 1f;
      if(angleToRedirectPoint > maxDegreeVariance) {
        extraSpeed = angleToRedirectPoint / maxDegreeVariance;
        if(extraSpeed > 1.75f) {
          extraSpeed = 1.75f;
        }
      }
      searchPoint.GetComponent<Move>().TargetPos = redirectPos;
      searchPoint.GetComponent<Move>().duration = 1.33f * extraSpeed;
      searchPoint.GetComponent<Move>().Activate();
      StartCoroutine("Search");
    }
  }

  private void StopSearch() {
    // Stopping by name works because Search is always started with its string name.
    StopCoroutine("Search");
    searchPoint.GetComponent<Move>().Deactivate();
  }

  private void FollowBullet(Bullet b) {
    StopSearch();
    morphIcon.GetComponent<FollowTargetWithinRadius>().Target = b.transform;
    trackingLine.Target = b.gameObject;
    // If this bullet hits a player, that player becomes the new target.
    b.Collision.OnPlayerHit += HandlePlayerHit;
    state = State.FollowingBullet;
  }

  private IEnumerator SweepBackToTarget() {
    while(target != null && trackingLine.Target == searchPoint.gameObject) {
      Move moveScript = searchPoint.GetComponent<Move>();
      moveScript.TargetPos = target.transform.position;
      moveScript.Activate();
      float elapsed = 0;
      while(elapsed < moveScript.duration) {
        float magnitude = Mathf.Sqrt(searchPoint.position.x * searchPoint.position.x + searchPoint.position.y * searchPoint.position.y);
        float x = searchPoint.position.x / magnitude * searchRadius;
        float y = searchPoint.position.y / magnitude * searchRadius;
        searchPoint.position = new Vector3(x, y, searchPoint.position.z);
        moveScript.TargetPos = target.transform.position;
        yield return null;
        elapsed += Time.deltaTime;
      }
      morphIcon.GetComponent<FollowTargetWithinRadius>().Target = target.transform;
      sight.Activate(target.transform);
      trackingLine.Target = target;
    }
  }

  /// <summary>
  /// Scales a position onto the circle of radius searchRadius around the origin; the position must
  /// be nonzero, since a zero vector divides 0 by 0 and gives NaN components.
  /// </summary>
  private Vector2 MovePositionToSearchRadius(Vector2 position) {
    float magnitude = Mathf.Sqrt(position.x * position.x + position.y * position.y);
    float x = position.x / magnitude * searchRadius;
    float y = position.y / magnitude * searchRadius;
    return new Vector2(x, y);
  }

  /// <summary>
  /// Returns to the current target if there is one, otherwise resumes searching from the bullet's
  /// last position projected onto the circle. It only acts when the destroyed bullet is the one
  /// being followed, but every destroyed bullet is unsubscribed and removed from the sight.
  /// </summary>
  private void HandleBulletDestroyed(Bullet b) {
    b.OnSpecificBulletDestroyed -= HandleBulletDestroyed;
    if(state == State.FollowingBullet && morphIcon.GetComponent<FollowTargetWithinRadius>().Target == b.transform) {
      if(target != null) {
        state = State.Hunting;
        morphIcon.GetComponent<FollowTargetWithinRadius>().Target = target.transform;
        trackingLine.Target = target;
        sight.Activate(target.transform);
      }
      else {
        state = State.Searching;
        // The tracking line still points at the dying bullet here, so its position seeds the new
        // search point.
        searchPoint.position = MovePositionToSearchRadius(trackingLine.Target.transform.position);
        morphIcon.GetComponent<FollowTargetWithinRadius>().Target = searchPoint;
        trackingLine.Target = searchPoint.gameObject;
        sight.Activate(searchPoint);
        StartCoroutine("Search");
      }
    }
    sight.RemoveTarget(b.transform);
  }

  private void HandlePlayerHit(GameObject go) {
    SwitchTarget(go.transform);
    sight.Activate(go.transform);
  }

  /// <summary>
  /// Public entry that targets a player directly, but only while sleeping.
  /// </summary>
  public void AcquireInitialTarget(int playerId) {
    if(state != State.Sleeping) {
      return;
    }
    SwitchTarget(playerId);
    sight.Activate(players[playerId]);
  }

  private void SwitchTarget(Transform player) {
    if(player != null) {
      SwitchTarget(player.GetComponentInChildren<PlayerData>().PlayerID);
    }
  }

  /// <summary>
  /// Ignored while angry, so anger keeps its current target. Index checks guard the players array,
  /// and primaryTargetColors, secondaryTargetColors and iconSprites must hold an entry for every
  /// valid player id.
  /// </summary>
  private void SwitchTarget(int playerId) {
    if(state == State.Angry) {
      return;
    }
    if(playerId < players.Length && playerId >= 0) {
      GameObject go = players[playerId].gameObject;
      if(target != go && go != null && go.activeInHierarchy) {
        target = go;
        // Switching targets while already hunting raises currentSpeed by speedIncrement, e.g. 750
        // to 800.
        if(state == State.Hunting) {
          currentSpeed += speedIncrement;
        }
        // A hit keeps its Hit state so the pause and anger build-up continue; other states start
        // hunting at currentSpeed.
        if(state != State.Hit) {
          state = State.Hunting;
          speed = currentSpeed;
        }
        ShiftColors(primaryTargetColors[playerId], secondaryTargetColors[playerId]);
        morphIcon.SwitchToIcon(iconSprites[playerId]);
        morphIcon.GetComponent<FollowTargetWithinRadius>().Target = go.transform;
        trackingLine.Target = target;
        lineColor.SetLineColor(secondaryTargetColors[playerId]);
      }
    }
  }

  /// <summary>
  /// Public hit entry. It is ignored while returning to bed or already hit. A first hit schedules
  /// anger, while a hit during anger extends it through QueueAngerIncrease. The body stops, pops,
  /// retargets the hitter and plays the hit sound.
  /// </summary>
  public void Hit(GameObject player, Vector2 hitVector) {
    if(state == State.GoingToBed || state == State.Hit) {
      return;
    }
    if(state != State.Angry) {
      eyebrow.OnScaleFinish += BecomeAngry;
      StartCoroutine("QueueAnger");
    }
    else {
      StopCoroutine("CoolDown");
      StartCoroutine("QueueAngerIncrease");
    }
    state = State.Hit;
    acceleration = Vector2.zero;
    velocity = Vector2.zero;
    rbody.velocity = velocity;
    StartPop();
    SwitchTarget(player.GetComponentInChildren<PlayerData>().PlayerID);
    hitSource.PlayOneShot(hitSFX);
  }

  /// <summary>
  /// Squashes to 0.85 over 0.16 s; FinishPop then springs back to full size in 0.08 s with an
  /// overshooting ease and unsubscribes itself, so each pop runs once.
  /// </summary>
  private void StartPop() {
    scaleScript.duration = 0.16f;
    scaleScript.EaseType = Interpolate.EaseType.EaseOutQuad;
    scaleScript.TargetScale = new Vector2(0.85f, 0.85f);
    scaleScript.OnScaleFinish += FinishPop;
    scaleScript.Activate();
  }

  private void FinishPop() {
    scaleScript.OnScaleFinish -= FinishPop;
    scaleScript.duration = 0.08f;
    scaleScript.EaseType = Interpolate.EaseType.EaseOutBack;
    scaleScript.TargetScale = new Vector2(1f, 1f);
    scaleScript.Activate();
  }

  private void ShowEyebrow() {
    eyebrow.TargetScale = new Vector2(1f, 1f);
    eyebrow.Activate();
    eyelid.TargetScale = new Vector2(1f, 1f);
    eyelid.Activate();
  }

  private void HideEyebrow() {
    // A y scale of 0 collapses the eyebrow and eyelid, hiding them.
    eyebrow.TargetScale = new Vector2(1f, 0f);
    eyebrow.Activate();
    eyelid.TargetScale = new Vector2(1f, 0f);
    eyelid.Activate();
  }

  private void ShowTeeth() {
    teeth.StartEnter();
  }

  /// <summary>
  /// After angerDelay of unpaused time, shows the eyebrow, which fires BecomeAngry once its scale
  /// finishes, and starts the cooldown back to sleep.
  /// </summary>
  private IEnumerator QueueAnger() {
    float elapsed = 0f;
    while(elapsed < angerDelay) {
      while(Singleton<PauseManager>.Instance.Paused) {
        yield return null;
      }
      yield return null;
      elapsed += Time.deltaTime;
    }
    ShowEyebrow();
    ShowTeeth();
    StartCoroutine("CoolDown");
  }

  private void CancelAnger() {
    eyebrow.OnScaleFinish -= BecomeAngry;
    StopCoroutine("QueueAnger");
    StopCoroutine("CoolDown");
  }

  /// <summary>
  /// After cooldownDelay seconds of unpaused time, anger ends by going to sleep.
  /// </summary>
  private IEnumerator CoolDown() {
    float elapsed = 0f;
    while(elapsed < cooldownDelay) {
      while(Singleton<PauseManager>.Instance.Paused) {
        yield return null;
      }
      yield return null;
      elapsed += Time.deltaTime;
    }
    GoToSleep();
  }

  /// <summary>
  /// Treats the target as dead when its first child MeshRenderer is disabled. It cancels any anger
  /// in progress and, unless the round is over, resumes searching from the current tracking
  /// position.
  /// </summary>
  private void CheckForTargetDeath() {
    if(target != null && !target.GetComponentInChildren<MeshRenderer>().enabled) {
      if(state == State.Hit) {
        CancelAnger();
      }
      else if(state == State.Angry) {
        CancelAnger();
        StopCoroutine("QueueAngryPulse");
      }
      if(!gameState.CurrentGameMode.IsRoundOver) {
        // The search point is placed before GoToSleep, because GoToSleep clears
        // trackingLine.Target.
        searchPoint.position = MovePositionToSearchRadius(trackingLine.Target.transform.position);
        GoToSleep();
        // GoToSleep leaves the state Sleeping, so this overrides it to keep searching straight
        // away.
        state = State.Searching;
        morphIcon.GetComponent<FollowTargetWithinRadius>().Target = searchPoint;
        trackingLine.Target = searchPoint.gameObject;
        sight.Activate(searchPoint);
        StartCoroutine("Search");
      }
    }
  }

  private void GoToSleep() {
    // Once GoingToBed, a finishing CoolDown cannot interrupt the trip home; Update calls this
    // itself after arrival.
    if(state == State.GoingToBed) {
      return;
    }
    target = null;
    velocity = Vector2.zero;
    acceleration = Vector2.zero;
    rbody.velocity = velocity;
    state = State.Sleeping;
    trackingLine.Show();
    trackingLine.Target = null;
    ResolveAngryAnimations();
    StartRotationResolution();
    ShiftColors(primaryIdleColor, secondaryIdleColor);
    morphIcon.Hide();
    morphIcon.GetComponent<FollowTargetWithinRadius>().Target = null;
    sight.Deactivate();
    // Drops any angry or anger-boosted speed back to the accumulated currentSpeed.
    speed = currentSpeed;
    lineColor.SetLineColor(secondaryIdleColor);
  }

  private void ResolveAngryAnimations() {
    membraneSpikeAnim.ReturnToStart();
    angrySpikeAnim.ReturnToStart();
    teeth.StartExit();
    HideEyebrow();
  }

  private void StartRotationResolution() {
    // Snaps the spikes to the nearest 45° step in their spin direction: outer and angry spikes
    // round up, the counter-spinning membrane rounds down. For example, 100° becomes 135° for the
    // outer spikes and 90° for the membrane.
    float outerSpikeRotation = (float)(Mathf.Ceil(outerSpikes.localRotation.eulerAngles.z / 45f) * 45f);
    float membraneRotation = (float)(Mathf.Floor(membraneSpikes.localRotation.eulerAngles.z / 45f) * 45f);
    StartCoroutine(ResolveRotation(outerSpikes, outerSpikeRotation, 1f, 0.33f));
    StartCoroutine(ResolveRotation(angrySpikes, outerSpikeRotation, 1f, 0.33f));
    StartCoroutine(ResolveRotation(membraneSpikes, membraneRotation, 1f, 0.33f));
  }

  private IEnumerator ResolveRotation(Transform t, float targetRotation, float mod, float duration) {
    // Spreads the remaining angle over duration; from 100° to 135° over 0.33 s turns about 106°
    // per second, and the final assignment snaps the angle exactly.
    float spd = (targetRotation - t.localRotation.eulerAngles.z) / duration;
    float elapsed = 0;
    while(elapsed < duration) {
      t.Rotate(new Vector3(0f, 0f, spd * Time.deltaTime));
      yield return null;
      elapsed += Time.deltaTime;
    }
    t.localRotation = Quaternion.Euler(new Vector3(t.localRotation.x, t.localRotation.y, targetRotation));
  }

  /// <summary>
  /// Subscribed to round-over and early match end. It resets speed for the next round and clears
  /// the target, so UpdatePosition steers toward bettysBed until Update detects arrival.
  /// </summary>
  private void GoToBed() {
    if(state == State.Hit || state == State.Angry) {
      CancelAnger();
    }
    target = null;
    currentSpeed = defaultSpeed;
    state = State.GoingToBed;
    trackingLine.Target = null;
    ResolveAngryAnimations();
    ShiftColors(primaryIdleColor, secondaryIdleColor);
    morphIcon.Hide();
    morphIcon.GetComponent<FollowTargetWithinRadius>().Target = null;
    sight.Deactivate();
  }

  private void ShiftColors(Color primary, Color secondary) {
    for(int i = 0; i < primaryColorScripts.Count; i++) {
      primaryColorScripts[i].TargetColor = primary;
      primaryColorScripts[i].Activate();
    }
    for(int i = 0; i < secondaryColorScripts.Count; i++) {
      secondaryColorScripts[i].TargetColor = secondary;
      secondaryColorScripts[i].Activate();
    }
  }

  /// <summary>
  /// Only the rigidbody is stopped; the stored velocity survives for HandleResume.
  /// </summary>
  private void HandlePause() {
    rbody.velocity = Vector2.zero;
  }

  private void HandleResume() {
    rbody.velocity = velocity;
  }

  private void OnDrawGizmos() {
    // Draws the search circle, centred at the world origin like every search-point calculation.
    Gizmos.DrawWireSphere(Vector2.zero, searchRadius);
  }
}
