/*
 * Trigger that detects players crossing a screen edge and dummies coming back inside. A Player
 * entering counts as a hit only when its centre lies past the portal on the side the warp offset
 * points to; subscribers get the object and the offset. A Dummy leaving with its centre strictly
 * inside a 1440 by 1080 area around the origin raises the exit event.
 */
using UnityEngine;

public class ScreenwrapPortal : MonoBehaviour
{
    [SerializeField]
    private Vector2 warpOffset = Vector2.zero;
    public PortalAction OnPortalHit;
    public PortalObjectAction OnPortalExit;
    public void OnTriggerEnter2D(Collider2D c)
    {
        if (c.CompareTag("Player"))
        {
            // Example: with offset x of -1440 and the portal at x = 720, a player centred at 710
            // is a hit, one at 730 is not.
            bool hitSide = false;
            if (warpOffset.x != 0)
            {
                if (warpOffset.x > 0)
                {
                    if (c.transform.position.x > transform.position.x)
                    {
                        hitSide = true;
                    }
                }
                else if (warpOffset.x < 0)
                {
                    if (c.transform.position.x < transform.position.x)
                    {
                        hitSide = true;
                    }
                }
            }
            else if (warpOffset.y != 0)
            {
                if (warpOffset.y > 0)
                {
                    if (c.transform.position.y > transform.position.y)
                    {
                        hitSide = true;
                    }
                }
                else if (warpOffset.y < 0)
                {
                    if (c.transform.position.y < transform.position.y)
                    {
                        hitSide = true;
                    }
                }
            }
            if (hitSide && OnPortalHit != null)
            {
                OnPortalHit(c.gameObject, warpOffset);
                hitSide = false;
            }
        }
    }
    public void OnTriggerExit2D(Collider2D c)
    {
        var go = c.gameObject;
        if (go.CompareTag("Dummy"))
        {
            // Bounds are exclusive: a dummy exactly at x = 720 or y = 540 does not count.
            if (go.transform.position.x > -720)
            {
                if (go.transform.position.x < 720)
                {
                    if (go.transform.position.y > -540)
                    {
                        if (go.transform.position.y < 540)
                        {
                            if (OnPortalExit != null)
                            {
                                OnPortalExit(go);
                            }
                        }
                    }
                }
            }
        }
    }
    
    public delegate void PortalAction(GameObject go, Vector2 v);
    public delegate void PortalObjectAction(GameObject go);
}
