/*
 * Drives one pooled projectile: its owner, type, direction and speed, plus callbacks for hitting a
 * player, being defended and being destroyed. Init, the Player setter and Activate prepare a shot.
 * Each Update then sets the rigidbody velocity from direction, speed, momentum and speedMod unless
 * the game is paused or the bullet is interpolating. Reflect, LoseSyncStatus and the sticky-line
 * methods change direction or speed mid-flight, and Deactivate resets the bullet for reuse.
 */
using UnityEngine;
using System.Collections;

public class Bullet : MonoBehaviour, IPoolableObject {

    [SerializeField] float speed = 500f;

    GameObject player;
    GameObject nonPlayerSource;
    GameObject originalPlayer;
    BulletCollision bulletCollision;
    BulletSeek bulletSeek;
    GameObject image;

    /// <summary>
    /// Stays -1 until Player is first set to a non-null value, which reads the id from that
    /// player's PlayerData.
    /// </summary>
    int playerId = -1;
    float speedMod = 1f;
    Vector2 velocity = Vector2.zero;
    Vector2 direction = Vector2.zero;
    bool canCounter = true;
    bool isSyncBullet;
    float timeAlive;
    C.BulletType bulletType = C.BulletType.NumBulletTypes;
    StatTracker statTracker;
    GameObject syncMarker;
    Rigidbody2D rbody;

    bool isActive;

    CircleCollider2D circleCollider;
    MeshRenderer meshRenderer;
    SelectBulletType[] trails;

    bool isInterpolating;

    public delegate void BulletAction();
    /// <summary>
    /// Each of these fires at most once per subscription: the handler that invokes it clears it
    /// straight after, so a listener must subscribe again for every shot.
    /// </summary>
    public BulletAction OnPlayerHit;
    public BulletAction OnBulletDefend;
    public BulletAction OnBulletDestroyed;

    public delegate void BulletSpecificAction(Bullet b);
    public BulletSpecificAction OnSpecificBulletDestroyed;
    public BulletSpecificAction OnInterpolationFinished;

    bool wasReflected;
    float additionalMomentum;

    void Awake() {
        bulletCollision = GetComponent<BulletCollision>();
        bulletSeek = GetComponentInChildren<BulletSeek>();
        image = transform.FindChild("Image").gameObject;
        syncMarker = transform.FindChild("SyncMarker").gameObject;
        IsSyncBullet = isSyncBullet;
        player = null;
        originalPlayer = null;
        statTracker = StatTracker.Instance;
        rbody = GetComponent<Rigidbody2D>();
        meshRenderer = FindHelper.FindComponentInChild<MeshRenderer>(transform, "Image");
        circleCollider = GetComponent<CircleCollider2D>();
        trails = FindHelper.FindComponentsInChildren<SelectBulletType>(transform, "Trail");
    }

    void SilentKill() {
        GameObject.Destroy(this.gameObject);
    }

    public void HandlePlayerHit() {
        // Landed shots and accuracy are counted only when the owner's ShootBullet has sync shots
        // off, or when this bullet is itself a sync bullet.
        if (!(originalPlayer.GetComponentInChildren<ShootBullet>().SyncShotsEnabled) || isSyncBullet) {
            statTracker.IncrementStat(playerId, "ShotsLanded");
            statTracker.CalculatePercentageStat(playerId, "Accuracy", "ShotsLanded", "ShotsFired");
        }
        if (bulletType == C.BulletType.Deadly) {
            statTracker.IncrementStat(playerId, "Wallops");
        }
        if (OnPlayerHit != null) {
            OnPlayerHit();
            OnPlayerHit = null;
        }
    }

    /// <summary>
    /// Resets per-shot state for a reused bullet: speedMod returns to 1, the seek and collision
    /// components are re-enabled with the processed flag cleared, and the reflected flag is
    /// cleared. The momentum is added to speed in UpdateVelocity.
    /// </summary>
    public void Init(Vector2 dir, C.BulletType type, float momentum) {
        Direction = dir;
        BulletType = type;
        speedMod = 1f;
        bulletSeek.enabled = true;
        bulletCollision.enabled = true;
        bulletCollision.CollisionProcessed = false;
        circleCollider.enabled = true;
        wasReflected = false;
        additionalMomentum = momentum;
    }

    public void RegisterEvents(SpawnHole holeSpawner) {
        bulletCollision.RegisterHoleSpawnEvents(holeSpawner);
    }

