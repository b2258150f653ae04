using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Populates each stat collection with data taken from the StatTracker
/// </summary>
public class PopulateMatchStats : MonoBehaviour 
{
	private StatTracker statTracker;
	private List<StatCollection> statCollections;
	
	/// <summary>
	/// Fills the stat collections with StatCollection components
	/// Does not fill player slots that are empty
	/// </summary>
	private void Awake()
	{
		statTracker = Singleton<StatTracker>.Instance;
		
		statCollections = new List<StatCollection>();
		// Only direct children that carry a StatCollection are kept, in child order.
		for(int i = 0; i < transform.childCount; ++i)
		{
			StatCollection statCollPerTemp = transform.GetChild(i).GetComponent<StatCollection>();
			if(statCollPerTemp != null)
			{
				statCollections.Add(statCollPerTemp);
			}
		}
	}
	
	private void OnEnable()
	{
		// Text values are filled before badge icons, each time the screen is enabled.
		PopulateStats();
		ShowBadgeIcons();
	}
	
	/// <summary>
	/// Populates stats using the match stats from the StatTracker
	/// </summary>
	private void PopulateStats()
	{
		// statCollections is indexed by player number, so every enabled player id from 0 to 3
		// needs an entry at that position.
		for(int i = 0; i < 4; ++i)
		{
			if(Singleton<GameData>.Instance.IsPlayerEnabled(i))
			{
				float shotsFired = statTracker.GetStat(i, "ShotsFired");
				float shotsLanded = statTracker.GetStat(i, "ShotsLanded");				
				float acc = statTracker.GetStat(i, "Accuracy");
				float thrust = statTracker.GetStat(i, "TimeThrusting");
				float wallops = statTracker.GetStat(i, "Wallops");
				float defeats = statTracker.GetStat(i, "Defeats");
				float crashes = statTracker.GetStat(i, "Crashes");
				
				StatCollection sc = statCollections[i];
				// Counts are truncated, so 3.9 shows as "3".
				sc.RefreshStat("Wallops", ((int)wallops).ToString());
				sc.RefreshStat("Defeats", ((int)defeats).ToString());
				sc.RefreshStat("Crashes", ((int)crashes).ToString());
				sc.RefreshStat("ShotsFired", ((int)shotsFired).ToString());
				// Math.Round rounds halves to even, so 2.5 shows as "2" and 3.5 as "4".
				sc.RefreshStat("Accuracy", System.Math.Round(acc, 0).ToString());
				sc.RefreshStat("TimeThrusting", System.Math.Round(thrust, 0).ToString());
			}
		}	
	}
	
	/// <summary>
	/// Shows the badge icon next to the relevant stat, if one evists
	/// </summary>
	private void ShowBadgeIcons()
	{
		for(int i = 0; i < 4; ++i)
		{
			if(Singleton<GameData>.Instance.IsPlayerEnabled(i))
			{
				statCollections[i].ShowBadgeIcon();
			}
		}
	}
}
