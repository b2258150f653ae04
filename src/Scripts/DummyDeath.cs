/*
 * Spawns an explosion prefab at this object's position when the linked ship's PlayerDeath raises
 * OnPlayerDeath or OnPlayerClear, but only while the object lies inside the screen widened by
 * visibleMargin. The Player setter finds the PlayerDeath and re-subscribes. The Explosion setter
 * supplies the prefab. OnEnable and OnDisable keep the handlers attached only while the component
 * is active, and isSubscribed prevents the same handler being added twice.
 */
using UnityEngine;

// On a screen-wrap copy of a ship: when the ship blows up, the copy blows up too if it can be seen
// (a ship dying across a screen edge explodes on both sides).
public class DummyDeath : MonoBehaviour
{
    [SerializeField]
    private float visibleMargin = 60f;

    private GameObject explosion;
    private PlayerDeath playerDeath;
    private bool isSubscribed;

    private void OnEnable()
    {
        Subscribe();
    }

    private void OnDisable()
    {
        Unsubscribe();
    }

    private void Subscribe()
    {
        // Before Player has been set there is nothing to listen to, so OnEnable on a fresh copy
        // subscribes nothing; the Player setter subscribes later.
        if (isSubscribed || playerDeath == null)
        {
            return;
        }
        playerDeath.OnPlayerDeath += TriggerExplosion;
        playerDeath.OnPlayerClear += TriggerExplosion;
        isSubscribed = true;
    }

    private void Unsubscribe()
    {
        if (!isSubscribed)
        {
            return;
        }
        if (playerDeath != null)
        {
            playerDeath.OnPlayerDeath -= TriggerExplosion;
            playerDeath.OnPlayerClear -= TriggerExplosion;
        }
        isSubscribed = false;
    }

    private void TriggerExplosion()
    {
        if (explosion == null || !IsOnScreen())
        {
            return;
        }

        GameObject explosionObj = (GameObject)Instantiate(explosion);
        explosionObj.transform.position = transform.position;
    }

    private bool IsOnScreen()
    {
        Vector3 pos = transform.position;
        // The bounds are measured from the world origin, so with visibleMargin 60 a copy at x =
        // HalfScreenWidth + 30 still counts as visible, and one at HalfScreenWidth + 60 does not.
        return Mathf.Abs(pos.x) < C.HalfScreenWidth + visibleMargin && Mathf.Abs(pos.y) < C.HalfScreenHeight + visibleMargin;
    }

    public GameObject Player
    {
        set
        {
            // Detaches from the previous ship first, so a reassigned copy no longer explodes when
            // that ship dies.
            Unsubscribe();
            playerDeath = value != null ? value.GetComponentInChildren<PlayerDeath>() : null;
            // When the component is disabled or inactive, subscribing is left to the next
            // OnEnable.
            if (enabled && gameObject.activeInHierarchy)
            {
                Subscribe();
            }
        }
    }

    public GameObject Explosion
    {
        set { explosion = value; }
    }
}