    public void HandleDefend() {
        if (!(originalPlayer.GetComponentInChildren<ShootBullet>().SyncShotsEnabled) || isSyncBullet) {
            statTracker.IncrementStat(playerId, "ShotsLanded");
            statTracker.CalculatePercentageStat(playerId, "Accuracy", "ShotsLanded", "ShotsFired");
        }
        if (OnBulletDefend != null) {
            OnBulletDefend();
            OnBulletDefend = null;
        }
        AchievementManager.Instance.OnBulletDefended();
    }

    public void HandleDestroy() {
        statTracker.CalculatePercentageStat(playerId, "Accuracy", "ShotsLanded", "ShotsFired");
        if (OnSpecificBulletDestroyed != null) {
            OnSpecificBulletDestroyed(this);
            OnSpecificBulletDestroyed = null;
        }
        if (OnBulletDestroyed != null) {
            OnBulletDestroyed();
            OnBulletDestroyed = null;
        }
    }

    void Update() {
        if (isActive) {
            timeAlive += Time.deltaTime;
            // While paused, the rigidbody is held still every frame but timeAlive keeps counting.
            if (PauseManager.Instance.Paused) {
                rbody.velocity = Vector2.zero;
                return;
            }
            float dt = Time.deltaTime;
            // During InterpolateToTarget the coroutine moves the transform, and velocity is not
            // reapplied.
            if (!isInterpolating) { 
                ApplyMovement(dt);
            }
        }
    }

    void ApplyMovement(float deltaTime) {
        rbody.velocity = UpdateVelocity(direction);
    }

    public Vector2 UpdateVelocity(Vector2 dir) {
        // Example: speed 500, momentum 100 and speedMod 0.67 give a magnitude of 402 for a unit
        // direction.
        return dir * (speed + additionalMomentum) * speedMod;
    }

    public Vector3 UpdatePosition(Vector2 v, float deltaTime) {
        return ((Vector3)v) * deltaTime;
    }

    public void LoseSyncStatus() {
        // Sync status ends after about 0.033 s, while speedMod drops by 0.33 over 0.66 s.
        StartCoroutine("ShedSyncStatus");
        StartCoroutine("DecrementSpeedMod", 0.33f);
        syncMarker.GetComponent<SyncBulletCollisionEffect>().Activate();
    }

    public void Reflect(Collision2D c) {
        foreach (ContactPoint2D cp in c.contacts) {
            // Only contacts whose otherCollider is this bullet's own collider change the
            // direction.
            if (cp.otherCollider == this.GetComponent<Collider2D>()) {
                Vector2 prevDir = direction;
                Vector2 reflectedDir = Vector2.Reflect(direction, cp.normal);
                direction = reflectedDir.normalized;
                // Turns the bullet so its up axis points along the new direction. Direction (1, 0)
                // gives atan2(-1, 0) = -90 degrees, which turns up (0, 1) into (1, 0).
                float angle = Mathf.Atan2(-direction.x, direction.y) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
                wasReflected = true;
            }
        }
    }

    IEnumerator ShedSyncStatus() {
        float elapsed = 0;
        while (elapsed < 0.033f) {
            yield return null;
            elapsed += Time.deltaTime;
        }
        isSyncBullet = false;
    }

    IEnumerator DecrementSpeedMod(float decrement) {
        float originalSpeedMod = speedMod;
        float targetSpeedMod = speedMod - decrement;
        float duration = 0.66f;
        float elapsed = 0;
        while (elapsed < duration) {
            // A linear ramp from the current value. From 1 with a decrement of 0.33, it reaches
            // 0.835 at 0.33 s, and the final assignment sets exactly 0.67.
            speedMod = originalSpeedMod - (decrement * (elapsed / duration));
            yield return null;
            elapsed += Time.deltaTime;
        }
        speedMod = targetSpeedMod;
    }

    public bool IsSyncBullet {
        get { return isSyncBullet; }
        set {
            isSyncBullet = value;
            // The marker object is shown only while the bullet is a sync bullet.
            syncMarker.SetActive(isSyncBullet);
        }
    }

    public C.BulletType BulletType {
        get { return bulletType; }
        set {
            bulletType = value;
            image.GetComponent<SelectBulletType>().BulletType = bulletType;
            for (int i = 0; i < trails.Length; i++){
                trails[i].BulletType = bulletType;
            }
        }
    }

    public BulletCollision Collision {
        get { return bulletCollision; }
    }

