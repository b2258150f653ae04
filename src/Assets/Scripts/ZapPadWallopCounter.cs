/*
 * Counts wallops and crashes since the last Reset, recording each one in StatTracker under the
 * player's ID. CheckForMultiWallops calls AchievementManager.OnZapPadMultiWallop once two or more
 * wallops have been counted.
 */
using UnityEngine;

public class ZapPadWallopCounter : MonoBehaviour {
	private int numWallops;
	private int numCrashes;
	private StatTracker statTracker;
	private PlayerData playerData;

	void Awake() {
		statTracker = Singleton<StatTracker>.Instance;
		playerData = GetComponentInChildren<PlayerData>();
	}

	public void Reset() {
		numWallops = 0;
		numCrashes = 0;
	}

	public void AddWallop() {
		numWallops++;
		statTracker.IncrementStat(playerData.PlayerID, "Wallops");
	}

	public void AddCrash() {
		numCrashes++;
		statTracker.IncrementStat(playerData.PlayerID, "Crashes");
	}

	public void CheckForMultiWallops() {
		if (numWallops > 1) {
			Singleton<AchievementManager>.Instance.OnZapPadMultiWallop();
		}
	}

    public int NumWallops {
        get { return numWallops; }
    }
}
