/*
 * Checks how play is counted toward unlocks and how a match's end is shown: the games-played count
 * and its save file, loading whole or damaged saves, badges handed out from tracked stats, the
 * results, recap and unlock screens, the party wheel, the session's list of distinct faves, and
 * credit for knocking a ship into a wall. Each test begins with Play.Start or Match.Start, and
 * Play.Start gives a fresh save folder and the same random draws. The helpers find objects by
 * their path, step the engine until a condition holds, and bump the games-played count directly
 * without playing a game. Test parallelization is off for the assembly, so the tests run one at a
 * time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests {
	/// <summary>
	/// Throws if nothing active matches the path (GameObject.Find skips inactive objects) or if the
	/// object has no tk2dTextMesh.
	/// </summary>
	static string Text(string path) {
		return GameObject.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>
	/// False both when nothing matches the path and when the object is not active in the hierarchy,
	/// so a hidden screen reads as not shown.
	/// </summary>
	static bool Shown(string path) {
		GameObject go = GameObject.Find(path);
		return go != null && go.activeInHierarchy;
	}

	// A one-round match after three counted games (every preset played): player 0 shoots player 1, which makes game
	// four and unlocks adrenaline shots.
	static void PlayOneRoundMatchToTheResults() {
		// The four preset games on panels 0 to 3 open the count, and the three chaos games then
		// bring it to three; the match played below is the fourth.
		Match.Start(setup: data => {
			data.RoundsToWin = 1;
			PlayGames(4, C.GameType.Preset);
			PlayGames(3);
			// Set after the PlayGames calls, because each of them writes
			// GameData.Instance.GameType.
			data.GameType = C.GameType.Custom;
		});
		Match.ToRunning();
		// Player 0 fires the one shot that ends the single round.
		Play.Key(KeyCode.E);
		// The results can take a while to appear, so this waits up to 10 s of game time rather
		// than a fixed delay.
		WaitFor(() => Shown("Game/InGameMenus/MatchResults"), 10f);
		Play.Wait(1f);
	}

	static void WaitFor(System.Func<bool> condition, float seconds) {
		// Advances one fixed step at a time and stops as soon as the condition holds or once the
		// time is used up; with a 0.02 s step and 10 s that is at most 500 steps. It never fails
		// on a timeout, so callers assert afterwards.
		for (float t = 0f; t < seconds && !condition(); t += Engine.FixedStep) {
			Engine.Step();
		}
	}
	/// <summary>
	/// Depends on Play.DataDir, so it only points at the right file after Play.Start and changes
	/// with each fresh start.
	/// </summary>
	static string UnlockFile {
		get { return Path.Combine(Play.DataDir, "unlocks.dat"); }
	}

	/// <summary>
	/// The panel index wraps at 4, so count 4 from panel 0 covers panels 0 to 3, and count 1 from
	/// panel 3 picks only panel 3.
	/// </summary>
	static void PlayGames(int count, C.GameType type = C.GameType.Chaos, int firstPanel = 0) {
		GameData.Instance.GameType = type;
		for (int i = 0; i < count; i++) {
			GameData.Instance.PanelSelected = (firstPanel + i) % 4;
			UnlockManager.Instance.IncrementGamesPlayed();
		}
	}

	[Fact]
	public void GamesCountOnceEveryPresetIsPlayedAndUnlocksAreSavedAndReadBackOnTheNextStart() {
		Play.Start();
		List<string> unlocked = new List<string>();
		// Records each unlock as type:name in the order they fire.
		UnlockManager.Instance.OnUnlock += data => unlocked.Add(data.Type + ":" + data.Name);
		PlayGames(3);
		PlayGames(3, C.GameType.Preset);
		// Three chaos games and presets 0 to 2 unlock nothing: not every preset has been played
		// yet.
		Assert.Empty(unlocked);
		// Preset panel 3 completes the set and unlocks the custom menu.
		PlayGames(1, C.GameType.Preset, 3);
		Assert.Equal(new[] { "menu:CustomMenu" }, unlocked.ToArray());
		PlayGames(10);
		Assert.Equal(new[] { "menu:CustomMenu", "menu:PartyMenu", "rule:adrenaline shots", "menu:ChaosMenu", "rule:clones", "sector:Sector1" }, unlocked.ToArray());
		// Seventeen games were played, yet the file holds 10: only the ten after the last preset
		// were counted.
		Assert.Contains("\"gamesPlayed\":10", File.ReadAllText(UnlockFile));

		// Only the scene restarts here, without Fresh, so the same folder and its save file are
		// read again.
		Scenes.Start();
		UnlockManager unlocks = UnlockManager.Instance;
		Assert.True(unlocks.IsMenuUnlocked("ChaosMenu"));
		Assert.False(unlocks.IsRuleUnlocked("reflectors"));
		// Two rules so far: adrenaline shots and clones.
		Assert.Equal(2, unlocks.GetNumberOfRuleUnlocks());
		Assert.True(unlocks.IsSectorUnlocked(1));
		Assert.False(unlocks.IsSectorUnlocked(2));
		Assert.True(unlocks.IsUnlockNotificationVisible("clones"));
		// The clones notification is still showing after the reload; hiding it now lets the next
		// restart check that hiding is saved too.
		unlocks.HideNotification("clones");
		unlocked.Clear();
		unlocks.OnUnlock += data => unlocked.Add(data.Name);
		// Two more games take the count from 10 to 12 and unlock reflectors.
		PlayGames(2);
		Assert.Equal(new[] { "reflectors" }, unlocked.ToArray());

		Scenes.Start();
		Assert.False(UnlockManager.Instance.IsUnlockNotificationVisible("clones"));
		Assert.True(UnlockManager.Instance.IsRuleUnlocked("reflectors"));
		Play.NoErrors();
	}

	[Fact]
	public void ShortOrBrokenSaveFilesLoadWhatTheyHoldWithoutThrowing() {
		Play.Start();
		// Nothing may have written the folder yet, so it is made here before the file is written.
		Directory.CreateDirectory(Play.DataDir);
		// Each state and notification array is shorter than its name list; the checks below expect
		// a name without an entry to load as locked with its notification showing, and there is no
		// sector notification key at all.
		File.WriteAllText(UnlockFile, "{\"gamesPlayed\":12,\"zoomPlayed\":true,\"syncPlayed\":true,\"voidPlayed\":true,\"fadePlayed\":true,"
			+ "\"menuUnlocks\":[\"CustomMenu\",\"PartyMenu\"],\"menuUnlockStates\":[true],\"menuUnlockNotifications\":[false],"
			+ "\"ruleUnlocks\":[\"adrenaline shots\",\"clones\"],\"ruleUnlockStates\":[true],\"ruleUnlockNotifications\":[false],"
			+ "\"sectorUnlocks\":[\"Sector1\",\"Sector2\"],\"sectorUnlockStates\":[true]}");
		Scenes.Start();
		UnlockManager unlocks = UnlockManager.Instance;
		Assert.True(unlocks.IsMenuUnlocked("CustomMenu"));
		Assert.False(unlocks.IsMenuUnlocked("PartyMenu"));
		Assert.True(unlocks.IsRuleUnlocked("adrenaline shots"));
		Assert.False(unlocks.IsUnlockNotificationVisible("adrenaline shots"));
		Assert.False(unlocks.IsRuleUnlocked("clones"));
		Assert.True(unlocks.IsUnlockNotificationVisible("clones"));
		Assert.True(unlocks.IsSectorUnlocked(1));
		Assert.False(unlocks.IsSectorUnlocked(2));

		// Cut off in the middle of a string, so it is not valid JSON.
		File.WriteAllText(UnlockFile, "{\"gamesPlayed\":12,\"menuUnlocks\":[\"Custom");
		Scenes.Start();
		// Nothing from the broken file is applied, and NoErrors shows nothing was logged.
		Assert.False(UnlockManager.Instance.IsMenuUnlocked("CustomMenu"));
		Play.NoErrors();
	}

	[Fact]
	public void BadgesGoOnlyToAPlayerWhoAloneHoldsTheHighestOrLowestStat() {
		Play.Start();
		GameData data = GameData.Instance;
		StatTracker stats = StatTracker.Instance;
		for (int i = 0; i < 3; i++) {
			data.AddPlayer(i);
		}
		// ShotsFired is 5, 3, 5: players 0 and 2 tie for the most, so neither gets that badge,
		// while player 1 alone has the fewest and gets pacifist.
		stats.AddValueToStat(0, "ShotsFired", 5);
		stats.AddValueToStat(1, "ShotsFired", 3);
		stats.AddValueToStat(2, "ShotsFired", 5);
		stats.DistributeBadges();
		Assert.Null(stats.GetAssignedBadge(0));
		Assert.Equal("pacifist", stats.GetAssignedBadge(1).Name);
		Assert.Null(stats.GetAssignedBadge(2));

		stats.Reset();
		// Defeats are 4, 4, 1: the tie at the top gives no badge, and player 2 alone has the
		// fewest and gets survivor.
		stats.AddValueToStat(0, "Defeats", 4);
		stats.AddValueToStat(1, "Defeats", 4);
		stats.AddValueToStat(2, "Defeats", 1);
		stats.DistributeBadges();
		Assert.Null(stats.GetAssignedBadge(0));
		Assert.Null(stats.GetAssignedBadge(1));
		Assert.Equal("survivor", stats.GetAssignedBadge(2).Name);
	}

	[Fact]
	public void AMatchEndShowsTheWinnerRanksScoresStatsAndBadgesThenRevealsTheUnlockAndPlaysItsMatch() {
		PlayOneRoundMatchToTheResults();
		Assert.True(Shown("Game/InGameMenus/MatchResults"));
		Assert.Contains("pilot 0", Text("Game/InGameMenus/MatchResults/Winner"));
		Assert.Equal("1st", Text("MatchResults/Standings/Player0/Rank/Number") + Text("MatchResults/Standings/Player0/Rank/Suffix"));
		Assert.Equal("2nd", Text("MatchResults/Standings/Player1/Rank/Number") + Text("MatchResults/Standings/Player1/Rank/Suffix"));
		Assert.Equal("pilot 1", Text("MatchResults/Standings/Player1/Name"));
		// Only two ships took part, so the third standing row stays hidden.
		Assert.False(Shown("MatchResults/Standings/Player2"));
		// One round to win means one dot each: full for the winner, empty for the loser.
		Assert.Equal("pointMarkerFull", GameObject.Find("Standings/Player0/ScoreDots/ScoreDot0").GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("pointMarkerEmpty", GameObject.Find("Standings/Player1/ScoreDots/ScoreDot0").GetComponent<tk2dSprite>().CurrentSprite.name);

		Play.Key(KeyCode.E);
		Play.Wait(1.5f);
		Assert.True(Shown("Game/InGameMenus/MatchRecap"));
		// One shot that hit gives an accuracy of 100.
		Assert.Equal("1", Text("Stats/Player0/ShotsFired/ScoreDot"));
		Assert.Equal("100", Text("Stats/Player0/Accuracy/ScoreDot"));
		Assert.Equal("1", Text("Stats/Player0/Wallops/ScoreDot"));
		Assert.Equal("1", Text("Stats/Player1/Defeats/ScoreDot"));
		Assert.Equal("0", Text("Stats/Player1/ShotsFired/ScoreDot"));
		// player 0 alone shot, hit and walloped most and was defeated least; player 1 the other way round
		string[] badges0 = { "trigger happy", "sharpshooter", "wallop machine", "survivor" };
		string[] badges1 = { "punching bag", "pacifist", "spray and pray" };
		Assert.Contains(Text("Badges/Badge0/BadgeName"), badges0);
		Assert.Contains(Text("Badges/Badge1/BadgeName"), badges1);
		BadgeData badge = StatTracker.Instance.GetAssignedBadge(0);
		// The badge's icon appears beside the stat the badge came from.
		Assert.True(Shown("Stats/Player0/" + badge.Stat + "/BadgeIcon"));
		Assert.Equal(badge.Icon, GameObject.Find("Badges/Badge0/Icon").GetComponent<tk2dSprite>().CurrentSprite.name);

		// the unlock: the box shakes three times, bursts, and the unlock's card comes in
		Play.Key(KeyCode.E);
		// Half a second after the key, the closed box is up and the drumroll is playing.
		Play.Wait(0.5f);
		Assert.True(Shown("Game/InGameMenus/Unlock/MysteryBox"));
		Assert.True(Shown("Unlock/MysteryBox/LeftHalf"));
		Assert.Contains(GameObject.Find("Game/InGameMenus/Unlock").GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "drumroll");
		// Six seconds in, the box has burst: its left half is gone and the confetti has started.
		Play.Wait(5.5f);
		Assert.False(Shown("Unlock/MysteryBox/LeftHalf"));
		Assert.True(GameObject.Find("Unlock/Confetti/Burst0").GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal("adrenaline shots", Text("UnlockInfo/UnlockName"));
		Assert.Equal("ruleIconAdrenalineShots", GameObject.Find("UnlockInfo/UnlockIcon/Image").GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("circle", GameObject.Find("UnlockInfo/UnlockIcon/Background").GetComponent<tk2dSprite>().CurrentSprite.name);
		// The name has finished scaling in, and the box is back at x 0, so the shake is over.
		Assert.Equal(Vector3.one, GameObject.Find("UnlockInfo/UnlockName").transform.localScale);
		Assert.Equal(0f, GameObject.Find("Unlock/MysteryBox").transform.localPosition.x);

		// then the new rule's own match, after which the game goes back to the main menu
		Play.Key(KeyCode.E);
		// The next key starts a match of the rule-unlock type, with adrenaline shots in its
		// ruleset.
		Play.Wait(0.5f);
		Assert.Equal(C.GameType.RuleUnlock, GameData.Instance.GameType);
		Assert.Contains(GameData.Instance.Ruleset, rule => rule.Signal == "adrenaline shots");
		Assert.Equal("MatchInit", Match.StateName);
		// each new match crossfades to another background
		SpriteRenderer[] backgrounds = GameObject.Find("Game/Backgrounds").GetComponentsInChildren<SpriteRenderer>();
		Play.Wait(2.5f);
		Assert.Equal(0f, backgrounds[0].color.a);
		// The first background has faded to zero and the alphas add up to one.
		Assert.Equal(1f, backgrounds.Sum(bg => bg.color.a));
		Match.NoErrors();
	}

	// Nothing in the game shows PartyPrep yet: shown here the way the match flow would, before a match.
	static GameObject SpinThePartyWheel(float windUp) {
		Match.Start();
		Play.Wait(0.5f);
		// PartyPrep starts inactive, so it is reached through its parent with FindChild, since
		// GameObject.Find would not see it.
		GameObject prep = GameObject.Find("Game/InGameMenus").transform.FindChild("PartyPrep").gameObject;
		GameObject wedges = prep.transform.FindChild("PartyWheel/Wedges").gameObject;
		// Min and max are set equal so the wind-up is fixed: 0 lands on a preset wedge and 45 on
		// wedge 7 in the tests below. Set returns the component, which lets the calls chain.
		wedges.GetComponent<PartyWedgeManager>().Set("minWindUp", windUp).Set("maxWindUp", windUp);
		// A fixed spin speed, so the wheel stops in the same place every run.
		wedges.GetComponent<SpinAndStop>().Set("minSpinSpeed", 6f).Set("maxSpinSpeed", 6f);
		prep.GetComponent<PartyPrep>().Show();
		return prep;
	}

	[Fact]
	public void PartyPrepSpinsTheWheelAndAPresetWedgeStartsTheMatchAtOnce() {
		GameObject prep = SpinThePartyWheel(0f);
		string[] picked = null;
		// Captures the sorted signals at the moment a preset wedge is chosen.
		prep.GetComponentInChildren<PartyWheel>().OnPresetSelected += () => picked = Signals(GameData.Instance.Ruleset);
		Play.Wait(0.4f);
		// At 0.4 s the wheel is at full size.
		Assert.Equal(Vector3.one, prep.transform.FindChild("PartyWheel/Wedges").localScale);
		Play.Wait(2.5f);
		Assert.False(prep.activeSelf);
		Assert.Equal(Signals(RuleManager.Instance.GetPresetRuleset(0)), picked);
		Assert.Equal("MatchInit", Match.StateName);
		// A preset wedge goes straight to the match, so the box row for four is never turned on.
		Assert.False(prep.transform.FindChild("PartyBoxes/Boxes4").gameObject.activeSelf);
		Match.NoErrors();
	}

	[Fact]
	public void PartyPrepOnARandomWedgeBreaksOneBoxPerRuleShowingEachRuleThenStartsTheMatch() {
		GameObject prep = SpinThePartyWheel(45f);
		Play.Wait(3f);
		// the wheel turned a wedge on: wedge 7 holds seven random rules
		Assert.True(prep.transform.FindChild("PartyBoxes/Boxes7").gameObject.activeSelf);
		// The wheel has shrunk to nothing in x and y.
		Assert.Equal(new Vector3(0f, 0f, 1f), prep.transform.FindChild("PartyWheel/Wedges").localScale);
		// The wedge's rules are taken to be the non-default rules in the ruleset; the count is
		// checked only to lie between 1 and 7.
		List<RuleData> ruleset = GameData.Instance.Ruleset.Where(rule => !RuleManager.Instance.IsRuleDefault(rule)).ToList();
		Assert.InRange(ruleset.Count, 1, 7);
		Play.Wait(2.5f);
		Transform rules = prep.transform.FindChild("PartyRules/Rules7");
		for (int i = 0; i < ruleset.Count; i++) {
			// Titles break at spaces, so "adrenaline shots" shows as two lines, "adrenaline" over
			// "shots".
			Assert.Equal(ruleset[i].Name.Replace(" ", "\n"), rules.GetChild(i).FindChild("Title").GetComponent<tk2dTextMesh>().text);
			Assert.Equal(ruleset[i].Icon, rules.GetChild(i).FindChild("Icon/Foreground").GetComponent<tk2dSprite>().CurrentSprite.name);
			Assert.Equal(Vector3.one, rules.GetChild(i).FindChild("Title").localScale);
		}
		Play.Wait(1f);
		// The last box's top-left piece is off: the boxes have broken open.
		Assert.False(prep.transform.FindChild("PartyBoxes/Boxes7/Box6/TopLeft").gameObject.activeSelf);
		Play.Wait(2.5f);
		Assert.False(prep.activeSelf);
		Assert.Equal("MatchInit", Match.StateName);
		Match.NoErrors();
	}

	static string[] Signals(List<RuleData> rules) {
		// Sorted, so that two rulesets compare equal whatever their order.
		return rules.Select(rule => rule.Signal).OrderBy(s => s).ToArray();
	}

	[Fact]
	public void FavesPlayedAreCountedOncePerDistinctRulesetForTheSessionOnly() {
		Match.Start(setup: data => {
			data.RoundsToWin = 1;
			data.GameType = C.GameType.Fave;
		});
		Match.ToRunning();
		Play.Key(KeyCode.E);
		WaitFor(() => Shown("Game/InGameMenus/MatchResults"), 10f);
		// Kept as the list object itself, so later calls show up in its count.
		List<string> played = (List<string>)UniqueFaveManager.Instance.Get("playedFaves");
		Assert.Single(played);
		// The same rules in reverse order count as the same fave.
		UniqueFaveManager.Instance.HandleFavePlayed(Enumerable.Reverse(GameData.Instance.Ruleset).ToList());
		Assert.Single(played);
		// A different ruleset adds a second entry.
		UniqueFaveManager.Instance.HandleFavePlayed(RuleManager.Instance.GetPresetRuleset(1));
		Assert.Equal(2, played.Count);
		// The save folder holds only the unlock file: the faves are not written to disk.
		Assert.Equal(new[] { "unlocks.dat" }, Directory.GetFiles(Play.DataDir).Select(Path.GetFileName).ToArray());
		Match.NoErrors();
	}

	[Fact]
	public void AShipKnockedIntoAWallCreditsItsLatestHitterForTheWholeKillWindow() {
		Match.Start();
		Match.ToRunning();
		CheckForIndirectKill hit = Match.Body(1).GetComponent<CheckForIndirectKill>();
		// Hit again 0.2 s later, so the kill comes 0.45 s after the first hit but only 0.25 s
		// after the latest.
		hit.HitBy = Match.Ship(0);
		Play.Wait(0.2f);
		hit.HitBy = Match.Ship(0);
		Play.Wait(0.25f);
		Match.Body(1).GetComponent<PlayerDeath>().KillByObstacle();
		// The obstacle kill is credited to ship 0 as a wallop and to ship 1 as a defeat.
		Assert.Equal(1f, StatTracker.Instance.GetStat(0, "Wallops"));
		Assert.Equal(1f, StatTracker.Instance.GetStat(1, "Defeats"));
		Play.Wait(0.5f);
		// Once the window has passed, the hitter is cleared.
		Assert.Null(hit.HitBy);
		Match.NoErrors();
	}
}
