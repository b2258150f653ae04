/*
 * Turns the hole's physics contacts into velocity changes: Bank records the new velocity during
 * collision callbacks, and FixedUpdate applies it once per step. After a reflection FixedUpdate
 * calls Shrink(0.8f), but after a push-off it does not. Sticky lines slow the hole while it
 * overlaps them.
 */
using UnityEngine;

public class HandleHoleCollision : MonoBehaviour {
	bool dirtyForces = false;
	bool shrink = true;
	Vector2 forces = Vector2.zero;
	Hole hole;
	
	void Awake() {
		hole = GetComponentInParent<Hole>();
	}
	
	#region Collision callbacks
	public void OnCollisionEnter2D(Collision2D c) {

		GameObject other = c.gameObject;
		if (other.CompareTag("BulletGuard") || 
			other.CompareTag("ScreenBound"))
		{
			Bank(c);						
		} else if (other.CompareTag("Reflector"))
		{
			ReflectorWall reflector = other.GetComponent<ReflectorWall>();
			reflector.ShowReflectEffect(c);
		}
	}
	
	public void OnTriggerEnter2D(Collider2D c) {

		GameObject other = c.gameObject;
		
		if (other.CompareTag("StickyLine"))
		{
			
			hole.SpeedMod = 0.37f;
		}
	}
	
	public void OnTriggerExit2D(Collider2D c) {

		GameObject other = c.gameObject;
		
		if (other.CompareTag("StickyLine"))
			hole.SpeedMod = 1.5f;
		
	}
	#endregion

	void FixedUpdate() {
		transform.localPosition = Vector3.zero;
		
		if (dirtyForces) {
			if (!shrink)
				forces = forces.normalized * 850f;
			hole.Velocity = forces;
			forces = Vector2.zero;
			dirtyForces = false;
			
			if (shrink)
				hole.Shrink(0.8f);
			else
				shrink = true;
		}
	}

	void Bank(Collision2D c) {

		foreach (ContactPoint2D contact in c.contacts) { 
			// A still hole, or one already pushed this step, is driven along the summed contact
			// normals, later scaled to 850, so a normal of (0, 1) gives (0, 850). A moving hole
			// heading into the surface is reflected instead; for example, velocity (5, 0) against
			// normal (-1, 0) becomes (-5, 0).
			if (hole.Velocity.magnitude == 0 || !shrink) {
				forces += contact.normal;
				shrink = false;
			} else if ((contact.normal.x < 0 && hole.Velocity.x > 0) || 
				(contact.normal.x > 0 && hole.Velocity.x < 0) ||
				(contact.normal.y < 0 && hole.Velocity.y > 0) ||
				(contact.normal.y > 0 && hole.Velocity.y < 0)) 
			{
							
				Vector2 reflect = Vector2.Reflect(hole.Velocity, contact.normal);				
				forces = reflect;
			}
			dirtyForces = true;
		}
	}
}
