/*
 * Serves sound effects for player ids 0 to 3 across four event kinds, drawing clips without
 * repeats in each cycle. Awake copies every inspector list into a fixed master pool and a shuffled
 * working pool. Each Get call removes and returns the front clip of that player's working pool.
 * When the pool is empty, it is refilled from the master copy and reshuffled. Every clip therefore
 * plays once, in random order, before any clip repeats. The manager persists across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerAudioManager : Singleton<PlayerAudioManager> {

	public List<AudioClip> noteSFX0;
	public List<AudioClip> noteSFX1;
	public List<AudioClip> noteSFX2;
	public List<AudioClip> noteSFX3;
	
	public List<AudioClip> shootSFX0;
	public List<AudioClip> shootSFX1;
	public List<AudioClip> shootSFX2;
	public List<AudioClip> shootSFX3;
	
	public List<AudioClip> deathSFX0;
	public List<AudioClip> deathSFX1;
	public List<AudioClip> deathSFX2;
	public List<AudioClip> deathSFX3;
	
	public List<AudioClip> matchWinSFX0;
	public List<AudioClip> matchWinSFX1;
	public List<AudioClip> matchWinSFX2;
	public List<AudioClip> matchWinSFX3;
	
	/// <summary>
	/// Master copies keyed by player id; Awake fills them and nothing later changes them.
	/// </summary>
	private Dictionary<int, List<AudioClip>> noteSFX;
	private Dictionary<int, List<AudioClip>> shootSFX;
	private Dictionary<int, List<AudioClip>> deathSFX;
	private Dictionary<int, List<AudioClip>> matchWinSFX;

	/// <summary>
	/// Working pools, drained one clip per Get call and rebuilt from the matching master dictionary
	/// when empty.
	/// </summary>
	private Dictionary<int, List<AudioClip>> rndNoteSFX;
	private Dictionary<int, List<AudioClip>> rndShootSFX;
	private Dictionary<int, List<AudioClip>> rndDeathSFX;
	private Dictionary<int, List<AudioClip>> rndMatchWinSFX;
	
	void Awake () {
		noteSFX = new Dictionary<int, List<AudioClip>>();
		// Each list is copied, so shuffling and removal never alter the inspector lists.
		noteSFX.Add(0, new List<AudioClip>(noteSFX0));
		noteSFX.Add(1, new List<AudioClip>(noteSFX1));
		noteSFX.Add(2, new List<AudioClip>(noteSFX2));
		noteSFX.Add(3, new List<AudioClip>(noteSFX3));
		
		shootSFX = new Dictionary<int, List<AudioClip>>();
		shootSFX.Add(0, new List<AudioClip>(shootSFX0));
		shootSFX.Add(1, new List<AudioClip>(shootSFX1));
		shootSFX.Add(2, new List<AudioClip>(shootSFX2));
		shootSFX.Add(3, new List<AudioClip>(shootSFX3));
		
		deathSFX = new Dictionary<int, List<AudioClip>>();
		deathSFX.Add(0, new List<AudioClip>(deathSFX0));
		deathSFX.Add(1, new List<AudioClip>(deathSFX1));
		deathSFX.Add(2, new List<AudioClip>(deathSFX2));
		deathSFX.Add(3, new List<AudioClip>(deathSFX3));
		
		matchWinSFX = new Dictionary<int, List<AudioClip>>();
		matchWinSFX.Add(0, new List<AudioClip>(matchWinSFX0));
		matchWinSFX.Add(1, new List<AudioClip>(matchWinSFX1));
		matchWinSFX.Add(2, new List<AudioClip>(matchWinSFX2));
		matchWinSFX.Add(3, new List<AudioClip>(matchWinSFX3));

		rndNoteSFX = new Dictionary<int, List<AudioClip>>();
		rndNoteSFX.Add(0, new List<AudioClip>(noteSFX0));
		rndNoteSFX.Add(1, new List<AudioClip>(noteSFX1));
		rndNoteSFX.Add(2, new List<AudioClip>(noteSFX2));
		rndNoteSFX.Add(3, new List<AudioClip>(noteSFX3));
		
		rndShootSFX = new Dictionary<int, List<AudioClip>>();
		rndShootSFX.Add(0, new List<AudioClip>(shootSFX0));
		rndShootSFX.Add(1, new List<AudioClip>(shootSFX1));
		rndShootSFX.Add(2, new List<AudioClip>(shootSFX2));
		rndShootSFX.Add(3, new List<AudioClip>(shootSFX3));
		
		rndDeathSFX = new Dictionary<int, List<AudioClip>>();
		rndDeathSFX.Add(0, new List<AudioClip>(deathSFX0));
		rndDeathSFX.Add(1, new List<AudioClip>(deathSFX1));
		rndDeathSFX.Add(2, new List<AudioClip>(deathSFX2));
		rndDeathSFX.Add(3, new List<AudioClip>(deathSFX3));
		
		rndMatchWinSFX = new Dictionary<int, List<AudioClip>>();
		rndMatchWinSFX.Add(0, new List<AudioClip>(matchWinSFX0));
		rndMatchWinSFX.Add(1, new List<AudioClip>(matchWinSFX1));
		rndMatchWinSFX.Add(2, new List<AudioClip>(matchWinSFX2));
		rndMatchWinSFX.Add(3, new List<AudioClip>(matchWinSFX3));
		
		// The loop covers the four keys 0 to 3 added above.
		for (int p = 0; p < 4; ++p) {
			ShuffleList(rndNoteSFX[p]);
			ShuffleList(rndShootSFX[p]);
			ShuffleList(rndDeathSFX[p]);
			ShuffleList(rndMatchWinSFX[p]);
		}

		// Keeps this manager alive when a new scene loads.
		DontDestroyOnLoad(this);
	}
	
	/// <summary>
	/// Example: a player with 3 note clips gets each of them once over three calls; the fourth call
	/// refills and reshuffles first. An id outside 0 to 3 throws KeyNotFoundException.
	/// </summary>
	public AudioClip GetRandomNoteSFX(int playerId) {
		if (rndNoteSFX[playerId].Count == 0) {
			rndNoteSFX[playerId] = null;
			// If the master list is empty, the refill is empty too, and GetRandomSFX throws on
			// list[0].
			rndNoteSFX[playerId] = new List<AudioClip>(noteSFX[playerId]);
			ShuffleList(rndNoteSFX[playerId]);
		}
		
		return GetRandomSFX(rndNoteSFX[playerId]);
	}

	public AudioClip GetRandomShootSFX(int playerId) {
		if (rndShootSFX[playerId].Count == 0) {
			rndShootSFX[playerId] = null;
			rndShootSFX[playerId] = new List<AudioClip>(shootSFX[playerId]);
			ShuffleList(rndShootSFX[playerId]);
		}
		
		return GetRandomSFX(rndShootSFX[playerId]);
	}

	public AudioClip GetRandomDeathSFX(int playerId) {
		if (rndDeathSFX[playerId].Count == 0) {
			rndDeathSFX[playerId] = null;
			rndDeathSFX[playerId] = new List<AudioClip>(deathSFX[playerId]);
			ShuffleList(rndDeathSFX[playerId]);
		}
		
		return GetRandomSFX(rndDeathSFX[playerId]);
	}

	public AudioClip GetRandomMatchWinSFX(int playerId) {
		if (rndMatchWinSFX[playerId].Count == 0) {
			rndMatchWinSFX[playerId] = null;
			rndMatchWinSFX[playerId] = new List<AudioClip>(matchWinSFX[playerId]);
			ShuffleList(rndMatchWinSFX[playerId]);
		}
		
		return GetRandomSFX(rndMatchWinSFX[playerId]);
	}

	/// <summary>
	/// Takes the front clip and removes it. Remove deletes the first equal element, which is index
	/// 0, so duplicate clips are removed one at a time.
	/// </summary>
	private AudioClip GetRandomSFX(List<AudioClip> list) {
		AudioClip clip = list[0];
		list.Remove(clip);
		return clip;
	}

	/// <summary>
	/// Fisher–Yates shuffle: n walks down from Count−1 to 1 and swaps element n with a random k in
	/// 0..n. Random.Range with int bounds excludes the max, so n+1 lets k equal n. For 3 clips, k
	/// is drawn from 0..2 and then 0..1. Lists of 0 or 1 clips stay unchanged.
	/// </summary>
	private void ShuffleList(List<AudioClip> list) {
		int n = list.Count;
        while (n > 1) {
            n--;
            int k = Random.Range(0, n+1);
            AudioClip value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
	}
}
