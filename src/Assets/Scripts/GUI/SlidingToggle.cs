/*
 * Drives a sliding on/off switch built from named children: a SliderButton, a Fill sprite with a
 * Scale animator, a FillCap sprite and a ToggleText label. Turning on moves the button to 1,
 * shrinks the fill to zero width and hides the cap once the scale finishes; turning off moves it
 * to 0, grows the fill to full width and shows the cap at once. InitToggle reaches the same end
 * states without animating, and Activate and Deactivate recolour the parts and pass through to the
 * button.
 */
using UnityEngine;

public class SlidingToggle : MonoBehaviour
{
	private SliderButton button;
	private tk2dSprite fill;
	private tk2dSprite fillCap;
	private Scale fillScale;
	private tk2dTextMesh toggleText;

	#region Data
	[SerializeField]
	private string toggledOnText        = "on";

	[SerializeField]
	private string toggledOffText       = "off";

	[SerializeField]
	private Color activeColor 			= Color.white;
	[SerializeField]
	private Color inactiveColor 		= Color.black;

	#endregion

	#region Init
	void Awake()
	{
		fill = FindHelper.FindComponentInChild<tk2dSprite>(this.transform, "Fill");
		fillCap = FindHelper.FindComponentInChild<tk2dSprite>(this.transform, "FillCap");
		toggleText = FindHelper.FindComponentInChild<tk2dTextMesh>(this.transform, "ToggleText");

		fillScale = fill.GetComponent<Scale>();

		button = FindHelper.FindComponentInChild<SliderButton>(this.transform, "Button");
		// The button's travel is limited to the fill's width.
		this.button.MaxX = fill.GetBounds().size.x;
	}
	#endregion

	#region Focus
	public void Activate()
	{
		fill.color = activeColor;
		fillCap.color = activeColor;
		toggleText.color = activeColor;

		this.button.Activate();
	}
	public void Deactivate()
	{
		fill.color = inactiveColor;
		fillCap.color = inactiveColor;
		toggleText.color = inactiveColor;

		this.button.Deactivate();
	}
	#endregion

	#region Toggle
	public void InitToggle(bool initToggle)
	{
		fillScale.Deactivate();
		if (initToggle)
		{
			button.SnapPositionValue(1f);
			toggleText.text = toggledOnText;
			fill.transform.localScale = new Vector3(0.0f, fill.transform.localScale.y, fill.transform.localScale.z);
			HideFillCap();
		}
		else
		{
			button.SnapPositionValue(0f);
			toggleText.text = toggledOffText;
			fill.transform.localScale = new Vector3(1f, fill.transform.localScale.y, fill.transform.localScale.z);
			ShowFillCap();
		}
	}
	public void ToggleOn()
	{
		button.PositionValue = 1f;
		toggleText.text = toggledOnText;
		fillScale.TargetScale = new Vector2(0.0f, fill.transform.localScale.y);
        fillScale.Activate();
        // HideFillCap removes itself from OnScaleFinish, so each ToggleOn hides the cap once,
        // after its own scale animation.
        this.fillScale.OnScaleFinish += HideFillCap;
	}

	public void ToggleOff()
	{
		button.PositionValue = 0f;
		toggleText.text = toggledOffText;
		fillScale.TargetScale = new Vector2(1f, fill.transform.localScale.y);
		fillScale.Activate();
        ShowFillCap();
	}
	private void HideFillCap()
	{
		this.fillScale.OnScaleFinish -= HideFillCap;
		fillCap.GetComponent<MeshRenderer>().enabled = false;
	}

	private void ShowFillCap()
	{
		fillCap.GetComponent<MeshRenderer>().enabled = true;
	}
	#endregion
}
