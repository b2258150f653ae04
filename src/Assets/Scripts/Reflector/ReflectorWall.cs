using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reflector wall that spawns by sending two orbs outward from its position, then fills a middle
/// bar and reflects on contact. It reports success, cancellation and depletion to its spawner
/// through the delegates.
/// </summary>
public class ReflectorWall : MonoBehaviour {

	//----------------
	//     Fields
	//----------------

	//Delegates
	public delegate void ReflectorWallAction(ReflectorWall reflector);


	//Member fields
	private TransitionManager transition;

	private BoxCollider2D boxCollider;

	private Transition leftOrbTransition;
	private Transition rightOrbTransition;

	private tk2dSprite leftOrbIcon;
	private tk2dSprite rightOrbIcon;

	private ReflectorOrb leftOrb;
	private ReflectorOrb rightOrb;
	
	private ReflectorLifeBar lifeBar;

	private GameObject leftBar, rightBar, middleBar;

	private Scale reflectEffectTop, reflectEffectBottom;

	private List<GameObject> collidingPlayers;

	private ChangeColor middleBarColor, leftOrbColor, rightOrbColor;

    //Editor fields
    [SerializeField]
    private Color activeColor = Color.white;
    [SerializeField]
    private Color inactiveColor = Color.black;

	//Constants
	private readonly Vector3 LeftOrbOffset = new Vector3(-110.0f, 0.0f);
	private readonly Vector3 RightOrbOffset = new Vector3(110.0f, 0.0f);
	private readonly Vector3 PositionOffset = new Vector3(0.0f, -175.0f);

	//Delegates
	public ReflectorWallAction OnSuccessfulSpawn;
	public ReflectorWallAction OnCancelledSpawn;
	public ReflectorWallAction OnLifebarTransitionIn;
	public ReflectorWallAction OnReflectorWallDepleted;



	//----------------
	//    Methods
	//----------------

	void Awake()
	{
		this.transition = GetComponent<TransitionManager>();

		this.boxCollider = GetComponent<BoxCollider2D>();

		Transform arcLeftTransform = FindHelper.FindChild(this.transform, "LeftOrb");
		Transform arcRightTransform = FindHelper.FindChild(this.transform, "RightOrb");

		if(arcLeftTransform != null)
		{
			this.leftOrbTransition = arcLeftTransform.GetComponent<Transition>();
			this.leftOrbIcon = FindHelper.FindComponentInChild<tk2dSprite>(arcLeftTransform, "Icon");
			this.leftOrbColor = arcLeftTransform.GetComponent<ChangeColor>();
			this.leftOrb = arcLeftTransform.GetComponent<ReflectorOrb>();
		}
		if(arcRightTransform != null)
		{
			this.rightOrbTransition = arcRightTransform.GetComponent<Transition>();
			this.rightOrbIcon = FindHelper.FindComponentInChild<tk2dSprite>(arcRightTransform, "Icon");
			this.rightOrbColor = arcRightTransform.GetComponent<ChangeColor>();
			this.rightOrb = arcRightTransform.GetComponent<ReflectorOrb>();
		}

		// These bars must exist. A missing child fails here, because .gameObject is read without a
		// null check.
		this.leftBar = FindHelper.FindChild(this.transform, "LeftBar").gameObject;
		this.rightBar = FindHelper.FindChild(this.transform, "RightBar").gameObject;
		this.middleBar = FindHelper.FindChild(this.transform, "MiddleBar").gameObject;

		this.lifeBar = this.GetComponentInChildren<ReflectorLifeBar>();

		this.reflectEffectTop = FindHelper.FindComponentInChild<Scale>(this.transform, "ReflectEffectTop");
		this.reflectEffectBottom = FindHelper.FindComponentInChild<Scale>(this.transform, "ReflectEffectBottom");

		this.middleBarColor = middleBar.GetComponent<ChangeColor>();

		this.collidingPlayers = new List<GameObject>();

	}

	void OnEnable()
	{
		//Listen for collisions with the orbs (cancels the spawn)
		this.leftOrb.OnOrbCollision += HandleOrbCollision;
		this.rightOrb.OnOrbCollision += HandleOrbCollision;

		this.lifeBar.OnLifeDepleted += HandleLifeDepleted;
	}

