/*
 * Setting PlayerObject hooks the copy to the HandlePlayerHit on or above that ship and unhooks the
 * previous one; destroying the copy unhooks it too. Collisions with other Player-tagged objects
 * are forwarded through OnPlayerHit, while hits from the owner or the owner's parent are ignored.
 */
using UnityEngine;

// On a screen-wrap copy of a ship (tag "Dummy"): a ship bumping into the copy bumps into the real ship,
// so the owner's HandlePlayerHit hears about it through OnPlayerHit.
public class DummyCollision : MonoBehaviour
{
    public delegate void DummyCollisionAction(Collision2D collision);
    public event DummyCollisionAction OnPlayerHit;

    private GameObject playerObject;
    private HandlePlayerHit playerHit;

    private void OnDestroy()
    {
        UnregisterFromPlayer();
    }

    private void OnCollisionEnter2D(Collision2D c)
    {
        // enabled is checked because Unity still delivers collision callbacks to disabled
        // components.
        if (!enabled || playerObject == null)
        {
            return;
        }

        GameObject other = c.collider.gameObject;
        if (!other.CompareTag("Player") || IsOwnShip(other))
        {
            return;
        }

        if (OnPlayerHit != null)
        {
            OnPlayerHit(c);
        }
    }

    private bool IsOwnShip(GameObject go)
    {
        // The parent check treats a hit from the object the owner sits under as a hit from the
        // owner itself.
        return go == playerObject || (playerObject.transform.parent != null && go == playerObject.transform.parent.gameObject);
    }

    private void UnregisterFromPlayer()
    {
        if (playerHit != null)
        {
            playerHit.UnregisterDummyCollisionEvents(this);
            playerHit = null;
        }
    }

    public GameObject PlayerObject
    {
        get { return playerObject; }
        set
        {
            // Unregistering before the swap stops the old HandlePlayerHit from receiving this
            // copy's events.
            UnregisterFromPlayer();
            playerObject = value;
            if (playerObject != null)
            {
                playerHit = playerObject.GetComponentInParent<HandlePlayerHit>();
                if (playerHit != null)
                {
                    playerHit.RegisterDummyCollisionEvents(this);
                }
            }
        }
    }
}
