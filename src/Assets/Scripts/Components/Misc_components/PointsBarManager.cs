/*
 * Keeps one PlayerBar per player filled in proportion to that player's rank, and refreshes the
 * bars on each AddPoints message. It counts PointsAdded messages. Once one has arrived per player,
 * Update waits 0.66 s, contracts the enabled players' bars and broadcasts ShowReadyUp. OnEnable
 * resets the counter, the flag and the timer so each showing starts fresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class PointsBarManager : ListenerBehaviour
{
	private PlayerBar[] playerBars;
	private int numPointsAdded;
	
	// Kind of hacky but whatever
	private bool queueContract;
	/// <summary>
	/// Time since the contract was queued; Update resets it to zero once the 0.66 s delay fires.
	/// </summary>
	private float elapsed;
	
	public PointsBarManager()
	{
	}
	
	void Awake()
	{
		playerBars = GetComponentsInChildren<PlayerBar>();
	}
	
	void OnEnable()
	{
		for (int i = 0; i < playerBars.Length; ++i)
		{
			playerBars[i].MaxValue = Singleton<GameData>.Instance.NumPlayers;
		}
		
		numPointsAdded = 0;
		queueContract = false;
		elapsed = 0.0f;
		RefreshPlayerPoints();
		
		base.OnEnable();
	}
	
	void Update()
	{
		if (queueContract)
		{
			elapsed += Time.deltaTime;
			if (elapsed >= 0.66f)
			{
				queueContract = false;
				elapsed = 0.0f;
				ContractPlayerBars();
				
				Messenger.SendToListeners(new Message(gameObject, "ShowReadyUp", string.Empty));
			}
		}
	}
	
	protected override void AddListeners()
	{
		listeners.Add(new Listener("AddPoints", gameObject, "HandleMessage"));
		listeners.Add(new Listener("PointsAdded", gameObject, "HandleMessage"));
	}
	
	private void RefreshPlayerPoints()
	{
		List<KeyValuePair<int, int>> ranks = Singleton<GameData>.Instance.PlayerRanks;
		for (int i = 0; i < ranks.Count; ++i)
		{
			// The best rank fills the bar completely. With 4 players, rank 1 gives (4-1+1)/4 = 1.0
			// and rank 4 gives 1/4 = 0.25. The Key is used directly as the bar index, so the child
			// bars must be in player order.
			playerBars[ranks[i].Key].Value = (float)(Singleton<GameData>.Instance.NumPlayers - ranks[i].Value + 1) / Singleton<GameData>.Instance.NumPlayers;
		}
	}
	
	private void ContractPlayerBars()
	{
		for (int i = 0; i < playerBars.Length; ++i)
		{
			if (Singleton<GameData>.Instance.IsPlayerEnabled(i))
			{
				playerBars[i].Contract();
			}
		}
	}
	
	public void HandleMessage(Message m)
	{
		if (m.MessageName == "AddPoints")
		{		
			RefreshPlayerPoints();
		}
		else if (m.MessageName == "PointsAdded")
		{
			++numPointsAdded;
			// Counts messages, not distinct players, so a repeated message from the same player
			// also counts toward the total.
			if (numPointsAdded >= Singleton<GameData>.Instance.NumPlayers)
			{
				queueContract = true;
			}
		}
	}
}
