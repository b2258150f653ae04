/*
 * Singleton that loads badge definitions from the Data/badges text resource in Awake and looks
 * them up by position or by stat and criteria.
 */
using UnityEngine;

public class BadgeManager : Singleton<BadgeManager>
{
 	#region Data
	private BadgeDataContainer badges;
	#endregion

	#region Init
	protected void Awake()
	{
		TextAsset badgeXmlFile = Resources.Load("Data/badges") as TextAsset;
		
		this.badges = BadgeDataContainer.Load(badgeXmlFile.text);
	}
	#endregion

	#region Properties
	public int NumBadges
	{
		get
		{
			if(badges == null)
			{
				return 0;
			}
			return badges.NumBadges;
		}
	}
	#endregion

	#region Getters
	public BadgeData GetBadge(int index)
	{
		// An index equal to the count passes this check, and the container then returns null.
		if(badges == null || index > this.NumBadges || index < 0)
		{
			return null;
		}
		return badges.GetBadgeData(index);
	}

	public BadgeData GetBadgeByStat(string statName, string criteria)
	{
		BadgeData badgeData = null;
		for(int i=0; i<badges.NumBadges; ++i)
		{
			BadgeData curBadge = GetBadge(i);
			// Returns the first badge whose stat and criteria both match exactly, or null if none
			// does.
			if(curBadge.Stat == statName && curBadge.Criteria == criteria)
			{
				badgeData = curBadge;
				break;
			}
		}
		return badgeData;
	}
	#endregion
}
