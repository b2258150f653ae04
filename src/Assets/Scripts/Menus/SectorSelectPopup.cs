/*
 * A RadialPopup for sectors that tints each tab wedge with the background color and, while on
 * screen, pops in an icon for the sector under the cursor, scaling it away when no tab is focused.
 */
using UnityEngine;

public class SectorSelectPopup : RadialPopup
{
	[SerializeField]
	private Interpolate.EaseType iconEaseIn = Interpolate.EaseType.EaseOutBack;
	[SerializeField]
	private Interpolate.EaseType iconEaseOut = Interpolate.EaseType.EaseInBack;
	
	private const string SmallPrefix = "small";
	private tk2dSprite sectorIcon;
	private Scale iconScale;
	private bool dirtyIcon;
	
	protected override void Awake ()
	{
		sectorIcon = FindHelper.FindComponentInChild<tk2dSprite>(transform, "Icon");
		iconScale = sectorIcon.GetComponent<Scale>();
		
		base.Awake ();
	}
	
	protected override void RefreshBackgroundColor ()
	{
		base.RefreshBackgroundColor ();
		
		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].WedgeColor = background.color;
		}
	}	
	
	protected override void Update()
	{		
		// Comparing the active tab before and after base.Update, which refreshes tab focus, flags
		// the icon dirty only on frames where focus changed.
		PopupTab prevActiveTab = activeTab;
		base.Update();		
		dirtyIcon = prevActiveTab != activeTab;
		
		switch (state)
		{
			case PopupState.OnScreen:
				RefreshIcon();
				break;
		}
	}
	
	private void RefreshIcon()
	{
		if (dirtyIcon)
		{				
			if (activeTab == null)
			{
				// Shrinks only an icon that is still visible.
				if (sectorIcon.transform.localScale.x > 0f)
				{
					iconScale.Deactivate();
					iconScale.TargetScale = Vector2.zero;
					iconScale.EaseType = iconEaseOut;
					iconScale.Activate();
					dirtyIcon = false;
				}
			}
			else
			{
				// Tabs store zero-based values, so value 2 looks up sector 3; the sprite name is
				// small plus the icon name with its first letter capitalized, so icon gives
				// smallIcon.
				SectorData sector = Singleton<SectorManager>.Instance.GetSector(activeTab.ActionValue + 1);
				string iconFirstLetter = sector.Icon.ToUpper().Substring(0, 1);
				sectorIcon.SetSprite(SmallPrefix + iconFirstLetter + sector.Icon.Substring(1));
				
				iconScale.Deactivate();
				iconScale.StartScale = Vector2.zero;
				iconScale.TargetScale = Vector2.one;
				iconScale.EaseType = iconEaseIn;
				iconScale.Activate();
				
				dirtyIcon = false;
			}
		}
	}
}
