using UnityEngine;

public class BulletGravityPull : MonoBehaviour 
{
    // Private Variables
    private Hole targetHole;
    private Bullet bullet;

	// Unity Functions
	void Awake()
    {
        bullet = GetComponent<Bullet>();
	}

    // the hole's gravity well bends the bullet's course toward its centre
    void Update()
    {
        if (targetHole != null && targetHole.IsActive && bullet.IsActive && !Singleton<PauseManager>.Instance.Paused)
        {
            Vector2 toHole = targetHole.transform.position - transform.position;
            // Only the direction changes, never the speed. For example, speed 10 plus pull 5 ×
            // 0.02 s adds 0.1 toward the hole.
            Vector2 course = bullet.Direction * bullet.Velocity.magnitude + toHole.normalized * targetHole.GravityPull * Time.deltaTime;
            // A zero vector has no direction, so when the pull exactly cancels the course the
            // previous direction is kept.
            if (course != Vector2.zero)
            {
                bullet.Direction = course.normalized;
            }
        }
    }

    // Get or Set the currently targeted hole
    public Hole TargetHole
    {
        set { targetHole = value; }
    }
}
