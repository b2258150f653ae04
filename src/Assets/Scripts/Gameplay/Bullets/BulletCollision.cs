/*
 * Routes a bullet's 2D trigger and collision contacts by the other object's tag. Each tag leads to
 * one outcome: an obstacle hit, a hole push, a dummy-player hit, a reflection, a sticky-line
 * slowdown or bullet-against-bullet resolution. Outcomes go out through public delegate fields,
 * and RegisterHoleSpawnEvents wires one SpawnHole into three of them. Update runs two short
 * timers: one clears the shooter reference and moves the bullet to layer 20, the other turns the
 * counter flag off. Every removal through DestroyBullet ends in RemoveBullet, which spawns the
 * explosion, deactivates the Bullet and zeroes the timers and collisionProcessed, so a reactivated
 * bullet starts clean.
 */
using UnityEngine;
using System.Collections;

public class BulletCollision : MonoBehaviour
{
    /// <summary>
    /// Prefab that TriggerExplosion instantiates at the bullet's position on every removal.
    /// </summary>
    [SerializeField] private GameObject explosion;

    // Action Delegates
    public delegate void BulletCollisionAction(Bullet bullet);
    /// <summary>
    /// Raised on trigger contact with BulletGuard or Mover, and on collision with BulletGuard,
    /// Mover or ScreenBound.
    /// </summary>
    public BulletCollisionAction OnObstacleHit;
    /// <summary>
    /// Invoked just before bullet.HandleDestroy in both branches of DestroyBullet.
    /// </summary>
    public BulletCollisionAction OnBulletDestroyed;

    public delegate void GeneralCollisionAction(GameObject gameObject);
    /// <summary>
    /// Raised only from the obstacle branch of OnCollisionEnter2D, with the bullet's own GameObject
    /// as argument.
    /// </summary>
    public GeneralCollisionAction OnGeneralObstacleHit;
    public GeneralCollisionAction OnPlayerHit;
    /// <summary>
    /// Raised in DestroyBullet(b) only by the bullet whose shooter has the lower PlayerID, so a
    /// pair of colliding bullets reports once.
    /// </summary>
    public GeneralCollisionAction OnBulletHit;
    public GeneralCollisionAction OnScreenBoundHit;

    // Components
    private Bullet bullet;

    // Private Variables
    private bool canCounter = true;
    /// <summary>
    /// Seconds accumulated while bullet.Player is set; drives the grace period before the shooter
    /// can be hit.
    /// </summary>
    private float elapsed;
    /// <summary>
    /// Seconds since spawn or last reset; once past 0.066 the bullet can no longer counter.
    /// </summary>
    private float counterElapsed;

    // Local Variables
    private int playerId = -1;
    private AudioSource audioSource;
    [SerializeField] private AudioClip clip;

    /// <summary>
    /// Set once a bullet-against-bullet contact is handled, so the pair is not resolved twice; the
    /// partner sets it through CollisionProcessed, and RemoveBullet clears it.
    /// </summary>
    private bool collisionProcessed;
    /// <summary>
    /// The spawner currently subscribed; non-null means registration is done, and the same instance
    /// is needed to unsubscribe.
    /// </summary>
    private SpawnHole cachedHoleSpawner;

