using UnityEngine;

/// <summary>
/// Houses a single stat.  Not yet sure if this will work in Unity 3.4.
/// that's why it exists in a monobehaviour, probably move this to a non-mono behavior class if possible
/// </summary>
public class Stat : MonoBehaviour 
{	
	// The text display component that is rendering the stat's value
	private tk2dTextMesh textValue;
	
	// Badge Icon
	private GameObject badgeIcon;
	
	/// <summary>
	/// Find our value text display and store the reference
	/// </summary>
	private void Awake()
	{
		Transform t = transform.FindChild("ScoreDot");
		// Both children are optional; when one is missing, RefreshValue or ShowBadgeIcon does
		// nothing.
		if(t != null)
		{
			textValue = t.GetComponentInChildren<tk2dTextMesh>();
		}

		Transform bi = transform.FindChild("BadgeIcon");
		if(bi != null)
		{
			badgeIcon = bi.gameObject;
		}
	}
	
	/// <summary>
	/// Default to hide the badge icon
	/// </summary>
	private void OnDisable()
	{
		// Hiding on disable means the icon starts hidden each time the stat reappears, until
		// ShowBadgeIcon is called again.
		if(badgeIcon != null)
		{
			badgeIcon.SetActive(false);
		}
	}
	
	/// <summary>
	/// Refreshes the value.
	/// </summary>
	public void RefreshValue(string value)
	{
		if(textValue != null)
		{
			textValue.text = value;			
		}
	}
	
	/// <summary>
	/// Shows the badge icon.
	/// </summary>
	public void ShowBadgeIcon()
	{
		if(badgeIcon != null)
		{
			this.badgeIcon.SetActive(true);	
		}
	}
}