	void OnDisable()
	{
		// Matches the subscriptions in OnEnable, so a reused wall never holds handlers twice.
		this.leftOrb.OnOrbCollision -= HandleOrbCollision;
		this.rightOrb.OnOrbCollision -= HandleOrbCollision;

		this.lifeBar.OnLifeDepleted -= HandleLifeDepleted;
	}

	/// <summary>
	/// Both orbs share this handler. A hit on either one explodes both and cancels the whole spawn
	/// after a short delay.
	/// </summary>
	private void HandleOrbCollision()
	{
		this.leftOrb.Explode();
		this.rightOrb.Explode();
		StartCoroutine("QueueCancelSpawn");	
	}
	
	private void HandleLifeDepleted()
	{
		if(this.OnReflectorWallDepleted != null)
		{
			OnReflectorWallDepleted(this);
		}
	}

	public void Update()
	{
		if(this.collidingPlayers != null)
		{
			Debug.Log(this.collidingPlayers.Count);
		}
	}
	
	//Spawn the reflector in its current position
	public void Spawn(bool screenwrap)
	{
		//Calculate orb positions
		Vector3 leftOrbWorldPosition = this.transform.position;
		Vector3 rightOrbWorldPosition = this.transform.position;
		Vector3 thisWorldPosition = this.transform.position;
		Vector3 parentWorldPosition = this.transform.position;
		
		// The offsets are rotated by the wall's z angle. At z = 0 the left orb targets position +
		// (-110, -175) and the wall moves to position + (0, -175). At z = 90 the left offset
		// becomes (175, -110).
		leftOrbWorldPosition += Quaternion.AngleAxis(this.transform.eulerAngles.z, Vector3.forward) * (LeftOrbOffset + PositionOffset);
		rightOrbWorldPosition += Quaternion.AngleAxis(this.transform.eulerAngles.z, Vector3.forward) * (RightOrbOffset + PositionOffset);
		thisWorldPosition += Quaternion.AngleAxis(this.transform.eulerAngles.z, Vector3.forward) * PositionOffset;
		
		//Determine wrapping state preemptively
		this.leftOrb.Wrapping = screenwrap;
		// This is set before the transitions start, so screen-bound contacts during the enter
		// transition do not cancel the spawn.
		this.rightOrb.Wrapping = screenwrap;
		
		//Setup target positions
		this.transform.position = thisWorldPosition;
		
		this.leftOrbTransition.WorldOnScreenPosition = leftOrbWorldPosition;
		this.leftOrbTransition.WorldOffScreenPosition = this.transform.position;
		// Moving this transform above also moves the orbs, so they are put back at the wall's
		// original position. They travel from there to their on-screen targets.
		this.leftOrbTransition.transform.position = parentWorldPosition;

		this.rightOrbTransition.WorldOnScreenPosition = rightOrbWorldPosition;
		this.rightOrbTransition.WorldOffScreenPosition = this.transform.position;
		this.rightOrbTransition.transform.position = parentWorldPosition;
		
		//Setup listeners
		this.transition.StartEnter();
		// FinishSpawn runs once the wall's own enter transition completes.
		this.transition.OnComplete += FinishSpawn;

		// Success timing depends only on the left orb's transition finishing.
		this.leftOrbTransition.OnComplete += ConsiderSpawnSuccessful;

		this.reflectEffectTop.gameObject.SetActive(false);
		this.reflectEffectBottom.gameObject.SetActive(false);
	}

	private void FinishSpawn()
	{
		this.transition.OnComplete -= FinishSpawn;


		//Ensure that orbs can no longer be destroyed
		this.leftOrb.DisableCollider();
		// After the enter transition finishes, the orbs can no longer cancel the spawn.
		this.rightOrb.DisableCollider();

		this.EnableCollider();

		ShowMiddleBar();
	}
	
	private void ConsiderSpawnSuccessful(Transition t)
	{
		this.leftOrbTransition.OnComplete -= ConsiderSpawnSuccessful;
		
		// These are started by name so they can be stopped by name. Success is reported 0.08 s
		// after the left orb arrives, and the lifebar notice after 0.7 s.
		StartCoroutine("SuccessGracePeriod");
		StartCoroutine("NotifyLifebarTransition");
	}
	
