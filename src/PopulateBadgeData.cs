using UnityEngine;

/// <summary>
/// Populates the match point calculation screen with generated badge data
/// </summary>
public class PopulateBadgeData : MonoBehaviour 
{	
	// Holds the badge awarded to the player
	private BadgeData badgeData;
	
	// Badge title
	private tk2dTextMesh badgeName;
	
	// Badge icon
	private tk2dSprite icon;
	
	// Indicates the player for which we are displaying badge info
	[SerializeField]
	private int playerId = -1;
	
	/// <summary>
	/// Find and refresh the badge name and icon
	/// </summary>
	private void Awake()
	{
		badgeName = transform.FindChild("BadgeName").GetComponent<tk2dTextMesh>();
		icon = FindHelper.FindComponentInChild<tk2dSprite>(transform, "Icon");
	}
	
	/// <summary>
	/// Populates the badge data
	/// </summary>
	private void OnEnable()
	{
		// Looked up on every enable so the latest assigned badge is shown.
		badgeData = Singleton<StatTracker>.Instance.GetAssignedBadge(playerId);
		
		if(badgeData != null)
		{
			badgeName.text = badgeData.Name;
			icon.spriteId = icon.GetSpriteIdByName(badgeData.Icon);
		}
		else
		{
			// Must be the first match, just give out participation ribbons
			badgeName.text = "participation?";
			icon.spriteId = icon.GetSpriteIdByName("badge_meh");
		}
	}
}
