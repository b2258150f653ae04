using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Houses a collection of stats, and controls them in a simple manner
/// </summary>
public class StatCollection : MonoBehaviour
{
	// A list of references to each stat
	private List<Stat> stats;
	
	// Indicates the player for which we are displaying badge info
	[SerializeField]
	private int playerId = -1;
	
	/// <summary>
	/// populate our internal stat list based upon the number of children this monobehavior
	/// owns in its hierarchy
	/// </summary>
	private void Awake()
	{
		stats = new List<Stat>();
		// Only direct children carrying a Stat are collected.
		for(int i = 0; i < transform.childCount; ++i)
		{
			Stat statTemp = transform.GetChild(i).GetComponent<Stat>();
			if(statTemp != null)
			{
				stats.Add(statTemp);
			}
		}	
	}
	
	/// <summary>
	/// Changes an exposed stat name to a new value
	/// </summary>
	/// <param name='statName'>
	/// the stat name that matches the game object name on the prefab for the stat you want
	/// to change, for example, "JumpCount" or "Score Dots"
	/// </param>
	/// <param name='statValue'>
	/// the new stat value
	/// </param>
	public void RefreshStat(string statName, string statValue)
	{
		for(int i = 0; i < stats.Count; ++i)
		{
			// Matching is by exact GameObject name; every stat with that name is updated, and an
			// unknown name changes nothing.
			if(stats[i].gameObject.name == statName)
			{
				stats[i].RefreshValue(statValue);
			}
		}
	}
	
	/// <summary>
	/// Shows the badge icon next to the badge-winning stat.
	/// </summary>
	public void ShowBadgeIcon()
	{
		// With no badge nothing is shown; otherwise the badge's Stat must equal a child's
		// GameObject name.
		BadgeData badgeData = Singleton<StatTracker>.Instance.GetAssignedBadge(playerId);
		if(badgeData != null)
		{
			for(int i = 0; i < stats.Count; ++i)
			{
				if(stats[i].gameObject.name == badgeData.Stat)
				{
					stats[i].ShowBadgeIcon();	
				}
			}
		}
	}
}
