/*
 * Keeps a sprite and/or line renderer in step with the alpha of the nearest ancestor tk2dSprite.
 * Each frame the sprite gets the parent's alpha scaled by its own starting alpha, and the line
 * fades from the parent's alpha to transparent white.
 */
using UnityEngine;

public class MatchPlayerAlpha : MonoBehaviour 
{
	tk2dSprite parentSprite;
	tk2dSprite sprite;
	LineRenderer line;
	float relativeAlpha;

	#region CACHING
	void Awake ()
	{
		FindParentSprite(transform.parent);
		sprite = GetComponent<tk2dSprite>();
		if (sprite != null)
		{
			// With a starting alpha of 0.5 and a parent alpha of 0.8, Update sets this sprite's
			// alpha to 0.4.
			relativeAlpha = sprite.color.a/1.0f;
		}
		line = GetComponent<LineRenderer>();
	}
	#endregion

	#region UPDATE
	void Update ()
	{
		if (sprite != null && parentSprite != null)
		{
			Color color = sprite.color;
			color.a = parentSprite.color.a*relativeAlpha;
			sprite.color = color;
		}
		
		if (line != null)
		{
			Color start = line.material.color;
			Color end = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			start.a = parentSprite.color.a;
			line.SetColors(start, end);
		}
	}
	#endregion

	#region HELPER METHODS
	/// <summary>
	/// Walks up the hierarchy one level at a time and stops at the first tk2dSprite, or leaves
	/// parentSprite null at the root.
	/// </summary>
	void FindParentSprite (Transform parent)
	{
		if (parent == null)
		{
			return;
		}
		
		parentSprite = parent.GetComponent<tk2dSprite>();
		if (parentSprite == null)
		{
			FindParentSprite(parent.parent);
		}
	}

	public void RefreshParentSprite ()
	{
		FindParentSprite(transform.parent);
	}
	#endregion
}
