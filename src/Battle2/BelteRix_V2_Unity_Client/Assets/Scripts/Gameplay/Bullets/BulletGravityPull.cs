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

    // Get or Set the currently targeted hole
    public Hole TargetHole
    {
        set { targetHole = value; }
    }
}
