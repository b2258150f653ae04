/*
 * Carousel item that draws a strikethrough over its text while selected, and resizes it to the
 * text width whenever the text changes.
 */
using UnityEngine;

public class ExemptionCarouselItem : CarouselItem
{
	private Strikethrough strikethrough;
	private bool isExempt = false;
	
	protected override void Awake()
	{
		base.Awake();
	
		Transform t = transform.FindChild("Strikethrough");
		if(t != null)
		{
			strikethrough = t.GetComponent<Strikethrough>();
		}
	}

	protected override void RefreshText(string str)
	{
		if(text == null || str == string.Empty)
		{
			return;
		}
		
		base.RefreshText(str);
		RefreshStrikethrough();
	}
	
	/// <summary>
	/// isExempt and the base isSelected both start false and flip together here, so they stay in
	/// agreement.
	/// </summary>
	public override void Select()
	{
		isExempt = !isExempt;
		
		if(isExempt)
		{
			strikethrough.Show();
		}
		else
		{
			strikethrough.Hide();
		}
		
		base.Select();
	}
	
	public void RefreshStrikethrough()
	{
		if(strikethrough == null)
		{
			return;
		}
		
		tk2dTextMesh textMesh = text.GetComponent<tk2dTextMesh>();
		Bounds textBounds = textMesh.GetEstimatedMeshBoundsForString(textMesh.text);
		// Example: an estimated text width of 200 gives a TextWidth of 100.
		strikethrough.TextWidth = textBounds.size.x * 0.5f;	// hard-coded STRIKETHROUGH scale of .5
	}
	
	public bool IsExempt { get { return isExempt; } }
}