	//Wait for a period before considering the spawn as successful
	private IEnumerator SuccessGracePeriod()
	{
		//The amount of time between successful spawn and the end of the level.
		float maxTime = 0.08f;
		float elapsed = 0.0f;
		
		while(elapsed < maxTime)
		{
			yield return null;
			// Time.deltaTime is scaled, so under slow motion these waits last longer in real time.
			// At timeScale 0.5, the 0.08 s wait takes 0.16 s.
			elapsed += Time.deltaTime;
		}
		
		//Tell the spawner that we were successfully created
		if(this.OnSuccessfulSpawn != null)
		{
			this.OnSuccessfulSpawn(this);
		}
	}
	
	private IEnumerator NotifyLifebarTransition()
	{
		float notifyDelay = 0.7f;
		float elapsed = 0.0f;
		
		while(elapsed < notifyDelay)
		{
			yield return null;
			elapsed += Time.deltaTime;
		}
		
		//Tell the spawner that we are transitioning into lifebar mode and that they may start another initial lifebar
		if(this.OnLifebarTransitionIn != null)
		{
			this.OnLifebarTransitionIn(this);
		}
	}
	
	private IEnumerator QueueCancelSpawn()
	{
		//The amount of time a player has to steer out of the way
		float oneFrame = 0.08f;
		// Waits 0.08 s of scaled time, about five frames at 60 fps, before cancelling.
		float elapsed = 0.0f;
		
		while(elapsed < oneFrame)
		{
			yield return null;
			elapsed += Time.deltaTime;
		}
		
		CancelSpawn();
	}
	
	//Force the reflect wall to go back into its starting position.
	private void CancelSpawn()
	{
		//Unsubscribe from all possible events
		this.transition.OnComplete -= FinishSpawn;
		// Removing a delegate that was never added does nothing, so every possible handler is
		// removed whatever state the spawn is in.
		this.transition.OnComplete -= CancelSpawn;

		this.leftOrbTransition.OnComplete -= ConsiderSpawnSuccessful;

		this.transition.ForceOffScreen();
		
		// This deactivates the game object. That stops any pending grace-period coroutines, so
		// OnSuccessfulSpawn cannot fire after a cancel.
		ResetTransition();
		
		if(this.OnCancelledSpawn != null)
		{
			this.OnCancelledSpawn(this);
		}
	}

	//Force this reflector to despawn, it is an error if this reflector was not spawned.
	public void ForceDespawn()
	{
		//Ensure all transitions are played
		this.Despawn();

		//Unsubscribe from all transition events
		this.transition.OnComplete -= Deactivate;
		// Despawn subscribed Deactivate. It is swapped for FinishForceDespawn so the forced path
		// also resets the bars and colors.
		this.transition.OnComplete += FinishForceDespawn;

		// Raised right away, before the exit transition has finished.
		if(this.OnCancelledSpawn != null)
		{
			this.OnCancelledSpawn(this);
		}
	}

	//Finish handling the despawn, this called only during a forced despawn.
	private void FinishForceDespawn()
	{
		//Unsubscribe from the event
		this.transition.OnComplete -= FinishForceDespawn;

		//Make sure we don't call this callback again
		this.ResetTransition();

		//Deactivate this gameObject
		this.Deactivate();

		// ResetTransition has left the middle bar inactive, so SetColor would do nothing here. The
		// inactive color is therefore applied directly to the sprites.
		this.reflectEffectTop.gameObject.SetActive(false);
		this.reflectEffectBottom.gameObject.SetActive(false);
		this.middleBarColor.Deactivate();
		leftOrbColor.Deactivate();
		rightOrbColor.Deactivate();
		this.middleBar.GetComponent<tk2dSprite>().color = this.inactiveColor;
		this.leftOrb.GetComponent<tk2dSprite>().color = this.inactiveColor;
		this.rightOrb.GetComponent<tk2dSprite>().color = this.inactiveColor;
	}

	//Reset the bars back to the enter state, this function should only be called after the reflector bar transition has completed
	private void ResetTransition()
	{
		//Activate all bars
		this.middleBar.SetActive(true);
		this.leftBar.SetActive(true);
		this.rightBar.SetActive(true);
		
		//Force bars into starting location, disable middle bar
		this.middleBar.GetComponent<Transition>().ForceOffScreen();
		this.leftBar.GetComponent<Transition>().ForceOffScreen();
		this.rightBar.GetComponent<Transition>().ForceOffScreen();
		// The middle bar stays hidden until ShowMiddleBar. The side bars stay active, ready for
		// the next spawn's burst.
		this.middleBar.SetActive(false);
		this.leftBar.SetActive(true);
		this.rightBar.SetActive(true);
		
		// Deactivating the wall also runs OnDisable, which drops the orb and lifebar listeners.
		this.gameObject.SetActive(false);
	}

