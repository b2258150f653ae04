/*
 * Marker dot that tints its child sprite named Foreground with activeColor or idleColor;
 * ImageCarousel uses a row of these as a position indicator.
 */
using UnityEngine;

public class CarouselDot : MonoBehaviour
{
	[SerializeField]
	private Color idleColor = Color.white;
	
	[SerializeField]
	private Color activeColor = Color.white;
	
	private tk2dSprite foregroundSprite;

	private void Awake()
	{
		foregroundSprite = FindHelper.FindComponentInChild<tk2dSprite>(transform, "Foreground");
	}
	
	public void Activate()
	{
		foregroundSprite.color = activeColor;
	}
	
	public void Deactivate()
	{
		foregroundSprite.color = idleColor;
	}
	
}
