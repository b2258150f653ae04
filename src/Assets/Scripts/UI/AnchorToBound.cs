/*
 * Each frame places this object at the midpoint of one edge of anchorSprite's bounds, turning that
 * point with the sprite's z rotation about the sprite's position.
 */
using UnityEngine;

public class AnchorToBound : MonoBehaviour
{
	[SerializeField]
	private tk2dSprite anchorSprite;
	
	[SerializeField]
	private BoundSide boundSide;
	
	private enum BoundSide
	{
		Left = 0,
		Top = 1,
		Right = 2,
		Bottom = 3
	}
	
	private Transform anchorSpriteTransform;

	void Awake()
	{
		if (anchorSprite != null)
		{
			anchorSpriteTransform = anchorSprite.transform;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (anchorSprite == null)
		{
			return;
		}
		
		// get info
		Bounds bounds = anchorSprite.GetBounds();
		float spriteRotationAngle = Mathf.Deg2Rad * anchorSpriteTransform.eulerAngles.z;
		
		// calculate corners
		float newTargetX = anchorSpriteTransform.position.x;
		float newTargetY = anchorSpriteTransform.position.y;
		
		// Left and Right change only X, and Top and Bottom only Y, so the other axis stays at the
		// sprite's position; the bounds offset is multiplied by the sprite's local scale.
		switch (boundSide)
		{
			case BoundSide.Left:
				newTargetX = anchorSpriteTransform.position.x + (anchorSpriteTransform.localScale.x * (bounds.center.x - (bounds.size.x * 0.5f)));
				break;
			case BoundSide.Right:
				newTargetX = anchorSpriteTransform.position.x + (anchorSpriteTransform.localScale.x * (bounds.center.x + (bounds.size.x * 0.5f)));
				break;
			case BoundSide.Top:
				newTargetY = anchorSpriteTransform.position.y + (anchorSpriteTransform.localScale.y * (bounds.center.y + (bounds.size.y * 0.5f)));
				break;
			case BoundSide.Bottom:
				newTargetY = anchorSpriteTransform.position.y + (anchorSpriteTransform.localScale.y * (bounds.center.y - (bounds.size.y * 0.5f)));
				break;
		}

		// apply rotation matrix
		Vector3 direction = new Vector3 (newTargetX - anchorSpriteTransform.position.x,
			newTargetY - anchorSpriteTransform.position.y,
			transform.position.z);
		
		// A 2D rotation of the offset. Example: Right with bounds centered at 0, width 100 and
		// scale 1 gives offset (50,0); at 90 degrees it becomes (0,50), so the object sits 50
		// above the sprite.
		float newTargetX_rotated = (direction.x * Mathf.Cos(spriteRotationAngle))
			- (direction.y * Mathf.Sin(spriteRotationAngle)) + anchorSpriteTransform.position.x;
		float newTargetY_rotated = (direction.x * Mathf.Sin(spriteRotationAngle))
			+ (direction.y * Mathf.Cos(spriteRotationAngle)) + anchorSpriteTransform.position.y;
		
		transform.position = new Vector3 (newTargetX_rotated, newTargetY_rotated, transform.position.z);
	}
}
