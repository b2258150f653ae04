using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(PlayerData))]
[RequireComponent(typeof(PlayerInput))]
public class PlayerDeath : MonoBehaviour
{
    //PlayerDeathAction subscribers
    public PlayerDeathAction OnPlayerDeath;     //FallIntoHole - goes silent, SilentKill() - Kills, DeathEffect - visual FX
    public PlayerDeathAction OnSilentKill;      //FallIntoHole - effect on fade-complete, LatencyHandler - effect during latency compensation

    public PlayerDeathAction OnPlayerClear;     //The player is loaded for next round, 
    public PlayerDeathAction OnDeathByBullet;
    public PlayerDeathAction OnDeathByObstacle;
    public PlayerDeathAction OnDeathByPlayerCollision;
    public SpecificPlayerDeathAction OnSpecificPlayerDeath; //For special FX when dying next to a specific player/target
    public DirectionalPlayerDeathAction OnDirectionalDeathByObstacle;
    public DirectionalPlayerDeathAction OnDirectionalDeathByBullet;

    
    #region class variables

    private PlayerData playerData;          //need ref to our PlayerID

    private ImpactSquash impact;            //determinte when player is going to explode
    private bool waitingForImpact = false;

    private FallIntoHole holeFall;          //handle falling into black hole (not a normal death)

    private AudioSource audioSource;             //we play sounds
    [SerializeField] private AudioMixerGroup mixerGroup;//The mixer group for our sounds

    #region delegates

    public delegate void PlayerDeathAction();
    public delegate void SpecificPlayerDeathAction(GameObject go);
    public delegate void DirectionalPlayerDeathAction(Vector2 vector);

    #endregion

    #endregion //variables

    #region mono

    private void Awake()
    {
        playerData = GetComponent<PlayerData>();
        impact = GetComponent<ImpactSquash>();

        audioSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, false);
        audioSource.outputAudioMixerGroup = mixerGroup;

        // TriggerExplosion dereferences this, so ShowDeathEffect must be on the same object.
        deathEffect = GetComponent<ShowDeathEffect>();
        holeFall = GetComponent<FallIntoHole>();
    }

    /// <summary>
    /// Delegates run in subscription order, so the death sound and explosion play before
    /// OnSilentKill listeners run. A hole fall reaches SilentKill directly and skips both.
    /// </summary>
    void OnEnable()
    {
        OnPlayerDeath += PlayDeathSound;
        OnPlayerDeath += TriggerExplosion;
        OnPlayerDeath += SilentKill;
        // FallIntoHole must be on this object, because OnEnable and OnDisable dereference it
        // without a check.
        this.holeFall.OnFallComplete += SilentKill;
    }

    void OnDisable()
    {
        OnPlayerDeath -= PlayDeathSound;
        OnPlayerDeath -= TriggerExplosion;
        OnPlayerDeath -= SilentKill;
        this.holeFall.OnFallComplete -= SilentKill;
    }

    #endregion //mono

    // Called after the player has gone through death behaviour
    private void SilentKill()
    {
        if (OnSilentKill != null) OnSilentKill();
    }

    //For wallbounce and other indirect kills, do the crash behaviour, but also hand the check to the player HIT
    public void KillByObstacle()
    {
        // Raised before Kill. A zero velocity normalizes to a zero vector.
        if (OnDirectionalDeathByObstacle != null) OnDirectionalDeathByObstacle(GetComponent<PlayerThrust>().Velocity.normalized);
        GameObject hitter = GetComponent<CheckForIndirectKill>().HitBy;
        // A recorded hitter turns the crash into a defeat for this player and a wallop for the
        // hitter. OnDeathByObstacle is raised only for a plain crash.
        if (hitter != null)
        {
            Singleton<StatTracker>.Instance.IncrementStat(playerData.PlayerID, "Defeats");
            Singleton<StatTracker>.Instance.IncrementStat(hitter.GetComponentInChildren<PlayerData>().PlayerID, "Wallops");

            Kill();
        }
        else
        {
            Singleton<StatTracker>.Instance.IncrementStat(playerData.PlayerID, "Crashes");
            Kill();
            if (OnDeathByObstacle != null) OnDeathByObstacle();
        }
    }

    public void KillByCollision()
    {
        Singleton<StatTracker>.Instance.IncrementStat(playerData.PlayerID, "Crashes");
        Kill();
        if (OnDeathByPlayerCollision != null) OnDeathByPlayerCollision();
    }

    public void KillByBullet(Vector2 bulletVelocity)
    {
        if (OnDirectionalDeathByBullet != null) OnDirectionalDeathByBullet(bulletVelocity.normalized);
        Singleton<StatTracker>.Instance.IncrementStat(playerData.PlayerID, "Defeats");
        Kill();
        if (OnDeathByBullet != null) OnDeathByBullet();
    }

    /// <summary>
    /// Plays the same sound and explosion as a death but never raises OnPlayerDeath, so there is no
    /// OnSilentKill and no stat change.
    /// </summary>
    public void Clear()
    {
        if (!GetComponent<Renderer>().enabled) return; //Shields get in the way sometimes

        PlayDeathSound();
        TriggerExplosion();
        if (OnPlayerClear != null)
        {
            OnPlayerClear();
        }
    }

    public void Kill()
    {
        if (!GetComponent<Renderer>().enabled) return; //Shields get in the way sometimes

        // OnPlayerDeath fires first. OnSpecificPlayerDeath then gets the parent object, so this
        // object needs a parent transform.
        if (OnPlayerDeath != null) OnPlayerDeath();
        if (OnSpecificPlayerDeath != null) OnSpecificPlayerDeath(transform.parent.gameObject);
    }

    private void PlayDeathSound()
    {
        AudioClip deathFX = Singleton<PlayerAudioManager>.Instance.GetRandomDeathSFX(playerData.PlayerID);
        audioSource.PlayOneShot(deathFX);
    }

    #region animation

    private ShowDeathEffect deathEffect;

    private void TriggerExplosion()
    {
        deathEffect.TriggerExplosion();
    }
    #endregion
}