	public void Despawn()
	{
		//Remove an events listeners, if they exist, prepping for the exit transition
		this.transition.OnComplete -= EnableCollider;
		this.transition.OnComplete -= FinishSpawn;
		this.transition.OnComplete -= ShowMiddleBar;
		this.leftOrbTransition.OnComplete -= ConsiderSpawnSuccessful;
		
		//Play exit transition, call deactivate once complete
		//(this way we don't later call the cancelspawn function successfully, despite the transition being long under way)
		this.lifeBar.Deactivate();
		this.transition.StopEnter();
		this.transition.StartExit();
		this.transition.OnComplete += Deactivate;
		// The trigger state is cleared and the collider disabled, so nothing reflects or passes
		// through during the exit.
		this.boxCollider.isTrigger = false;
		this.boxCollider.enabled = false;
		// This only takes effect if the middle bar is still active.
		this.SetColor(this.inactiveColor);
		this.reflectEffectTop.gameObject.SetActive(false);
		this.reflectEffectBottom.gameObject.SetActive(false);
	}
	
	public void DecreaseLife()
	{
		this.lifeBar.DecreaseLife();
	}
	
	public void IncreaseLife()
	{
		this.lifeBar.ResetToMax();
	}
	
	private void Deactivate()
	{
		this.transition.OnComplete -= Deactivate;

		// This clears the list so the next spawn starts with no intersecting players, which
		// AddPlayer's empty check relies on.
		this.collidingPlayers.Clear();

		this.gameObject.SetActive(false);
	}
	
	private void EnableCollider()
	{
		this.transition.OnComplete -= EnableCollider;
		
		this.boxCollider.enabled = true;
	}
	
	private void DisableCollider()
	{
		this.boxCollider.enabled = false;
	}
	
	private void ShowMiddleBar()
	{
		// The side bars are hidden and the middle bar is forced fully on screen, giving the
		// burst-then-fill look.
		this.transition.OnComplete -= ShowMiddleBar;
		
		//By splitting the middle and side bars, we can have a side bar "burst" out and then the center bar fill
		this.middleBar.SetActive(true);
		this.middleBar.GetComponent<Transition>().ForceOnScreen();
		this.leftBar.SetActive(false);
		this.rightBar.SetActive(false);

		// This must come after the middle bar is activated, or SetColor ignores it.
		this.SetColor(this.activeColor);
		
		this.lifeBar.Activate();

		this.reflectEffectTop.gameObject.SetActive(true);
		this.reflectEffectBottom.gameObject.SetActive(true);
	}
	
	//Determine where the collision occured and trigger an effect from that point
	public void ShowReflectEffect(Collision2D c)
	{
		//0 is top, 1 is bottom
		bool useBottom = false;
		
		// Requires the collision to have at least one contact point.
		ContactPoint2D cp = c.contacts[0];
		//Note that this normal is in world space
		Vector2 wNormal = cp.normal;

		//Determine whether to use the top or bottom
		float a = -transform.eulerAngles.z * Mathf.Deg2Rad;
		// Rotates the world normal by minus the wall's angle into the wall's frame. At z = 90, the
		// world normal (1, 0) becomes (0, -1), so the bottom effect plays.
		float cosine = Mathf.Cos(a);
		float sine = Mathf.Sin(a);
		//Use the dot product of the relative normal and the world normal to decide which is the top and which is the bottom
		Vector2 rNormal = new Vector2((wNormal.x * cosine - wNormal.y * sine), (wNormal.x * sine + wNormal.y * cosine));
		// A normal with y exactly 0 uses the top effect.
		if(rNormal.y < 0)
		{
			useBottom = true;
		}
		
		//Animate the appropriate top or bottom component
		if(useBottom)
		{
			reflectEffectBottom.TargetScale = Vector2.one;
			reflectEffectBottom.EaseType = Interpolate.EaseType.EaseOutElastic;
			reflectEffectBottom.duration = 0.08f;
			reflectEffectBottom.OnScaleFinish += FinishBottomEffect;
			
			reflectEffectBottom.Activate();
		}
		else
		{
			reflectEffectTop.TargetScale = Vector2.one;
			reflectEffectTop.EaseType = Interpolate.EaseType.EaseOutElastic;
			reflectEffectTop.duration = 0.08f;
			reflectEffectTop.OnScaleFinish += FinishTopEffect;
			
			reflectEffectTop.Activate();
		}
	}
	
