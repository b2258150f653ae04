/*
 * Inverts isToggled on each selection, then runs base selection and sets isActive.
 */
using UnityEngine;

public class PopupToggleOption : PopupOption
{	
	protected bool isToggled;
			
	protected override void Select()
	{
		isToggled = !isToggled;
		base.Select();
		
		isActive = true;
	}
}
