/*
 * Adds text colour and a dimmed alpha to the focus, activation and deactivation visuals of the
 * base option. Colour is set before calling the base method, and focus state decides which look
 * Activate and AppearActive apply.
 */
using UnityEngine;

public class SubMenuOption : BasicMenuOption {

	[SerializeField] private Color focusColor = Color.white;
	[SerializeField] private Color unfocusColor = Color.white;
	[SerializeField] private float deactivatedAlpha = 33.0f/100.0f;
	
	public override void Focus ()
	{
		if ( textMesh != null )
			textMesh.color = focusColor;
		
		base.Focus ();
	}
	
	public override void Unfocus ()
	{
		if ( textMesh != null )
			textMesh.color = unfocusColor;
		
		base.Unfocus ();
		
		// An option that is not active is put back into the dimmed deactivated look after losing
		// focus.
		if ( !isActive )
			Deactivate();
	}
	
	public override void Activate ()
	{
		base.Activate ();
		
		// Picks Focus or Unfocus from the stored focused flag, so the colour matches the focus
		// state after activation.
		if ( focused )
			Focus();
		else
			Unfocus();
	}
	
	public override void AppearActive ()
	{
		if ( focused )
		{
			if ( textMesh != null )
				textMesh.color = focusColor;
			SetTextAlpha( focusAlpha );
		}
		else
		{
			if ( textMesh != null )
				textMesh.color = unfocusColor;
			SetTextAlpha( unfocusAlpha );
		}
	}
	
	public override void Deactivate ()
	{	
		if ( textMesh != null )
			textMesh.color = unfocusColor;
		SetTextAlpha( deactivatedAlpha );
		// Clearing focused means a later Activate redraws this option as unfocused.
		focused = false;
		
		base.Deactivate();
	}
	
	public override void AppearDeactivated ()
	{
		if ( textMesh != null )
			textMesh.color = unfocusColor;
		SetTextAlpha( deactivatedAlpha );
	}
}
