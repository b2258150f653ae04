/*
 * Drives the standings, ready-up, podium, stage select, quit and exemption screens one at a time.
 * Each screen is fed the bus messages its host scene would send, and its positions, sprites and
 * texts are checked after timed waits. BusRecorder links the test to the bus: Listen registers a
 * new recorder for the named messages and collects what the screen sends out, and Send broadcasts
 * a message with no sender. Players fills GameData with named, scored players and locks their
 * ranks before the screen reads them. Every test calls Screens.Register before Play.Start loads
 * its screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Listens on the message bus for the messages a screen sends out, and sends the ones its scene would send it.
public class BusRecorder : MonoBehaviour {
	/// <summary>
	/// Message names in the order they were received, one entry per delivery.
	/// </summary>
	public List<string> Heard = new List<string>();

	public static BusRecorder Listen(params string[] names) {
		GameObject go = new GameObject("BusRecorder");
		BusRecorder recorder = go.AddComponent<BusRecorder>();
		foreach (string name in names) {
			// Each name gets its own Listener that points at HandleMessage by method name on the
			// recorder's object.
			Bus.RegisterListener(new Listener(name, go, "HandleMessage"));
		}
		return recorder;
	}

	public static void Send(string name, string value = "") {
		Bus.SendToListeners(new Message(null, name, value));
	}

	static MessageManager Bus {
		// Looks the manager up by object name on every access, so the loaded scene must contain a
		// MessageManager object whenever Listen or Send is called.
		get { return GameObject.Find("MessageManager").GetComponent<MessageManager>(); }
	}

	public void HandleMessage(Message m) {
		// Only the name is kept; message values are dropped.
		Heard.Add(m.MessageName);
	}
}

public class ScreensTests {
	static GameData Players(params int[] scores) {
		GameData data = GameData.Instance;
		// Player ids run 0 to n-1 in argument order, and ranks are locked once after all players
		// are added. With Players(2, 5), player 1 holds the higher score and rank 1, and player 0
		// rank 2, as the standings test expects.
		for (int i = 0; i < scores.Length; i++) {
			data.AddPlayer(i);
			data.AddPlayerName(i, "player " + i);
			data.AddPlayerScore(i, scores[i]);
		}
		data.LockPlayerRanks();
		return data;
	}

	static T Find<T>(string path) where T : Component {
		// GameObject.Find returns null for a missing or inactive object, so this throws instead of
		// returning null.
		return GameObject.Find(path).GetComponent<T>();
	}

	[Fact]
	public void StandingsPointsFillEachPlayersBarThenReadyUpStartsTheNextMatchOnceEveryoneIsReady() {
		Screens.Register();
		Play.Start(Screens.Standings);
		Players(2, 5);
		Play.Wait(0.1f);
		BusRecorder bus = BusRecorder.Listen("StartNextMatch", "ReturnToMainMenu", "ReadyUpShown");
		// The divider's scale is taken before the standings show, so the test can check later that
		// it has changed.
		Vector3 dividerScale = GameObject.Find("GameDivider").transform.localScale;

		BusRecorder.Send("ShowPlayerStandings");
		Play.Wait(1f);
		// the winner (player 1, rank 1) gets the full share, player 0 (rank 2) half of it: bars rise by player, not by rank
		Assert.Equal(0f, GameObject.Find("PlayerStandings/PointsBars/PlayerBar1").transform.position.y, 1);
		Assert.Equal(-150f, GameObject.Find("PlayerStandings/PointsBars/PlayerBar0").transform.position.y, 1);
		Assert.Equal("1", Find<tk2dTextMesh>("PlayerStandings/PointsBars/PlayerBar1").text);
		// The first reward-point marker stays hidden while the bars fill.
		Assert.False(GameObject.Find("PlayerStandings/RewardPoints").transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
		Assert.Equal(0.5f, GameObject.Find("GameDivider").transform.localScale.x);
		Assert.NotEqual(dividerScale, GameObject.Find("GameDivider").transform.localScale);

		// the bars contract and the ready-up screen comes in
		Play.Wait(1.5f);
		// By now the bars have contracted, and the ready-up screen has sent ReadyUpShown and
		// nothing else.
		Assert.Equal(120f, GameObject.Find("PlayerStandings/PointsBars/PlayerBar0").transform.position.y, 1);
		Assert.Equal(new[] { "ReadyUpShown" }, bus.Heard.ToArray());
		Assert.True(GameObject.Find("ReadyUp/ButtonPrompts/Prompts0/Prompt1").activeSelf);

		Play.Key(KeyCode.E);
		Play.Wait(0.5f);
		Assert.Equal(C.PlayerColors[0], Find<tk2dSprite>("ReadyUp/PlayerShips/PlayerShip0").color);
		Assert.True(GameObject.Find("ReadyUp/ButtonPrompts/Prompts0/Prompt2").activeSelf);
		// GameObject.Find skips inactive objects, so null means Prompt1 was hidden or removed once
		// player 0 readied.
		Assert.Null(GameObject.Find("ReadyUp/ButtonPrompts/Prompts0/Prompt1"));
		// One ready player is not enough; StartNextMatch waits for the second key press.
		Assert.DoesNotContain("StartNextMatch", bus.Heard);
		Play.Key(KeyCode.Y);
		Play.Wait(0.1f);
		Assert.Contains("StartNextMatch", bus.Heard);

		// hiding turns the ships round, then the screen goes
		BusRecorder.Send("HideReadyUp");
		Play.Wait(1.5f);
		Assert.Equal(180f, GameObject.Find("ReadyUp").transform.Find("PlayerShips/PlayerShip1").localEulerAngles.z, 1);
		// transform.Find is used because, unlike GameObject.Find, it also reaches inactive
		// children such as PlayerShips.
		Assert.False(GameObject.Find("ReadyUp").transform.Find("PlayerShips").gameObject.activeSelf);
		Assert.DoesNotContain("ReturnToMainMenu", bus.Heard);
		Play.NoErrors();
	}

	[Fact]
	public void ReadyUpReturnsToTheMainMenuWhenAllButOnePlayerDropsOut() {
		Screens.Register();
		Play.Start(Screens.Standings);
		Players(5, 1, 3);
		Play.Wait(0.1f);
		BusRecorder bus = BusRecorder.Listen("StartNextMatch", "ReturnToMainMenu");
		// With three players, one drop-out and a ready press send nothing. The second drop-out
		// leaves a single player, and only ReturnToMainMenu is sent.
		BusRecorder.Send("ShowReadyUp");
		Play.Wait(1f);
		BusRecorder.Send("PlayerDropOut");
		Play.Key(KeyCode.E);
		Play.Wait(0.1f);
		Assert.Empty(bus.Heard);
		BusRecorder.Send("PlayerDropOut");
		Play.Wait(0.1f);
		Assert.Equal(new[] { "ReturnToMainMenu" }, bus.Heard.ToArray());
		Play.NoErrors();
	}

	[Fact]
	public void PodiumBarRisesToItsRankThenShowsTheRecapAndShrinksToTheDivider() {
		Screens.Register();
		Play.Start(Screens.Podium);
		Players(5, 2);
		// The bar's ID, values and rank are set by hand, so the asserts depend only on the bar
		// itself. The two event handlers record the divider ID it reports and how many times it
		// goes offscreen.
		PlayerBarNew bar = Object.FindObjectOfType<PlayerBarNew>();
		int dividerOf = -1, offscreen = 0;
		bar.OnDividerState += id => dividerOf = id;
		bar.OnOffscreenState += () => offscreen++;
		bar.BarID = 0;
		bar.MaxValue = 1f;
		bar.TargetValue = 1f;
		bar.Rank = 1;
		Assert.Equal("1", Find<tk2dTextMesh>("PlayerBar0/Rank/Number").text);
		Assert.Equal("st", Find<tk2dTextMesh>("PlayerBar0/Rank/Suffix").text);
		Assert.Equal("panelBase_720", Find<tk2dSprite>("PlayerBar0/Tail/TailEnd").CurrentSprite.name);

		bar.TransitionToPodium(true);
		Assert.True(bar.GetComponent<AudioSource>().isPlaying);
		Play.Wait(1.1f);
		Assert.Equal(new Vector2(0f, 300f), (Vector2)bar.transform.position);
		// A recap requested right after the podium rise does not set IsMatchRecap.
		bar.TransitionToMatchRecap();
		Assert.False(bar.IsMatchRecap);
		bar.TransitionToOriginalPosition();
		Play.Wait(0.4f);
		Assert.Equal(-360f, bar.transform.position.x, 1);

		bar.TransitionToMatchRecap();
		Play.Wait(0.7f);
		Assert.True(GameObject.Find("PlayerBar0/RecapInfo/FinalScore/Starburst").activeSelf);
		// Players gave player 0 five points, and the fifth dot, ScoreDot4, is expected to be full.
		Assert.Equal("pointMarkerFull", Find<tk2dSprite>("PlayerBar0/RecapInfo/ScoreDots/ScoreDot4").CurrentSprite.name);
		Assert.Equal(0f, GameObject.Find("PlayerBar0/Ship").transform.localScale.x);
		// IsMatchRecap only turns true after ScaleToMatchRecap, which also recolours the bar with
		// the player's secondary colour.
		bar.ScaleToMatchRecap();
		Play.Wait(0.4f);
		Assert.True(bar.IsMatchRecap);
		Assert.Equal(C.PlayerSecondaryColors[0], Find<tk2dSprite>("PlayerBar0/Bar").color);

		bar.TransitionToDivider();
		Play.Wait(0.8f);
		Assert.True(bar.IsDivider);
		// The divider event passes BarID, 0 here, and the recap info is removed by then.
		Assert.Equal(0, dividerOf);
		Assert.Null(GameObject.Find("PlayerBar0/RecapInfo"));
		bar.TransitionToOffscreen(true);
		Play.Wait(0.4f);
		Assert.Equal(1, offscreen);
		// Going offscreen fires the event exactly once and flattens the bar to zero height.
		Assert.Equal(0f, bar.transform.Find("Bar").localScale.y);
		Play.NoErrors();
	}

	[Fact]
	public void OldStageSelectScrollsThroughTheStagesAndStartsTheGameOnTheChosenOne() {
		Screens.Register();
		Play.Start(Screens.StageSelect);
		Play.Wait(0.5f);
		Assert.Equal(C.StageNames[0], Find<tk2dTextMesh>("StageName").text);
		// Holding D for 0.1 s moves one stage along. The chosen stage then sits scaled to 1 at x =
		// 0.
		Play.Key(KeyCode.D, 0.1f);
		Play.Wait(0.5f);
		Assert.Equal(C.StageNames[1], Find<tk2dTextMesh>("StageName").text);
		Assert.Equal(1f, GameObject.Find("StageCollection").transform.GetChild(1).localScale.x, 2);
		Assert.Equal(0f, GameObject.Find("StageCollection").transform.GetChild(1).position.x, 1);
		Play.Key(KeyCode.E);
		Play.Wait(0.1f);
		// Selecting stage 1 stores it as the sector number and switches to GameScene.
		Assert.Equal(1, GameData.Instance.SectorNumber);
		Assert.Equal("GameScene", Engine.ActiveScene);
	}

	[Fact]
	public void QuitPromptShowsItsButtonOnlyWhileQuittingIsAllowed() {
		Screens.Register();
		Play.Start(Screens.Quit);
		Play.Wait(0.1f);
		// There is no wait after Send, so the screen must show or hide its button within the
		// SendToListeners call.
		BusRecorder.Send("CanQuit", "false");
		Assert.Null(GameObject.Find("QuitMessage/Button"));
		Assert.Null(GameObject.Find("QuitMessage/PromptText"));
		BusRecorder.Send("CanQuit", "true");
		Assert.NotNull(GameObject.Find("QuitMessage/Button"));
		Assert.NotNull(GameObject.Find("QuitMessage/PromptText"));
		Play.NoErrors();
	}

	// The carousel's middle item, the one a select acts on, and how far its strikethrough is drawn.
	static ExemptionCarouselItem Middle() {
		// Takes the first item within 1 unit of x = 0. If none is there, Array.Find returns null
		// and callers throw.
		return System.Array.Find(Object.FindObjectsOfType<ExemptionCarouselItem>(), i => Mathf.Abs(i.transform.position.x) < 1f);
	}

	static float Struck() {
		// Reads 0 when the rule is not struck through and 1 when it is fully struck.
		return Middle().transform.Find("Strikethrough").localScale.x;
	}

	[Fact]
	public void ExemptionCarouselExemptsTheMiddleRuleTakesItBackAndRefusesTheLastOfAMandatoryGroup() {
		Screens.Register();
		Play.Start(Screens.Exemptions);
		Play.Wait(1f);	// the option is focused: its lines part and the carousel shows
		RuleManager rules = RuleManager.Instance;
		Assert.Equal("deadly bullet", Middle().Text);
		Assert.Equal(0f, Struck());

		Play.Key(KeyCode.E);
		Play.Wait(0.3f);
		Assert.True(rules.IsRuleExempt("deadly bullet"));
		Assert.Equal(1f, Struck());
		Play.Key(KeyCode.E);	// selected again: taken back
		Play.Wait(0.3f);
		Assert.False(rules.IsRuleExempt("deadly bullet"));
		Assert.Equal(0f, Struck());

		Play.Key(KeyCode.E);
		// E exempts deadly bullet again, then D moves on without waiting, so bounce bullet is
		// selected while deadly bullet is exempt.
		Play.Key(KeyCode.D);	// on to the other bullet rule: the last of its group can't be exempt as well
		Play.Wait(0.3f);
		Assert.Equal("bounce bullet", Middle().Text);
		Play.Key(KeyCode.E);
		Play.Wait(0.3f);
		Assert.False(rules.IsRuleExempt("bounce bullet"));
		Assert.Equal(0f, Struck());
		// The refused select leaves the earlier exemption in place.
		Assert.True(rules.IsRuleExempt("deadly bullet"));
		Play.NoErrors();
	}
}
