using UnityEngine;

/// <summary>
/// Orb at one end of a reflector wall. It raises OnOrbCollision when something hits it while the
/// wall is spawning, and the wall then cancels the spawn.
/// </summary>
public class ReflectorOrb : MonoBehaviour {

	//----------------
	//     Fields
	//----------------

	//Delegates
	public delegate void OrbCollisionAction();


	//Editor fields
	[SerializeField]
	private GameObject explosionPrefab;


	//Member fields
	private ParticleSystem explosion;
	private CircleCollider2D circleCollider;
	private bool wrapping;

	//Delegates
	public OrbCollisionAction OnOrbCollision;



	//----------------
	//    Methods
	//----------------

	void Awake()
	{
		//Initialize the explosion
		GameObject go = (GameObject) Instantiate(explosionPrefab);
		this.explosion = (ParticleSystem) go.GetComponent<ParticleSystem>();

		//Get components
		this.circleCollider = GetComponent<CircleCollider2D>();
	}

	void OnEnable()
	{
		// Explode and DisableCollider turn the collider off, so it has to be turned back on each
		// time the orb is reused.
		this.circleCollider.enabled = true;
		this.wrapping = false;

		//Ignore the parent's collider
		Physics2D.IgnoreCollision(this.circleCollider, this.transform.GetComponentInParent<BoxCollider2D>());
		//Ignore the other orb
		if(this.name == "LeftOrb")
		{
			Physics2D.IgnoreCollision(this.circleCollider, FindHelper.FindComponentInChild<CircleCollider2D>(this.transform.parent, "RightOrb"));
		}
		else
		{
			Physics2D.IgnoreCollision(this.circleCollider, FindHelper.FindComponentInChild<CircleCollider2D>(this.transform.parent, "LeftOrb"));
		}
	}

	public void OnCollisionEnter2D(Collision2D c)
	{
		//If a bullet hits the orb, kind of a hack since we aren't sure if we actually spawned correctly. When cancelling due to a bullet hit we explode both orbs and disable them.
		GameObject go = c.gameObject;

		Debug.Log(wrapping);

		//Checking for screen walls is an exception for screen wrap, otherwise does nothing.
		if(go.CompareTag("ScreenBound"))
		{
			// While wrapping, touching the screen bound does not cancel the spawn. Any other
			// object always does.
			if(!this.wrapping && this.OnOrbCollision != null)
			{
				this.OnOrbCollision();
			}
		}
		//Call OnOrbCollision on any other object
		else if(this.OnOrbCollision != null)
		{
			this.OnOrbCollision();
		}
	}

	public void OnCollisionExit2D(Collision2D c)
	{
		GameObject go = c.gameObject;

		// Once the orb leaves the screen bound, a later touch on the bound counts as a collision
		// again.
		if(go.CompareTag("ScreenBound") && wrapping)
		{
			this.wrapping = false;
		}
	}

	public void Explode()
	{
		this.explosion.transform.position = this.transform.position;
		this.explosion.Play();
		// With the collider off, the orb raises no more collisions after exploding.
		this.circleCollider.enabled = false;
	}

	public void DisableCollider()
	{
		this.circleCollider.enabled = false;
	}

	public bool Wrapping
	{
		set
		{
			this.wrapping = value;
		}
	}
}