    // Unity Functions
    void Awake()
    {
        // Both components are expected on this GameObject; later code dereferences bullet without
        // checks in most paths.
        bullet = GetComponent<Bullet>();
        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Subscribes only the first enabled spawner; further calls are ignored until
    /// UnregisterHoleSpawnEvents, so one hit never creates a hole twice.
    /// </summary>
    public void RegisterHoleSpawnEvents(SpawnHole holeSpawner)
    {
        if (cachedHoleSpawner == null && holeSpawner != null && holeSpawner.enabled == true)
        {
            OnPlayerHit    += holeSpawner.CreateHole;
            OnGeneralObstacleHit += holeSpawner.CreateHole;
            OnBulletHit    += holeSpawner.CreateHole;
            cachedHoleSpawner = holeSpawner;
        }
    }

    /// <summary>
    /// Removes CreateHole from the same three delegates it was added to, then clears the cache so a
    /// new spawner can register.
    /// </summary>
    public void UnregisterHoleSpawnEvents()
    {
        if (cachedHoleSpawner != null)
        {
            OnPlayerHit    -= cachedHoleSpawner.CreateHole;
            OnGeneralObstacleHit -= cachedHoleSpawner.CreateHole;
            OnBulletHit    -= cachedHoleSpawner.CreateHole;
            cachedHoleSpawner = null;
        }
    }

    /// <summary>
    /// Both timers only move forward; they restart only when RemoveBullet zeroes them.
    /// </summary>
    void Update()
    {
        // Grace period where bullet cannot trigger player explosion
        if (bullet && bullet.Player != null)
        {
            // 0.064 s is four frames at 62.5 fps (4 / 62.5). Once bullet.Player is cleared, this
            // branch stops running.
            elapsed += Time.deltaTime;
            if (elapsed >= 0.064f)
            {
                bullet.Player = null;
                // Layer 20 is also what the Player setter assigns for a null player, so the bullet
                // leaves its per-player layer.
                gameObject.layer = 20;
            }
        }

        // Grace period where bullet can "counter" other bullets
        if (bullet != null)
        {
            counterElapsed += Time.deltaTime;
            if (counterElapsed >= 0.066f)
            {
                // Set again every frame after the threshold, so CanCounter stays false even if
                // something re-enables it.
                bullet.CanCounter = false;
            }
        }
    }

    /// <summary>
    /// Only the first matching tag in the chain is handled; any other tag is ignored.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D c)
    {
        GameObject other = c.gameObject;

        if (other.CompareTag("BulletGuard") ||
            other.CompareTag("Mover"))
        {
            if (OnObstacleHit != null)
                OnObstacleHit(bullet);
            DestroyBullet();
        }

        else if (other.CompareTag("LobbyTrigger"))
        {
            // Uses OriginalPlayer, because Player is cleared after the grace period.
            other.GetComponent<LobbyButton>().HandleBulletCollision(bullet.OriginalPlayer);
            DestroyBullet();
        }

        else if (other.CompareTag("Hole"))
        {
            // An inactive hole lets the bullet pass through untouched.
            if (other.GetComponentInParent<Hole>().IsActive)
            {
                other.GetComponentInParent<Hole>().HitBy = bullet.OriginalPlayer;
                other.GetComponentInParent<Hole>().Push(bullet.Direction.normalized);
                DestroyBullet();
            }
        }

        else if (other.CompareTag("GravityWell"))
        {
            // Stores the hole for BulletGravityPull on this object or a parent; OnTriggerExit2D
            // clears it again.
            GetComponentInParent<BulletGravityPull>().TargetHole = other.GetComponentInParent<Hole>();
        }

        else if (other.CompareTag("Dummy"))
        {
            // The bullet ignores the dummy of its current shooter and any dummy named after the
            // original shooter. For example, a shot from PlayerID 2 ignores an object named
            // "DummyPlayer2".
            GameObject otherPlayerObj = other.GetComponent<DummyCollision>().PlayerObject;

            // Destroy Bullet if hit a Valid Player
            if (otherPlayerObj != bullet.Player)
            {
                if (other.name != ("DummyPlayer" + bullet.OriginalPlayer.GetComponentInChildren<PlayerData>().PlayerID))
                {
                    otherPlayerObj.GetComponent<HandleBulletHit>().HandleBulletCollision(bullet.gameObject);
                    DestroyBullet();
                }
            }
        }
        else if(other.CompareTag("StickyLine"))
        {
            // Speed drops to a quarter on entry; OnTriggerStay2D reapplies it and OnTriggerExit2D
            // restores 1.0.
            bullet.SpeedMod = 0.25f;
            bullet.EnterStickyLine(other.GetComponentInParent<StickyLineDot>());
        }
        else if (other.CompareTag("LightPit"))
        {
            DestroyBullet();
        }
    }

    /// <summary>
    /// Removes a bullet that is still overlapping a guard or mover, without raising OnObstacleHit
    /// this time.
    /// </summary>
    public void OnTriggerStay2D(Collider2D c)
    {
        GameObject other = c.gameObject;

        if (other.CompareTag("BulletGuard") ||
            other.CompareTag("Mover"))
        {
            DestroyBullet();
        }
        else if(other.CompareTag("StickyLine"))
        {
            bullet.SpeedMod = 0.25f;
        }
    }

    public void OnTriggerExit2D(Collider2D c)
    {
        GameObject other = c.gameObject;
        if (other.CompareTag("GravityWell"))
        {
            GetComponentInParent<BulletGravityPull>().TargetHole = null;
        }
        else if(other.CompareTag("StickyLine"))
        {
            bullet.SpeedMod = 1.0f;
            bullet.ExitStickyLine(other.GetComponentInParent<StickyLineDot>());
        }
    }

    /// <summary>
    /// The Betty check is a separate if, so after a Betty hit the tag chain below is still
    /// evaluated.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D c)
    {
        GameObject other = c.collider.gameObject;

        if (other.CompareTag("Betty"))
        {
            Betty b = other.GetComponent<Betty>();
            b.Hit(bullet.OriginalPlayer, bullet.Velocity.normalized);
            DestroyBullet();
        }

        if (other.CompareTag("BulletGuard") ||
            other.CompareTag("Mover") || 
            other.CompareTag("ScreenBound"))
        {
            if (OnObstacleHit != null)
                OnObstacleHit(bullet);
            if (OnGeneralObstacleHit != null)
                OnGeneralObstacleHit(bullet.gameObject);
            DestroyBullet();
        } 
        else if (other.CompareTag("Bullet"))
        {
            // Both bullets receive this callback; the flag makes sure only one of them resolves
            // the pair.
            if (!collisionProcessed)
            {
                Bullet otherBullet = other.GetComponent<Bullet>();
                // When exactly one bullet is sync, the game pauses and the sync one calls
                // LoseSyncStatus. The delayed destruction then runs on the non-sync bullet's
                // component, and because DestroyBullet removes the component it runs on, the
                // non-sync bullet is the one removed after 0.144 s.
                if (bullet.IsSyncBullet != otherBullet.IsSyncBullet)
                {
                    // Pause for 9 Frames (9/62.5 = 0.144)
                    Singleton<PauseManager>.Instance.TimedPause(0.144f);

                    if (otherBullet.IsSyncBullet)
                    {
                        otherBullet.LoseSyncStatus();
                        QueueDestruction(otherBullet);
                    }
                    else
                    {
                        bullet.LoseSyncStatus();
                        otherBullet.Collision.QueueDestruction(bullet);
                    }

                    collisionProcessed = true;
                    otherBullet.Collision.CollisionProcessed = true;
                }
                else
                {
                    // With equal sync status the pair resolves at once: TimeAlive decides which
                    // side gets HandleDefend, and this bullet is then removed.
                    DestroyBullet(otherBullet);
                    collisionProcessed = true;
                }
            }            
        }

        // Open Hole if Hit
        else if (other.CompareTag("Hole"))
        {
            if (other.GetComponentInParent<Hole>().IsActive)
            {
                other.GetComponentInParent<Hole>().HitBy = bullet.OriginalPlayer;
                other.GetComponentInParent<Hole>().Push(bullet.Direction.normalized);
                DestroyBullet();
            }
        }

        else if (other.CompareTag("Dummy"))
        {
            GameObject otherPlayerObj = other.GetComponent<DummyCollision>().PlayerObject;

            // Destroy Bullet if hit a Valid Player
            if (otherPlayerObj != bullet.Player)
            {
                if (other.name != ("DummyPlayer" + bullet.OriginalPlayer.GetComponentInChildren<PlayerData>().PlayerID))
                {
                    otherPlayerObj.GetComponent<HandleBulletHit>().HandleBulletCollision(bullet.gameObject);
                    DestroyBullet();
                }
            }
        }

        else if (other.CompareTag("Reflector"))
        {
            // Reflection happens before the wall shows its effect and gains life; the bullet is
            // not destroyed.
            ReflectBullet(c);
            other.GetComponent<ReflectorWall>().ShowReflectEffect(c);
            other.GetComponent<ReflectorWall>().IncreaseLife();
        }

        else if (other.CompareTag("CloneEgg"))
        {
            DestroyBullet();
        }
    }

    /// <summary>
    /// The Betty branch destroys this object's parent before calling Hit and DestroyBullet.
    /// </summary>
    public void OnCollisionStay2D(Collision2D c)
    {
        GameObject other = c.collider.gameObject;

        if (other.CompareTag("Betty"))
        {
            Transform interactParent = transform.parent;
            Destroy(interactParent.gameObject);

            Betty b = other.GetComponent<Betty>();
            b.Hit(bullet.OriginalPlayer, bullet.Velocity.normalized);
            DestroyBullet();
        }
        else if (other.CompareTag("BulletGuard") ||
            other.CompareTag("Mover"))
        {
            // Skipped while paused, so bullets held by TimedPause are not removed mid-pause. The
            // guard or mover normally has no Bullet, so b is null and the single-bullet path
            // removes this bullet.
            if (!Singleton<PauseManager>.Instance.Paused)
            {
                Bullet otherBullet = other.GetComponent<Bullet>();
                DestroyBullet(otherBullet);
            }
        }
        else if (other.CompareTag("Bullet"))
        {
            /* Nothing for now */
        }
        else if (other.CompareTag("Hole"))
        {
            if (other.GetComponentInParent<Hole>().IsActive)
            {
                other.GetComponentInParent<Hole>().HitBy = bullet.OriginalPlayer;
                other.GetComponentInParent<Hole>().Push(bullet.Direction.normalized);
                DestroyBullet();
            }
        }
    }

    /// <summary>
    /// Leaving Betty contact also destroys the parent and registers a hit, the same as
    /// OnCollisionStay2D.
    /// </summary>
    public void OnCollisionExit2D(Collision2D c)
    {
        GameObject other = c.collider.gameObject;

        if (other.CompareTag("Betty"))
        {
            Transform interactParent = transform.parent;
            Destroy(interactParent.gameObject);

            Betty b = other.GetComponent<Betty>();
            b.Hit(bullet.OriginalPlayer, bullet.Velocity.normalized);
            DestroyBullet();
        }
        else if (other.CompareTag("Bullet"))
        {
            /* Nothing for now */
        }
    }

    public void TriggerExplosion()
    {
        GameObject obj = Instantiate(explosion);
        obj.transform.position = transform.position;
    }

    /// <summary>
    /// The delay equals the TimedPause length used in OnCollisionEnter2D, so removal lands as the
    /// pause ends.
    /// </summary>
    public void QueueDestruction(Bullet b)
    {
        StartCoroutine(QueueBulletDestruction(b, 0.144f));
    }

    /// <summary>
    /// Time is added only after each yield, so at least one frame passes even with a zero delay.
    /// </summary>
    IEnumerator QueueBulletDestruction(Bullet b, float delay)
    {
        float elapsed = 0;
        while (elapsed < delay)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }
        DestroyBullet(b);
    }

