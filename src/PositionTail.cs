using UnityEngine;

/// <summary>
/// Positions the tail at the end of the bar
/// </summary>
public class PositionTail : MonoBehaviour 
{	
	// Reference to the bar, size reduced copy of instances sprite
	private tk2dSprite bar = null;

	// Reference to the tail transform
	// Accessed only for a position modification, position modification is <-
	private Transform tail = null;
	
	// Reference to the tail end sprite
	private tk2dSprite tailEnd = null;
	
	/// <summary>
	/// Grabs references to needed components
	/// </summary>
	private void Awake()
	{
		bar = transform.FindChild("Bar").GetComponent<tk2dSprite>();
		tail = transform.FindChild("Tail");
		tailEnd = tail.FindChild("TailEnd").GetComponent<tk2dSprite>();
	}
	
	/// <summary>
	/// The position of the tail needs to be rectified every frame
	/// </summary>
	private void Update()
	{		
		// 14 is how many pixels of the base of the bar sprite we do NOT want hidden
		float barEndOffset = bar.scale.y * 2 * bar.transform.localScale.y - 14;
					
		// Move the tail up by the bar height (double that due to center) minus the 14 pixels
		Vector3 newPosition = new Vector3(0, bar.transform.localPosition.y - barEndOffset + 1, 
			tailEnd.transform.localPosition.z);
		tail.localPosition = newPosition;
	}
}
