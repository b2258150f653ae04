/*
 * Places a shadow sprite under the root player object, two parents up, and shows or hides it as
 * the player dies, spawns, respawns or falls into a hole. OnEnable subscribes Show and Hide to
 * whichever of those components exist under the player, and OnDisable removes the same handlers.
 * Update offsets the shadow in proportion to the player's position, clamped to maxOffset, then
 * counter-rotates the offset by the player's Rigidbody2D rotation.
 */
using UnityEngine;

public class DropShadow : MonoBehaviour
{
    [SerializeField] private Vector2 lightSource = Vector2.zero;
    [SerializeField] private Vector2 maxOffset = Vector2.zero;
    [SerializeField] private float screenMargin = 0.8f;

    // Transform of root parent
    private Transform player;
    private tk2dSpriteAnimator anim;

    // Unity Functions
    void Awake()
    {
        // Requires this object to sit two levels below the player root.
        player = transform.parent.parent;
        anim = GetComponent<tk2dSpriteAnimator>();
    }

    void OnEnable()
    {
        // Hide on Player Death
        PlayerDeath deathScript = player.GetComponentInChildren<PlayerDeath>();
        if (deathScript != null)
        {
            deathScript.OnPlayerDeath += Hide;
            deathScript.OnPlayerClear += Hide;
        }

        // Show on Player Spawn
        PlayerSpawn spawnScript = player.GetComponentInChildren<PlayerSpawn>();
        if (spawnScript != null)
        {
            spawnScript.OnPlayerSpawn += Show;
        }

        // Show on Player Respawn
        TimedRespawn timedRspScript = player.GetComponentInChildren<TimedRespawn>();
        if (timedRspScript != null)
        {
            timedRspScript.OnRespawn += Show;
        }

        if (player.GetComponentInChildren<FallIntoHole>() != null)
 {
            // Hide if fell into hole
            player.GetComponentInChildren<FallIntoHole>().OnFallComplete += Hide;
 }
    }

    void OnDisable()
    {
        PlayerDeath deathScript = player.GetComponentInChildren<PlayerDeath>();
        if (deathScript != null)
        {
            deathScript.OnPlayerDeath -= Hide;
            deathScript.OnPlayerClear -= Hide;
        }

        PlayerSpawn spawnScript = player.GetComponentInChildren<PlayerSpawn>();
        if (spawnScript != null)
        {
            spawnScript.OnPlayerSpawn -= Show;
        }

        TimedRespawn timedRspScript = player.GetComponentInChildren<TimedRespawn>();
        if (timedRspScript != null)
        {
            timedRspScript.OnRespawn -= Show;
        }

        if (player.GetComponentInChildren<FallIntoHole>() != null)
            player.GetComponentInChildren<FallIntoHole>().OnFallComplete -= Hide;
    }

    void Update()
    {
        // With screenMargin 0.8 the x divisor is 576, so a player at x = 288 gets half of
        // maxOffset.x; beyond 576 the offset is clamped.
        float offsetX = (player.position.x / (720.0f * screenMargin)) * maxOffset.x;
        float offsetY = (player.position.y / (540.0f * screenMargin)) * maxOffset.y;

        offsetX = Mathf.Clamp(offsetX, -maxOffset.x, maxOffset.x);
        offsetY = Mathf.Clamp(offsetY, -maxOffset.y, maxOffset.y);

        Vector3 pos = new Vector3(offsetX, offsetY, transform.localPosition.z);

        // Requires a Rigidbody2D on the player root.
        transform.localPosition = (Quaternion.Euler(0.0f, 0.0f, -player.GetComponent<Rigidbody2D>().rotation)) * pos;
    }

    // Hide / Show Functions
    void Show()
    {
        // Picks the shield animation when an active PlayerShield exists.
        if (player.GetComponentInChildren<PlayerShield>() != null && player.GetComponentInChildren<PlayerShield>().IsActive == true)
        {
            anim.Play("DropShadow_Shield");
        }
        else
        {
            anim.Play("DropShadow_Normal");
        }
        
        GetComponent<Renderer>().enabled = true;
    }

    void Hide()
    {
        GetComponent<Renderer>().enabled = false;
    }
}
