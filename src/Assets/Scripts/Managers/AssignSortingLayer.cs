/*
 * Sets the tk2d SortingOrder of this object's sprite and text mesh to sortingLayer on Start, and
 * with applyToChildren also of every sprite and text mesh found beneath it.
 */
using UnityEngine;

public class AssignSortingLayer : MonoBehaviour
{
	[SerializeField]
	private int sortingLayer 	= -1;

	[SerializeField]
	bool applyToChildren        = false;

	private tk2dSprite sprite;
	private tk2dSprite[] childSprites;
	private tk2dTextMesh text;
	private tk2dTextMesh[] childTexts;

	void Awake()
	{
		sprite = this.GetComponent<tk2dSprite>();
		// Components are gathered once in Awake, so anything added later keeps its order;
		// GetComponentsInChildren also returns this object's own components, which simply get the
		// same value again.
		childSprites = this.GetComponentsInChildren<tk2dSprite>();
		
		text = this.GetComponent<tk2dTextMesh>();
		childTexts = this.GetComponentsInChildren<tk2dTextMesh>();
	}

	void Start()
	{
		SetSortingLayer();
		if (applyToChildren)
		{
			SetSortingLayerForChildren();
		}
	}
	
	private void SetSortingLayer()
	{	
		if (sprite != null)
		{
			sprite.SortingOrder = sortingLayer;
		}
		if (text != null)
		{
			text.SortingOrder = sortingLayer;
		}

	}
	
	private void SetSortingLayerForChildren()
	{   
		if(childSprites != null)
		{
			for (int i = 0; i < childSprites.Length; i++)
			{
				childSprites[i].SortingOrder = sortingLayer;
			}	
		}
		
		if(childTexts != null)
		{
			for (int i = 0; i < childTexts.Length; i++)
			{
				childTexts[i].SortingOrder = sortingLayer;
			}
		}
	}
}
