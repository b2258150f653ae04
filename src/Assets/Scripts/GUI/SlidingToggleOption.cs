/*
 * Toggle menu option that shows its state on a child SlidingToggle: state changes animate the
 * switch, InitToggle sets the state and snaps the switch without animating, and focus brightens or
 * dims it.
 */
using UnityEngine;
using InControl;

public class SlidingToggleOption : ToggleMenuOption
{
	private SlidingToggle toggle;

	#region Init
	protected override void Awake()
	{
		toggle = this.GetComponentInChildren<SlidingToggle>();

		base.Awake();
	}
	#endregion

	#region Toggle
	protected override void RefreshSprite()
	{
		if(toggledOn)
		{
			toggle.ToggleOn();
		}
		else
		{
			toggle.ToggleOff();
		}
	}

	public override void InitToggle(bool initToggle)
	{
		toggledOn = initToggle;
		toggle.InitToggle(initToggle);
	}
	#endregion

	#region Focus
	public override void Focus()
	{
		base.Focus();
		if(toggle != null)
		{
			this.toggle.Activate();
		}
	}

	public override void Unfocus()
	{
		base.Unfocus();
		if(toggle != null)
		{
			this.toggle.Deactivate();
		}
	}
	#endregion
}
