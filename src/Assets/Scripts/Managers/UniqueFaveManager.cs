using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Remembers (in memory, for this session) which distinct fave rulesets have been played and tells the
/// AchievementManager whenever a fave ruleset is played for the first time.
/// </summary>
public class UniqueFaveManager : Singleton<UniqueFaveManager> {
	private List<string> playedFaves;

	private void Awake() {
		playedFaves = new List<string>();
	}

	// Called early (main menu) so the manager exists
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
}
