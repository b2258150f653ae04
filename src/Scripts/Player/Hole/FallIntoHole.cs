/*
 * Animates a ship being sucked into a hole: it is pulled toward the hole's centre while shrinking
 * to nothing over fallDuration. It then reports completion, or cancels if the hole disappears
 * first. Setting TargetHole to a hole starts the fall, and setting it to null cancels it.
 * PlayerDeath and PlayerSpawn events stop the animation or reset the state, and the same hole
 * cannot trigger a second fall until Clear runs. The coroutine is started and stopped by its
 * string name "Fall".
 */
using UnityEngine;
using System.Collections;

public class FallIntoHole : MonoBehaviour 
{
	public delegate void FallAction();
	public delegate void SpecificFallAction(GameObject go);
	public event FallAction OnFallStart;
	public event FallAction OnFallComplete;
	public event FallAction OnFallCancelled;
	public event SpecificFallAction OnSpecificFallComplete;

	[SerializeField] private float fallDuration = 0.5f;
	[SerializeField] private Interpolate.EaseType fallEaseType = Interpolate.EaseType.EaseInQuad;

	private GameObject targetHole = null;	// the hole we fell into; stays set until we spawn again
	private Hole hole;
	private bool isFalling = false;
	private Vector3 origScale = Vector3.one;

	private PlayerDeath playerDeath;
	private PlayerSpawn playerSpawn;
	private Rigidbody2D rbody;

	#region INITIALIZATION
	private void Awake()
	{
		playerDeath = GetComponent<PlayerDeath>();
		playerSpawn = GetComponent<PlayerSpawn>();
		rbody = GetComponentInParent<Rigidbody2D>();
	}
	#endregion

	#region EVENT REGISTRATION
	private void OnEnable()
	{
		if (playerDeath != null) {
			playerDeath.OnPlayerDeath += StopFalling;
			playerDeath.OnPlayerClear += Clear;
		}
		if (playerSpawn != null) {
			playerSpawn.OnPlayerSpawn += Clear;
		}
	}

	private void OnDisable()
	{
		if (playerDeath != null) {
			playerDeath.OnPlayerDeath -= StopFalling;
			playerDeath.OnPlayerClear -= Clear;
		}
		if (playerSpawn != null) {
			playerSpawn.OnPlayerSpawn -= Clear;
		}
	}
	#endregion

	#region FALLING
	/// <summary>
	/// origScale is recorded before the fall begins so that CancelFall can restore it and the
	/// shrink can be computed from it.
	/// </summary>
	private void StartFalling(GameObject holeObject)
	{
		targetHole = holeObject;
		hole = holeObject.GetComponentInParent<Hole>();
		origScale = transform.localScale;
		isFalling = true;

		if (OnFallStart != null) {
			OnFallStart();
		}

		// Stopping by name first guarantees only one Fall coroutine runs; this works because it is
		// also started by name.
		StopCoroutine("Fall");
		StartCoroutine("Fall");
	}

	private IEnumerator Fall()
	{
		// Moves the parent ship object when there is one, while only this object's own scale
		// shrinks.
		Transform ship = transform.parent != null ? transform.parent : transform;
		Vector3 startPos = ship.position;
		EaseParams fallParams = new EaseParams();
		fallParams.StartValue = 0f;
		fallParams.EndValue = 1f;
		fallParams.Duration = fallDuration;
		Interpolate.Function ease = Interpolate.Ease(fallEaseType);

		while (fallParams.Elapsed < fallParams.Duration) {
			// Yields before the first step, so nothing moves on the frame the fall starts.
			yield return null;

			// Paused frames add no elapsed time, so the fall resumes where it stopped.
			if (Singleton<PauseManager>.Instance.Paused) {
				continue;
			}

			// the hole collapsed before swallowing us: we got away
			if (hole == null || targetHole == null || !hole.IsActive || !targetHole.activeInHierarchy) {
				CancelFall();
				yield break;
			}

			fallParams.Elapsed += Time.deltaTime;
			// fraction runs from 0 to 1 over fallDuration. At 0.5 the ship sits halfway between
			// startPos and the hole centre at half its x and y scale, and z is kept.
			float fraction = ease(fallParams);

			// get pulled into the (possibly moving) centre of the hole while shrinking
			Vector3 centre = targetHole.transform.position;
			Vector3 pos = Vector3.Lerp(startPos, new Vector3(centre.x, centre.y, startPos.z), fraction);
			ship.position = pos;
			// The rigidbody is pinned to the same point with zero velocity so that physics does
			// not drag the ship away from the lerped position.
			if (rbody != null) {
				rbody.velocity = Vector2.zero;
				rbody.position = pos;
			}
			transform.localScale = new Vector3(origScale.x * (1f - fraction), origScale.y * (1f - fraction), origScale.z);
		}

		CompleteFall();
	}

	private void CompleteFall()
	{
		isFalling = false;
		// Leaves the ship at zero scale; the fall can only start again after Clear resets
		// targetHole.
		transform.localScale = new Vector3(0f, 0f, origScale.z);

		if (OnFallComplete != null) {
			OnFallComplete();
		}

		if (OnSpecificFallComplete != null) {
			// Listeners receive the ship object, which is the parent when there is one, matching
			// the object that was moved.
			OnSpecificFallComplete(transform.parent != null ? transform.parent.gameObject : gameObject);
		}
	}

	private void CancelFall()
	{
		isFalling = false;
		targetHole = null;
		hole = null;
		transform.localScale = origScale;

		// the collision that started the fall took the controls away; give them back
		PlayerInput input = GetComponent<PlayerInput>();
		if (input != null) {
			input.enabled = true;
		}

		if (OnFallCancelled != null) {
			OnFallCancelled();
		}
	}

	// killed some other way while falling: the death takes over
	private void StopFalling()
	{
		if (isFalling) {
			StopCoroutine("Fall");
			isFalling = false;
		}
	}

	// new round or respawn: ready to fall again
	private void Clear()
	{
		StopFalling();
		targetHole = null;
		hole = null;
	}
	#endregion

	#region PROPERTIES
	public GameObject TargetHole
	{
		get { return targetHole; }
		set {
			// Null cancels a fall in progress and frees the component for a new hole. A new hole
			// is accepted only while no target is held, so touching a second hole mid-fall or
			// after falling is ignored.
			if (value == null) {
				if (isFalling) {
					StopCoroutine("Fall");
					CancelFall();
				}
				targetHole = null;
				hole = null;
			} else if (targetHole == null) {
				StartFalling(value);
			}
		}
	}
	#endregion
}
