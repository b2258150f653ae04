using UnityEngine;

/// <summary>
/// Handles triggering the podium jump for the ship
/// </summary>
public class PodiumShip : MonoBehaviour 
{
	// Sized down value for the runner up
	private const float RunnerUpScale = 0.66f;
	
	// the ship's starting y position
	private float originalY;
	
	// The ship's move script
	private Move moveScript;
	
	/// <summary>
	/// Grabs references to our needed components
	/// </summary>
	private void Awake()
	{
		// Captured once in Awake, so Reset and MarkAsRunnerUp work from the authored height rather
		// than a moved one.
		originalY = transform.localPosition.y;
		
		moveScript = GetComponent<Move>();
	}
	
	// Use this for initialization
	private void Start()
	{
		Reset();
	}
	
	/// <summary>
	/// Resets the ship back to its original position
	/// </summary>
	public void Reset()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, originalY, transform.localPosition.z);
		transform.localScale = new Vector3(1.0f, 1.0f, transform.localScale.z);
	}
	
	/// <summary>
	/// Sizes down the ship when a runner up
	/// </summary>
	public void MarkAsRunnerUp()
	{
		transform.localScale = new Vector3(RunnerUpScale, RunnerUpScale, transform.localScale.z);
		// Y shrinks along with the scale; for example, an original Y of 90 becomes 59.4.
		transform.localPosition = new Vector3(transform.localPosition.x, originalY * RunnerUpScale, transform.localPosition.z);
	}
	
	/// <summary>
	/// Hide this ship
	/// </summary>
	public void Hide()
	{
		// Move off the screen
		moveScript.TargetPos = new Vector3(transform.position.x, 660.0f, transform.localPosition.z);
		moveScript.Activate();
		moveScript.OnMoveFinish += FinishHide;
	}
	
	void FinishHide()
	{
		moveScript.OnMoveFinish -= FinishHide;
		
		// Zero scale hides the ship without deactivating it; Reset restores a scale of 1.
		transform.localScale = Vector3.zero;
	}
}
