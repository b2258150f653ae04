/*
 * Checks the rulesets that RuleManager builds from the rule data: the fixed presets, random
 * rulesets and their exemptions, chaos bags, party bags, the custom ruleset, and the ruleset
 * ManageGameState deals for each game type. Most tests start through StartWithUnlocks, which can
 * write an unlock save before the scenes come up so RuleManager treats those rules as unlocked.
 * Random output is checked by drawing many times and asserting the same group rules on every
 * result: exactly one bullet rule, one wall rule and one hull rule, and no rule that is still
 * locked. Each test ends by calling Play.NoErrors.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rulesets RuleManager hands out (Data/rules), as the menus and ManageGameState ask for them.
public class RulesetTests {
	/// <summary>
	/// The rules open in a fresh save. The chaos test expects each chaos bag to lead one ruleset
	/// with each of them, and the party test counts a draw as chaos when its first rule is one of
	/// these.
	/// </summary>
	static readonly string[] Core = { "zoom walls", "holes", "sync shot", "stealth" };
	/// <summary>
	/// Rules that a fresh save keeps locked. Without unlocks, every random draw and every chaos
	/// draw must contain none of them.
	/// </summary>
	static readonly string[] Locked = { "adrenaline shots", "clones", "reflectors", "sticky lines", "reverse thrust", "variable speed bullets" };

	// Starts the game with these rules already unlocked in the save file.
	internal static RuleManager StartWithUnlocks(params string[] rules) {
		// The save can only be written once Play.Start has run, so Scenes.Start is called after
		// writing it to bring the scenes up with the file present. Engine.Errors is then cleared,
		// dropping anything recorded during that restart.
		Play.Start();
		if (rules.Length > 0) {
			Directory.CreateDirectory(Play.DataDir);
			// The JSON is built by hand. Each signal is quoted, and both flag arrays get one true
			// per rule so all three arrays line up by index. For ("sticky lines", "clones") the
			// list is "sticky lines","clones" and the flags are true,true.
			string list = string.Join(",", rules.Select(r => "\"" + r + "\""));
			string flags = string.Join(",", rules.Select(r => "true"));
			File.WriteAllText(Path.Combine(Play.DataDir, "unlocks.dat"), "{\"gamesPlayed\":30,\"ruleUnlocks\":[" + list + "],\"ruleUnlockStates\":[" + flags + "],\"ruleUnlockNotifications\":[" + flags + "]}");
			Scenes.Start();
			Engine.Errors.Clear();
		}
		// With no rules, nothing is written and the instance comes straight from the Play.Start
		// run.
		return RuleManager.Instance;
	}

	internal static string[] Signals(List<RuleData> rules) {
		// Keeps ruleset order, so assertions can compare whole ordered arrays of signals.
		return rules.Select(r => r.Signal).ToArray();
	}

	static int CountOf(string[] rules, params string[] signals) {
		// Counts each entry of rules that is in signals. For example, [deadly bullet, deadly
		// walls, naked] against (deadly bullet, bounce bullet) gives 1. Checking for exactly 1
		// against a group's pair is how the tests demand one rule per mandatory group.
		return rules.Count(signals.Contains);
	}

	[Fact]
	public void PresetsComeFromTheDataAndRandomRulesetsDrawEveryMandatoryGroupAndSkipExemptRules() {
		RuleManager rules = StartWithUnlocks();
		Assert.Equal(new[] { "zoom walls", "bounce bullet", "deadly walls", "shielded" }, Signals(rules.GetPresetRuleset(0)));
		Assert.Equal(new[] { "stealth", "deadly bullet", "bounce walls", "shielded" }, Signals(rules.GetPresetRuleset(3)));
		Assert.Equal(new[] { "sticky lines", "deadly bullet", "deadly walls", "naked" }, Signals(rules.GetPresetRuleset(7)));
		Assert.Null(rules.GetPresetRuleset(12));	// one past the last preset
		// GetPresetIndex maps a preset's list back to its index, so a preset round-trips to 2.
		Assert.Equal(2, rules.GetPresetIndex(rules.GetPresetRuleset(2)));

		var seen = new HashSet<string>();
		// Two hundred draws give every rule listed in the Superset check after the loop many
		// chances to appear at least once.
		for (int i = 0; i < 200; i++) {
			string[] r = Signals(rules.GenerateRuleset());
			Assert.Equal(1, CountOf(r, "deadly bullet", "bounce bullet"));
			Assert.Equal(1, CountOf(r, "deadly walls", "bounce walls"));
			Assert.Equal(1, CountOf(r, "naked", "shielded"));
			Assert.Equal(0, CountOf(r, Locked));
			// Each signal's rule is looked up for its Danger value, and the sum for a ruleset must
			// reach at least 1.
			Assert.True(r.Sum(s => rules.GetRuleBySignal(s).Danger) >= 1f);
			seen.UnionWith(r);
		}
		Assert.Superset(new HashSet<string> { "deadly bullet", "bounce bullet", "bounce walls", "shielded", "zoom walls", "stealth" }, seen);

		// the exemption carousel: one rule of a two-rule mandatory group may be exempt, never both
		Assert.True(rules.CanRuleBeExempt("bounce walls"));
		// Exempting bounce walls leaves deadly walls as the only wall rule, so deadly walls can no
		// longer be exempt.
		rules.ExemptRule("bounce walls");
		Assert.True(rules.IsRuleExempt("bounce walls"));
		Assert.False(rules.CanRuleBeExempt("deadly walls"));
		rules.ExemptRule("stealth");
		// With bounce walls exempt, every draw must carry deadly walls, and the exempt stealth
		// must never be drawn.
		for (int i = 0; i < 100; i++) {
			string[] r = Signals(rules.GenerateRuleset());
			Assert.Contains("deadly walls", r);
			Assert.DoesNotContain("stealth", r);
		}
		// Taking bounce walls back makes deadly walls exemptible again. The stealth exemption
		// stays in place.
		rules.UnexemptRule("bounce walls");
		Assert.True(rules.CanRuleBeExempt("deadly walls"));
		Play.NoErrors();
	}

	[Fact]
	public void ChaosRulesetsAreBuiltAroundOneCoreRuleWithItsDependenciesAndUnlockedExtras() {
		RuleManager rules = StartWithUnlocks();
		// The bags are refilled before the first draw. The loop relies on each run of Core.Length
		// draws using up exactly one bag.
		rules.RefreshChaosBags();
		bool extraSeen = false;
		for (int cycle = 0; cycle < 250; cycle++) {	// a thousand draws: no group twice (the extras once added a second wall/bullet/hull rule)
			var cores = new List<string>();
			// One bag's worth of draws. The first signal of each chaos ruleset is the core rule it
			// was built around.
			for (int i = 0; i < Core.Length; i++) {
				string[] r = Signals(rules.GenerateChaosRuleset());
				cores.Add(r[0]);
				// No signal may appear twice in one chaos ruleset.
				Assert.Equal(r.Length, r.Distinct().Count());
				Assert.Equal(1, CountOf(r, "deadly bullet", "bounce bullet"));
				Assert.Equal(1, CountOf(r, "deadly walls", "bounce walls"));
				Assert.Equal(1, CountOf(r, "naked", "shielded"));
				Assert.Equal(0, CountOf(r, Locked));
				if (r[0] == "zoom walls") {
					Assert.Contains("deadly walls", r);	// its dependency
				}
				extraSeen |= r.Contains("sync thrust");	// never locked, never a core rule: only an extra
			}
			// Both lists are sorted before comparing, so the order within a bag is free but each
			// core rule must lead exactly once.
			Assert.Equal(Core.OrderBy(c => c), cores.OrderBy(c => c));	// each core rule once per bag
		}
		Assert.True(extraSeen);

		// an unlocked rule joins the core bag and the extras; GetChaosRuleset(n) (party wheel) draws it too
		rules = StartWithUnlocks("sticky lines", "clones");
		rules.RefreshChaosBags();
		var drawn = new List<string[]>();
		for (int i = 0; i < 5 * 5; i++) {	// five bags of the five core rules
			drawn.Add(Signals(rules.GenerateChaosRuleset()));
		}
		// Across five full bags, sticky lines must lead exactly five rulesets, one per bag.
		Assert.Equal(5, drawn.Count(r => r[0] == "sticky lines"));
		Assert.Contains(drawn, r => r[0] != "clones" && r.Contains("clones"));
		// The rules still locked never appear, whether as a core rule or as an extra.
		Assert.DoesNotContain(drawn, r => CountOf(r, "adrenaline shots", "reflectors", "reverse thrust") > 0);
		bool clonesDrawn = false;
		for (int i = 0; i < 100; i++) {
			string[] r = Signals(rules.GetChaosRuleset(3));
			Assert.Equal(1, CountOf(r, "deadly bullet", "bounce bullet"));
			Assert.Equal(1, CountOf(r, "deadly walls", "bounce walls"));
			Assert.Equal(1, CountOf(r, "naked", "shielded"));
			// All three of bounce bullet, bounce walls and shielded may only come together
			// alongside holes, matching the impossible-ruleset rule checked in the custom test.
			Assert.False(CountOf(r, "bounce bullet", "bounce walls", "shielded") == 3 && !r.Contains("holes"));
			clonesDrawn |= r.Contains("clones");
		}
		Assert.True(clonesDrawn);
		Play.NoErrors();
	}

	[Fact]
	public void PartyRulesetsFollowTheGameTypeFrequenciesOverOneBag() {
		RuleManager rules = StartWithUnlocks("adrenaline shots");
		// The custom ruleset (sync thrust, deadly bullet) is stored in fave slot 1 before the bags
		// are refilled, so the party bag has a fave to draw.
		rules.AddRuleToCustomRuleset("sync thrust");
		rules.AddRuleToCustomRuleset("deadly bullet");
		rules.AssignCustomAsFave(1);
		rules.RefreshPartyBags();
		rules.RefreshChaosBags();
		// Only presets 0 to 3 are keyed, each joined with "|". A party draw counts as a preset
		// when its joined signals match one of these keys.
		var presets = Enumerable.Range(0, 4).Select(i => string.Join("|", Signals(rules.GetPresetRuleset(i)))).ToList();
		int preset = 0, fave = 0, unlock = 0, chaos = 0;
		for (int i = 0; i < 12 + 3 + 6 + 3; i++) {	// Preset 12, Fave 12 x 1/4 slots, RuleUnlock 6, Chaos 3
			List<RuleData> r = rules.GetPartyRuleset();
			string key = string.Join("|", Signals(r));
			// The checks run in order, and the first match wins. The fave case compares list
			// references, so GetPartyRuleset must hand back the same list that GetFave(1) returns.
			// The unlock case needs the exact ruleset built around adrenaline shots.
			if (presets.Contains(key)) preset++;
			else if (r == rules.GetFave(1)) fave++;
			else if (key == "adrenaline shots|deadly bullet|deadly walls|naked") unlock++;
			else if (Core.Contains(r[0].Signal)) chaos++;
		}
		// Twenty-four draws make exactly one party bag, so the counts must match the frequencies
		// exactly, not just roughly.
		Assert.Equal(new[] { 12, 3, 6, 3 }, new[] { preset, fave, unlock, chaos });
		Play.NoErrors();
	}

	[Fact]
	public void CustomRulesetIsInvalidWhenItMatchesAnImpossibleRulesetWithoutAnException() {
		RuleManager rules = StartWithUnlocks();
		foreach (string s in new[] { "bounce bullet", "bounce walls", "shielded" }) {
			Assert.True(rules.AddRuleToCustomRuleset(s));
		}
		// Adding a rule already in the custom ruleset returns false and leaves the ruleset
		// unchanged.
		Assert.False(rules.AddRuleToCustomRuleset("shielded"));
		Assert.False(rules.HasValidCustomRuleset());
		// The refused combination is kept in LastImpossibleRuleset and read back by rule Name.
		Assert.Equal(new[] { "bounce bullet", "bounce walls", "shielded" }, rules.LastImpossibleRuleset.rules.Select(r => r.Name));
		// Adding holes makes the combination valid and clears LastImpossibleRuleset to null.
		rules.AddRuleToCustomRuleset("holes");
		Assert.True(rules.HasValidCustomRuleset());	// the exception
		Assert.Null(rules.LastImpossibleRuleset);
		rules.RemoveRuleFromCustomRuleset("holes");
		Assert.False(rules.HasValidCustomRuleset());
		rules.RemoveRuleFromCustomRuleset("shielded");
		Assert.True(rules.HasValidCustomRuleset());
		// After removing holes and shielded, the two remaining rules keep the order they were
		// added in.
		Assert.Equal(new[] { "bounce bullet", "bounce walls" }, Signals(rules.GetCustomRuleset()));
		rules.ResetCustomRuleset();
		Assert.Empty(rules.GetCustomRuleset());
		Play.NoErrors();
	}

	[Fact]
	public void ManageGameStateDealsTheRulesetOfEachGameTypeAndRandomSectorsIncludeSectorZero() {
		Match.Start();
		Match.ToRunning();
		// Changing game type through HandleGameAction needs the running state that ToRunning
		// reaches, and a second of play before the new ruleset shows up in GameData.
		Match.State.HandleGameAction(C.GameAction.ChangeToChaos, 0);	// the pause menu's "change game"
		Play.Wait(1f);
		Assert.Equal(C.GameType.Chaos, GameData.Instance.GameType);
		Assert.Contains(GameData.Instance.Ruleset[0].Signal, new[] { "zoom walls", "holes", "sync shot", "stealth" });
		Match.Start(setup: d => { d.GameType = C.GameType.Fave; d.PanelSelected = 2; });	// an empty fave slot plays the defaults
		Engine.Step();
		Assert.Equal(new[] { "deadly bullet", "deadly walls", "naked" }, RulesetTests.Signals(GameData.Instance.Ruleset));
		// Rules passed straight to Match.Start are dealt unchanged.
		Match.Start(rules: new[] { "holes" });
		Engine.Step();
		Assert.Equal(new[] { "holes" }, RulesetTests.Signals(GameData.Instance.Ruleset));
		Match.Start(setup: d => Unlock(C.GameType.RuleUnlock, "\"ruleUnlocks\":[\"adrenaline shots\"],\"ruleUnlockStates\":[true],\"ruleUnlockNotifications\":[true]"));
		Engine.Step();
		Assert.Equal("adrenaline shots", GameData.Instance.Ruleset[0].Signal);
		// A StageUnlock game on sector 1 both loads that sector's stage and deals its preset.
		Match.Start(setup: d => { Unlock(C.GameType.StageUnlock, "\"sectorUnlocks\":[\"Sector1\"],\"sectorUnlockStates\":[true]"); d.SectorNumber = 1; });
		Engine.Step();
		Assert.Equal(new[] { "deadly bullet", "bounce walls", "shielded" }, RulesetTests.Signals(GameData.Instance.Ruleset));	// preset "sector 1"
		Assert.Equal("Sector1", MatchRulesTests.ActiveStage.transform.parent.name);
		// random sectors with only sector 0 open: it is drawn (it used to loop forever looking for an unlocked one)
		for (int i = 0; i < 3; i++) {
			// Each pass clears any forced stage, so the sector is picked at random with only
			// Sector0 unlocked.
			Match.Start(setup: d => { d.RandomizedSector = true; d.ClearForcedStage(); });
			Engine.Step();
			Assert.Equal("Sector0", MatchRulesTests.ActiveStage.transform.parent.name);
		}
		Play.NoErrors();
	}

	// Writes the unlock save (the fields given), has UnlockManager read it and picks the game type.
	static void Unlock(C.GameType type, string fields) {
		// UnlockManager.Load is called directly rather than restarting scenes as StartWithUnlocks
		// does. This runs inside a Match.Start setup callback, before the Engine.Step that deals
		// the ruleset.
		Directory.CreateDirectory(Play.DataDir);
		File.WriteAllText(Path.Combine(Play.DataDir, "unlocks.dat"), "{\"gamesPlayed\":30," + fields + "}");
		UnlockManager.Instance.Load();
		GameData.Instance.GameType = type;
	}
}
