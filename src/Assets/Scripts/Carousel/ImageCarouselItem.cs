/*
 * Scale-animated carousel item with three target sizes (focused, unfocused and hidden), driven by
 * ImageCarousel through a Scale component. Each animated call first stops the running animation,
 * then sets duration, target and ease before restarting it. The Force methods set the size at
 * once, with z fixed at 1.
 */
using UnityEngine;
using System.Collections;

public class ImageCarouselItem : CarouselItem
{
	 [SerializeField]
	private Interpolate.EaseType easeInType;
	 
	  [SerializeField]
	private Interpolate.EaseType easeOutType;
	
	private Scale scaleScript;
	
	[SerializeField]
	private Vector2 focusedScale = Vector2.one;
	public Vector2 FocusedScale { get { return focusedScale; } }
	
	[SerializeField]
	private Vector2 unfocusedScale = Vector2.zero;
	public Vector2 UnfocusedScale { get { return unfocusedScale; } }
	
	[SerializeField]
	private Vector2 hiddenScale = Vector2.zero;
	public Vector2 HiddenScale { get { return hiddenScale; } }
	
	protected override void Awake()
	{
		scaleScript = GetComponent<Scale>();
		
		base.Awake();
	}
	
	public void ForceFocus()
	{
		transform.localScale = new Vector3(focusedScale.x, focusedScale.y, 1);
	}
	
	public void ForceUnfocus()
	{
		transform.localScale = new Vector3(unfocusedScale.x, unfocusedScale.y, 1);
	}
	
	public void ForceHide()
	{
		transform.localScale = new Vector3(hiddenScale.x, hiddenScale.y, 1);
	}
	
	public void StopScale()
	{
		scaleScript.Deactivate();
		// Stopping by name works because ShowIdle starts the coroutine under the same string.
		StopCoroutine("QueueIdle");
	}
	
	public void Focus()
	{
		scaleScript.Deactivate();
		scaleScript.duration = 0.33f;
		scaleScript.TargetScale = focusedScale;
		scaleScript.EaseType = easeInType;
		scaleScript.Activate();
	}
	
	public void Unfocus()
	{
		scaleScript.Deactivate();
		scaleScript.duration = 0.33f;
		scaleScript.TargetScale = unfocusedScale;
		scaleScript.EaseType = easeOutType;
		scaleScript.Activate();
	}
	
	public void ShowIdle()	// for outer items
	{
		StartCoroutine("QueueIdle");
	}
	
	/// <summary>
	/// Waits at least 0.08 seconds of frame time, then grows to unfocused size over 0.24 seconds,
	/// so the outer item starts appearing just after the focus change begins.
	/// </summary>
	private IEnumerator QueueIdle()
	{
		float elapsed = 0.0f;
		float delay = 0.08f;
		
		while(elapsed < delay)
		{
			yield return null;
			elapsed += Time.deltaTime;
		}
		
		scaleScript.Deactivate();
		scaleScript.duration = 0.24f;
		scaleScript.TargetScale = unfocusedScale;
		scaleScript.EaseType = easeInType;
		scaleScript.Activate();
	}
	
	public void Hide()	// for outer items
	{
		scaleScript.Deactivate();
		// Far shorter than the 0.33-second focus animation, so the outgoing outer item vanishes
		// quickly.
		scaleScript.duration = 0.04f;
		scaleScript.TargetScale = hiddenScale;
		scaleScript.EaseType = easeOutType;
		scaleScript.Activate();
	}	
}
