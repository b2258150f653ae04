/*
 * Menu option that only forwards start, focus and unfocus to BasicMenuOption.
 */
using UnityEngine;

public class CarouselOption : BasicMenuOption 
{
	protected override void OnStart()
	{
		base.OnStart();
	}
	
	public override void Focus()
	{
		base.Focus();
	}
	
	public override void Unfocus()
	{
		base.Unfocus();
	}
	
}