	private void FinishBottomEffect()
	{
		reflectEffectBottom.OnScaleFinish -= FinishBottomEffect;
		
		// The second phase of the effect. The first phase pops to full scale in 0.08 s. This one
		// shrinks the height to 0.18 over 0.33 s.
		reflectEffectBottom.TargetScale = new Vector2(1.0f, 0.18f);
		reflectEffectBottom.EaseType = Interpolate.EaseType.EaseOutCirc;
		reflectEffectBottom.duration = 0.33f;
		
		reflectEffectBottom.Activate();
	}
	
	private void FinishTopEffect()
	{
		reflectEffectTop.OnScaleFinish -= FinishTopEffect;
		
		reflectEffectTop.TargetScale = new Vector2(1.0f, 0.18f);
		reflectEffectTop.EaseType = Interpolate.EaseType.EaseOutCirc;
		reflectEffectTop.duration = 0.33f;
		
		reflectEffectTop.Activate();
	}

	public void AddPlayer(GameObject go)
	{
		// Duplicate adds are ignored, so each player's death listeners are added only once.
		if(!this.collidingPlayers.Contains(go))
		{
			//Start listening for player death or disintegration
			go.GetComponentInChildren<PlayerDeath>().OnSpecificPlayerDeath += HandlePlayerDeath;
			go.GetComponentInChildren<FallIntoHole>().OnSpecificFallComplete += HandlePlayerDeath;

			// This is checked before the Add, so only the first intersecting player makes the wall
			// pass-through.
			if(collidingPlayers.Count == 0)
			{
				//Deactivate this reflector
				this.DeactivateReflector();
			}
			collidingPlayers.Add(go);
		}
	}

	public void RemovePlayer(GameObject go)
	{
		if(collidingPlayers.Contains(go))
		{
			go.GetComponentInChildren<PlayerDeath>().OnSpecificPlayerDeath -= HandlePlayerDeath;
			go.GetComponentInChildren<FallIntoHole>().OnSpecificFallComplete -= HandlePlayerDeath;

			collidingPlayers.Remove(go);

			// The wall reflects again only once the last intersecting player has left.
			if(collidingPlayers.Count == 0)
			{
				//Reactivate this reflector
				this.ReactivateReflector();
			}
		}
	}

	/// <summary>
	/// A player who dies or falls while inside the wall is removed, so the wall does not stay
	/// pass-through.
	/// </summary>
	private void HandlePlayerDeath(GameObject go)
	{
		this.RemovePlayer(go);
	}

	public void DeactivateReflector()
	{
		//Disable the boxcollider whilst the player is intersecting it
		this.boxCollider.isTrigger = true;
		
		//Disable reflect VFX
		this.reflectEffectTop.gameObject.SetActive(false);
		// The wall is turned into a trigger so intersecting players pass through while their
		// contacts are still reported.
		this.reflectEffectBottom.gameObject.SetActive(false);
		
		//Show inactive color
		this.SetColor(this.inactiveColor);
	}

	public void ReactivateReflector()
	{
		this.boxCollider.isTrigger = false;
		this.reflectEffectTop.gameObject.SetActive(true);
		this.reflectEffectBottom.gameObject.SetActive(true);
		this.SetColor(this.activeColor);
	}

	//Set the lifebar and orb color, needs to be wrapped as the middle color might be inactive
	private void SetColor(Color c)
	{
		// While the middle bar is inactive, before the spawn finishes or after a reset, color
		// changes are skipped.
		if(this.middleBar.gameObject.activeInHierarchy)
		{
			this.middleBarColor.TargetColor = this.rightOrbColor.TargetColor = this.leftOrbColor.TargetColor = c;
			this.middleBarColor.Activate();
			this.leftOrbColor.Activate();
			this.rightOrbColor.Activate();
		}
	}

	//---------------------
	// Getters and Setters
	//---------------------
	
	public int MaxLife
	{
		set
		{
			this.lifeBar.maxLife = value;
		}
	}

	public tk2dSprite Icon
	{
		set
		{
			// Only the sprite id is taken from value. Each icon looks it up in its own sprite
			// collection.
			this.leftOrbIcon.SetSprite(value.spriteId);
			this.rightOrbIcon.SetSprite(value.spriteId);
		}
	}
}