    /// <summary>
    /// With no argument, this bullet alone is removed. With a partner b, the sync bullet gets
    /// HandleDefend, or else the younger bullet (lower TimeAlive) gets HandleDefend and the older
    /// one HandleDestroy. With equal TimeAlive neither gets a call. This bullet is removed in every
    /// case; b is not deactivated here.
    /// </summary>
    public void DestroyBullet(Bullet b = null)
    {
        Transform rootBullet = transform.parent;

        if (b == null)
        {
            // Call handle destroy's on the bullet then remove this bullet
            if (OnBulletDestroyed != null)
                OnBulletDestroyed(bullet);
            bullet.HandleDestroy();

            RemoveBullet();
            return;
        }

        // Requires b.OriginalPlayer to have a PlayerData in its children.
        int otherPlayerID = b.OriginalPlayer.GetComponentInChildren<PlayerData>().PlayerID;

        //##// Call handle destroy's on the bullets then remove this bullet

        //##// If one is a sync, only destroy the other one
        if (!bullet.IsSyncBullet && b.IsSyncBullet)
        {
            b.HandleDefend();
        }
        else if (bullet.IsSyncBullet && !b.IsSyncBullet)
        {
            bullet.HandleDefend();
        }

        //##// Then destroy the oldest bullet
        else if (bullet.TimeAlive < b.TimeAlive)
        {
            // Use HandleDefend so the point is granted
            bullet.HandleDefend();
            b.HandleDestroy();
        }
        else if (bullet.TimeAlive > b.TimeAlive)
        {
            // Use HandleDefend so the point is granted
            b.HandleDefend();

            bullet.HandleDestroy();
        }

        //##// Only the bullet with the lower player id
        //##// reports the hit with another bullet
        if (bullet.OriginalPlayer.GetComponentInChildren<PlayerData>().PlayerID < otherPlayerID && OnBulletHit != null)
            OnBulletHit(bullet.gameObject);

        if (OnBulletDestroyed != null)
            OnBulletDestroyed(bullet);
        bullet.HandleDestroy();

        RemoveBullet();
    }

    void RemoveBullet()
    {
        // Spawns the explosion before Deactivate, while the position is still valid.
        TriggerExplosion();

        bullet.Deactivate();
        elapsed = 0;
        counterElapsed = 0;
        collisionProcessed = false;
    }

    void ReflectBullet(Collision2D c)
    {
        if (bullet != null)
            bullet.Reflect(c);
    }

    // Get Bullet Component
    public Bullet Bullet
    {
        get { return bullet; }
    }

    // Represents the root player of the bullet
    // Cannot hit other bullets whilst this is still set
    public GameObject Player
    {
        // A player with PlayerID 3 puts the bullet on the layer named "Bullet3"; null resets the
        // ID to -1 and the layer to 20.
        set 
        {
            if(value != null)
            {
                playerId = value.GetComponentInChildren<PlayerData>().PlayerID;
                gameObject.layer = LayerMask.NameToLayer("Bullet" + playerId);
            }
            else
            {
                playerId = -1;
                gameObject.layer = 20;
            }
        }
    }

    /// <summary>
    /// Write-only; used by the partner bullet in OnCollisionEnter2D so both sides skip a second
    /// resolution.
    /// </summary>
    public bool CollisionProcessed
    {
        set { collisionProcessed = value; }
    }
}