    public GameObject Player {
        get { return player; }
        set { 
            // originalPlayer and playerId are captured only when player changes from null to
            // non-null, so later reassignments keep the first owner for stats. Deactivate sets
            // Player back to null, so the next shot records its owner again.
            if (player == null && value != null) {
                originalPlayer = value;
                playerId = originalPlayer.GetComponentInChildren<PlayerData>().PlayerID;
            }
            player = value;
            bulletCollision.Player = player;
        }
    }

    public GameObject NonPlayerSource {
        get { return nonPlayerSource; }
        set { nonPlayerSource = value; }
    }

    public GameObject OriginalPlayer {
        get { return originalPlayer; }
    }

    public Vector2 Direction {
        get { return direction; }
        set { direction = value; }
    }

    public float Rotation {
        get { return rbody.rotation; }
        set { rbody.rotation = value; }
    }

    public Vector2 Position {
        get { return rbody.position; }
        set { rbody.position = value; }
    }

    public Vector2 Velocity {
        get { return rbody.velocity; }
        set { rbody.velocity = value; }
    }

    public float SpeedMod {
        get { return speedMod; }
        set { speedMod = value; }
    }

    public bool CanCounter {
        get { return canCounter; }
        set { canCounter = value; }
    }

    public float TimeAlive {
        get { return timeAlive; }
    }

    public bool IsActive {
        get { return isActive; }
    }

    /// <summary>
    /// Trails appear through ShowTrails after 0.033 s, and only if the bullet is still active by
    /// then.
    /// </summary>
    public void Activate() {
        meshRenderer.enabled = true;
        syncMarker.GetComponent<MeshRenderer>().enabled = true;
        StartCoroutine("ShowTrails");
        isActive = true;
    }

    IEnumerator ShowTrails() {
        yield return new WaitForSeconds(0.033f);
        if (isActive) {
            for (int i = 0; i < trails.Length; i++) {
                trails[i].GetComponent<MeshRenderer>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Returns the bullet to an idle state: hides its renderers, disables the collider, unhooks
    /// hole-spawn events, clears the owner, stops motion and the name-started coroutines, and
    /// resets speedMod and sync state.
    /// </summary>
    public void Deactivate() {
        meshRenderer.enabled = false;
        circleCollider.enabled = false;
        isActive = false;
        syncMarker.GetComponent<MeshRenderer>().enabled = false;
        for (int i = 0; i < trails.Length; i++) {
            trails[i].GetComponent<MeshRenderer>().enabled = false;
        }
        bulletCollision.UnregisterHoleSpawnEvents();
        Player = null;
        rbody.velocity = Vector2.zero;
        rbody.rotation = 0f;
        transform.eulerAngles = Vector3.zero;
        direction = Vector2.zero;
        timeAlive = 0;
        isInterpolating = false;
        StopCoroutine("ShedSyncStatus");
        StopCoroutine("DecrementSpeedMod");
        StopCoroutine("ShowTrails");
        speedMod = 1f;
        isSyncBullet = false;
        syncMarker.GetComponent<SyncBulletCollisionEffect>().ResetFlareSpikes();
    }

    public void EnterStickyLine(StickyLineDot dot) {
        // The disconnect handler unsubscribes itself and resets speedMod to 1, so ExitStickyLine
        // is needed only when the bullet leaves before the dot disconnects.
        dot.OnDisconnect += HandleStickyLineDisconnect;
    }

    public void ExitStickyLine(StickyLineDot dot) {
        dot.OnDisconnect -= HandleStickyLineDisconnect;
    }

    public void InterpolateToTarget(float interpolationTime, Transform target) {
        isInterpolating = true;
        StartCoroutine(InterpolatePosition(interpolationTime, target));
    }

    IEnumerator InterpolatePosition(float interpolationTime, Transform target) {
        float elapsed = 0;
        while (elapsed < interpolationTime) {
            // Lerps from the current position each frame, so the motion eases toward the target.
            // The assignment after the loop puts the bullet exactly on the target before
            // OnInterpolationFinished fires.
            this.transform.position = Vector3.Lerp(this.transform.position, target.position, elapsed / interpolationTime);
            yield return null;
            elapsed += Time.deltaTime;
        }
        this.transform.position = target.position;
        if (OnInterpolationFinished != null) {
            OnInterpolationFinished(this);
        }
        isInterpolating = false;
    }

    void HandleStickyLineDisconnect(StickyLineDot dot) {
        dot.OnDisconnect -= HandleStickyLineDisconnect;
        SpeedMod = 1f;
    }

    public int PoolId {
        get;
        set;
    }

    public bool WasReflected {
        get { return wasReflected; }
    }
}
