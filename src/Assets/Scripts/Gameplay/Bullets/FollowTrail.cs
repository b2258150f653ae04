/*
 * Keeps this object trailing a target: on enable it snaps onto the target, then each frame it
 * moves 75% of the way to a point minDistance behind the target along the target's up axis,
 * keeping its own z.
 */
using UnityEngine;

public class FollowTrail : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private float minDistance;

	// Unity Functions
	void OnEnable ()
    {
        transform.position = target.position;
    }

    void Update()
    {
        FollowTarget();
    }

    void FollowTarget()
    {
        Vector2 trail = target.position - target.up * minDistance;
        Vector2 pos = Vector2.Lerp(transform.position, trail, 0.75f);
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }
}
