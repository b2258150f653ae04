/*
 * On AddPoints, makes the PointsWon label of each enabled player fall. Labels are matched to
 * player ids by their order among this object's children.
 */
using UnityEngine;

public class RewardPoints : ListenerBehaviour
{
	private PointsWon[] pointsWon;
	
	public RewardPoints()
	{
	}
	
	void Awake()
	{
		pointsWon = GetComponentsInChildren<PointsWon>();
	}
	
	protected override void AddListeners()
	{
		listeners.Add(new Listener("AddPoints", gameObject, "HandleMessage"));
	}

	public void HandleMessage(Message m)
	{
		if (m.MessageName == "AddPoints")
		{
			for (int i = 0; i < pointsWon.Length; ++i)
			{
				if (Singleton<GameData>.Instance.IsPlayerEnabled(i))
				{
					pointsWon[i].Fall();
				}
			}
		}
	}
}
