using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Remembers (between sessions) which distinct fave rulesets have been played and tells the
/// AchievementManager whenever a fave ruleset is played for the first time.
/// </summary>
public class UniqueFaveManager : Singleton<UniqueFaveManager> {
	[Serializable]
	private class UniqueFaveData {
		public string[] playedFaves;
	}

	private string dataPath = string.Empty;
	private List<string> playedFaves;

	private void Awake() {
		playedFaves = new List<string>();
		dataPath = Application.persistentDataPath + "/uniquefaves.dat";
		Load();
	}

	// Called early (main menu) so the manager exists and has loaded its data
	public void Touch() {
	}

	public void HandleFavePlayed(List<RuleData> ruleset) {
		if (ruleset == null || ruleset.Count == 0) {
			return;
		}

		string key = GetRulesetKey(ruleset);
		if (playedFaves.Contains(key)) {
			return;
		}

		playedFaves.Add(key);
		Save();
		Singleton<AchievementManager>.Instance.OnUniqueFavePlayed();
	}

	// The same rules in any order make the same ruleset
	private string GetRulesetKey(List<RuleData> ruleset) {
		List<string> signals = new List<string>();
		for (int i = 0; i < ruleset.Count; i++) {
			if (ruleset[i] != null) {
				signals.Add(ruleset[i].Signal ?? ruleset[i].Name);
			}
		}
		signals.Sort(StringComparer.Ordinal);
		return string.Join(",", signals.ToArray());
	}

	private void Save() {
		UniqueFaveData data = new UniqueFaveData();
		data.playedFaves = playedFaves.ToArray();
		File.WriteAllText(dataPath, JsonUtility.ToJson(data));
	}

	private void Load() {
		if (!File.Exists(dataPath)) {
			return;
		}

		UniqueFaveData data = null;
		try {
			data = JsonUtility.FromJson<UniqueFaveData>(File.ReadAllText(dataPath));
		}
		catch (ArgumentException) {
			return;
		}

		if (data != null && data.playedFaves != null) {
			playedFaves.AddRange(data.playedFaves);
		}
	}
}
