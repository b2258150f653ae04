/*
 * Steers the parent Bullet toward one visible player detected by a trigger collider. A player
 * qualifies if it is not the shooter, its MeshRenderer is enabled, and its angle from the parent's
 * up axis is under half of fieldOfViewAngle times seekMod. Among qualifying players, a closer one
 * replaces the current activeTarget. While primaryTarget is set and visible, every other player is
 * ignored. Update then bends the bullet's Direction toward the target each frame and drops the
 * target once its renderer is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletSeek : MonoBehaviour
{
    // Field of View
    public float fieldOfViewAngle = 110f;
    /// <summary>
    /// Lerp factor per second: at 60 fps, t = 10 / 60 ≈ 0.167 of the gap is closed each frame; Lerp
    /// clamps t at 1.
    /// </summary>
    public float rotationSpeed = 10f;
    /// <summary>
    /// Scales the cone; with seekMod 0.5 the half-angle is 110 × 0.5 × 0.5 = 27.5°.
    /// </summary>
    private float seekMod = 1.0f;

    // Private Variables
    private GameObject primaryTarget;
    private GameObject activeTarget;
    /// <summary>
    /// Update removes destroyed entries from this list each frame.
    /// </summary>
    private List<GameObject> targets;
    private Bullet bullet;
    private Vector2 targetDirection;

    // Unity Functions
    void Awake()
    {
        // The Bullet lives on this object or a parent; Update and the trigger callbacks measure
        // from the parent's transform.
        bullet = GetComponentInParent<Bullet>();
        targets = new List<GameObject>();
    }

    void Start()
    {
        activeTarget = null;
        primaryTarget = null;
        seekMod = 1.0f;
    }

    void OnEnable()
    {
        // Toggling the collider with the component stops trigger callbacks while seeking is
        // disabled.
        GetComponent<CircleCollider2D>().enabled = true;
    }

    void OnDisable()
    {
        GetComponent<CircleCollider2D>().enabled = false;
    }

    void Update()
    {
        Transform bulletTransform = transform.parent;
        // Without a parent there is no bullet transform to steer, so the frame is skipped.
        if(bulletTransform == null)
        {
            return;
        }

        for (int i = 0; i < targets.Count; ++i)
        {
            if (targets[i] == null)
            {
                targets.Remove(targets[i]);
                // Stepping back re-checks the element that shifted into the removed slot.
                --i;
            }
        }

        targetDirection = Vector2.zero;

        // A target whose renderer is hidden, for example a dead player, is dropped.
        if (activeTarget != null && activeTarget.GetComponentInChildren<MeshRenderer>().enabled)
        {
            Vector2 bulletPos = bulletTransform.position;
            Vector2 activeTargetPos = activeTarget.transform.position;

            Vector2 direction = activeTargetPos - bulletPos;
            targetDirection = direction.normalized;

            // Blending the normalized directions turns the bullet gradually rather than snapping
            // it toward the target.
            Vector2 newDir = Vector2.Lerp(bullet.Direction, targetDirection, Time.deltaTime * rotationSpeed);
            bullet.Direction = newDir.normalized;
        }
        else
        {
            activeTarget = null;
        }
    }

    public void OnTriggerEnter2D(Collider2D c)
    {
        Transform bulletTransform = transform.parent; 
        GameObject other = c.gameObject;

        // If other is player, and visible, and not the shooter,
        // Find player target with closest sprite
        if (other.CompareTag("Player") &&
            other != bullet.Player &&
            other.GetComponentInChildren<MeshRenderer>().enabled)
        {
            // If primary is set, earlier inputs take precedence on 
            if (primaryTarget != null && primaryTarget.GetComponentInChildren<MeshRenderer>().enabled && other != primaryTarget)
                return;

            Vector2 targetDir = other.transform.position - bulletTransform.position;
            Vector2 dirNormalized = targetDir.normalized;
            float angleDifference = Vector2.Angle(dirNormalized, bulletTransform.up);

            // The comparison is strict, so a player exactly on the cone edge does not qualify.
            if (angleDifference < (fieldOfViewAngle * seekMod * 0.5f) )
            {
                if (activeTarget == null)
                {
                    activeTarget = other;
                }
                else if(other != activeTarget)
                {
                    // Switches only when the new player is strictly closer than the current
                    // target.
                    if ((activeTarget.transform.position - bulletTransform.position).magnitude > targetDir.magnitude)
                        activeTarget = other;
                }
            }
        }
    }

    /// <summary>
    /// Unlike OnTriggerEnter2D, this also drops the active target once it leaves the cone while
    /// still inside the collider.
    /// </summary>
    public void OnTriggerStay2D(Collider2D c)
    {
        Transform bulletTransform = transform.parent;
        GameObject other = c.gameObject;

        if (other.CompareTag("Player"))
        {
            // If primary is set, earlier inputs take precedence on 
            if (primaryTarget != null && primaryTarget.GetComponentInChildren<MeshRenderer>().enabled && other != primaryTarget)
                return;
            
            // If other is player, and visible, and not the shooter,
            // Find player target with closest sprite

            if (other != bullet.Player &&
                other.GetComponentInChildren<MeshRenderer>().enabled)
            {
                Vector2 targetDir = other.transform.position - bulletTransform.position;
                Vector2 dirNormalized = targetDir.normalized;
                float angleDifference = Vector2.Angle(dirNormalized, bulletTransform.up);

                if (angleDifference < (fieldOfViewAngle * seekMod * 0.5f))
                {
                    if (activeTarget == null)
                    {
                        activeTarget = other;
                    }
                    else if (other != activeTarget)
                    {
                        if ((activeTarget.transform.position - bulletTransform.position).magnitude > targetDir.magnitude)
                            activeTarget = other;
                    }
                }
                else
                {
                    // if the object we're staying in range of was the active target,
                    // No longer use that as target
                    if (activeTarget == other)
                        activeTarget = null;
                }
            }
        }
    }

    /// <summary>
    /// Leaving the collider clears the target only if it was the active one.
    /// </summary>
    public void OnTriggerExit2D(Collider2D c)
    {
        GameObject other = c.gameObject;

        // If other is player and was our active target,
        // Remove us as an active target
        if (other.CompareTag("Player") && activeTarget == other)
            activeTarget = null;
    }

    /// <summary>
    /// Write-only; a visible primary target blocks every other player in both trigger callbacks.
    /// </summary>
    public GameObject PrimaryTarget
    {
        set { primaryTarget = value; }
    }

    /// <summary>
    /// Read and written by other code; it narrows or widens the cone on the next trigger check.
    /// </summary>
    public float SeekMod
    {
        get { return seekMod; }
        set { seekMod = value; }
    }
}
