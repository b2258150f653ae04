using UnityEngine;

/// <summary>
/// Awake and Spawn read PlayerData and PlayerInput from this object, so both are required here.
/// </summary>
[RequireComponent(typeof(PlayerData))]
[RequireComponent(typeof(PlayerInput))]
[RequireComponent(typeof(ScaleTo))]
public class PlayerSpawn : MonoBehaviour 
{
	private Transform spawnPoint;
	private Scale spawnEffect;
	
	private GameObject icon;
	private Color startColor = Color.white;
	private Color iconStartColor = Color.white;
	
	public delegate void SpawnAction();
	public SpawnAction OnPlayerSpawn;
	public SpawnAction OnSpawnFinished;
	
	
	private void Awake()
	{
		spawnEffect = GetComponent<Scale>();
		spawnPoint = GetComponent<PlayerData>().SpawnPoint;	
		// Requires a child named Icon that has its own child IconLight. Both sprite colors are
		// stored so Spawn can restore them.
		icon = transform.FindChild("Icon").gameObject;
		startColor = GetComponent<tk2dSprite>().color;
		iconStartColor = icon.transform.FindChild("IconLight").GetComponent<tk2dSprite>().color;
	}
	
	private void OnEnable()
	{
	}
	
	private void OnDisable()
	{
		spawnEffect.OnScaleFinish -= NotifySpawnFinished;
	}
	
	/// <summary>
	/// Spawn this instance. It tells the game that the player ship is visible and resets it's position and rotation.
	/// In addition, it triggers the Scale animation.
	/// </summary>
	public void Spawn()
	{
		// Must run before the scale effect. It sets scale x and y to zero, and the effect then
		// grows them to one over 0.33 s.
		ResetTransform();
		EnableComponents();
		
		icon.SetActive(true);
		GetComponent<Renderer>().enabled = true;
		
		spawnEffect.TargetScale = Vector2.one;
		spawnEffect.EaseType = Interpolate.EaseType.EaseOutBack;
		spawnEffect.duration = 0.33f;
		spawnEffect.Activate();
		// NotifySpawnFinished removes this subscription again, and so does OnDisable if the spawn
		// is interrupted.
		spawnEffect.OnScaleFinish += NotifySpawnFinished;
		
		GetComponent<tk2dSprite>().color = startColor;
		icon.transform.Find("IconLight").GetComponentInChildren<tk2dSprite>().color = iconStartColor;
		if (OnPlayerSpawn != null) {
			OnPlayerSpawn();
		}
	}
	
	private void NotifySpawnFinished()
	{
		spawnEffect.OnScaleFinish -= NotifySpawnFinished;
		if (OnSpawnFinished != null) {
			OnSpawnFinished();
		}
	}
	
	private void ResetTransform()
	{
		spawnPoint = GetComponent<PlayerData>().SpawnPoint;
		
		if (spawnPoint == null) 
		{
			spawnPoint = GetComponent<PlayerData>().SpawnPoint;
		}
		
		transform.parent.position = spawnPoint.position;
		transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
		
		// Match the rotation of the spawn point
		transform.GetComponentInParent<Rigidbody2D>().rotation = spawnPoint.rotation.eulerAngles.z;
        // Both the rigidbody and the transform are set, so physics and visuals agree on the
        // heading.
        transform.parent.rotation = spawnPoint.rotation;
		transform.localScale = new Vector3(0, 0, transform.parent.localScale.z);
		

		// If we're rotating the thruster backward, then add 180 degrees to the rotate the model up to face upwards on spawn
		if (GetComponent<PlayerThrust>().ReverseThrust)
		{
			// The same 180 degrees is added to both, so they stay in step.
			transform.GetComponentInParent<Rigidbody2D>().rotation += 180;
			transform.parent.eulerAngles += new Vector3(0, 0, 180);
		}
	}
	
	private void EnableComponents()
	{
		// Enable scripts, shield, and collision detection
		GetComponentInParent<PolygonCollider2D>().enabled = true;
		GetComponent<PlayerInput>().enabled = true;
	}

	/// <summary>
	/// Sets the spawn point for this player, which is where the spawn effect will trigger.
	/// </summary>
	/// <value>The spawn point.</value>
	public Transform SpawnPoint
	{
		// ResetTransform reloads spawnPoint from PlayerData, so a value set here is replaced on
		// the next Spawn.
		set { spawnPoint = value; }
	}
}
