/*
 * Layers music for each player over two background loops. Awake creates one looping source and one
 * FadeAudio for each of NumLoops layers per player, routed to that layer's mixer group. Start
 * plays every source at once so all layers stay in step, and the mixer decides which ones are
 * heard. When the current mode reports a round winner, RefreshPlayerLoop fades that player's
 * previous layer out and the layer for the new score in. Match end fades everything out, while
 * sudden death drops every mixer volume at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class ManageGameMusic : MonoBehaviour {
	private const int NumLoops = 4;

	private ManageGameState gameState;

	[SerializeField]
	private AudioClip[] mainBgLoops;
	[SerializeField]
	private AudioClip[] subBgLoops;
	[SerializeField]
	private AudioClip[] player0Loops;
	[SerializeField]
	private AudioClip[] player1Loops;
	[SerializeField]
	private AudioClip[] player2Loops;
	[SerializeField]
	private AudioClip[] player3Loops;

	private AudioClip[][] playerLoops;

	private AudioSource mainBgSource;
	private AudioSource subBgSource;
	
	private AudioSource[] player0Sources;
	private AudioSource[] player1Sources;
	private AudioSource[] player2Sources;
	private AudioSource[] player3Sources;

	private AudioSource[][] playerSources;

	private FadeAudio[][] audioFades;
	private FadeAudio mainBgAudioFade;
	private FadeAudio subBgAudioFade;
	
	[SerializeField]
	private AudioMixerGroup bgMixerGroup;
	[SerializeField]
	private AudioMixerGroup[] player0MixerGroups;
	[SerializeField]
	private AudioMixerGroup[] player1MixerGroups;
	[SerializeField]
	private AudioMixerGroup[] player2MixerGroups;
	[SerializeField]
	private AudioMixerGroup[] player3MixerGroups;

	private AudioMixerGroup[][] playerMixerGroups;

	/// <summary>
	/// Each player's loop and mixer group arrays need at least NumLoops entries, and both
	/// background arrays need at least one, or indexing here throws.
	/// </summary>
	void Awake() {
		gameState = GetComponent<SelectGameStateManager>().GetSelectedStateManager();

		mainBgSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, true, mainBgLoops[0]);
		mainBgSource.outputAudioMixerGroup = bgMixerGroup;
		subBgSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, true, subBgLoops[0]);
		subBgSource.outputAudioMixerGroup = bgMixerGroup;
		
		playerLoops = new AudioClip[][] { player0Loops, player1Loops, player2Loops, player3Loops };

		player0Sources = new AudioSource[NumLoops];
		player1Sources = new AudioSource[NumLoops];
		player2Sources = new AudioSource[NumLoops];
		player3Sources = new AudioSource[NumLoops];

		playerMixerGroups = new AudioMixerGroup[][] { player0MixerGroups, player1MixerGroups, player2MixerGroups, player3MixerGroups };
		for (int i = 0; i < NumLoops; i++) {
			player0Sources[i] = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, true, player0Loops[i]);
			player0Sources[i].outputAudioMixerGroup = player0MixerGroups[i];
			player1Sources[i] = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, true, player1Loops[i]);
			player1Sources[i].outputAudioMixerGroup = player1MixerGroups[i];
			player2Sources[i] = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, true, player2Loops[i]);
			player2Sources[i].outputAudioMixerGroup = player2MixerGroups[i];
			player3Sources[i] = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, true, player3Loops[i]);
			player3Sources[i].outputAudioMixerGroup = player3MixerGroups[i];
		}

		playerSources = new AudioSource[][] { player0Sources, player1Sources, player2Sources, player3Sources };

		// The outer count of four is the player count; the fades are indexed by player and then
		// layer, like playerSources.
		audioFades = new FadeAudio[4][];
		for (int i = 0; i < 4; i++) {
			FadeAudio[] sourceFade = new FadeAudio[NumLoops];
			for (int j = 0; j < NumLoops; j++) {
				sourceFade[j] = gameObject.AddComponent<FadeAudio>();
				sourceFade[j].MixerGroup = playerMixerGroups[i][j];
			}
			audioFades[i] = sourceFade;
		}

		mainBgAudioFade = gameObject.AddComponent<FadeAudio>();
		mainBgAudioFade.MixerGroup = bgMixerGroup;
		subBgAudioFade = gameObject.AddComponent<FadeAudio>();
		subBgAudioFade.MixerGroup = bgMixerGroup;
	}

	void OnEnable ()
	{
		if (gameState != null)
		{
			gameState.OnGameModeChanged += RefreshEventSubscriptions;
			gameState.OnMatchEnd += FadeOutLoops;
			if (gameState.CurrentGameMode != null)
			{
				gameState.CurrentGameMode.OnRoundWinnerDetermined += HandleRoundWin;
				gameState.CurrentGameMode.OnSuddenDeath += StopAllMusic;
			}
		}
	}

	void OnDisable ()
	{
		if (gameState != null)
		{
			gameState.OnGameModeChanged -= RefreshEventSubscriptions;
			gameState.OnMatchEnd -= FadeOutLoops;
			if (gameState.CurrentGameMode != null)
			{
				gameState.CurrentGameMode.OnRoundWinnerDetermined -= HandleRoundWin;
				gameState.CurrentGameMode.OnSuddenDeath -= StopAllMusic;
			}
		}
	}

	private void RefreshEventSubscriptions ()
	{
		if (gameState.PrevMode != null)
		{
			gameState.PrevMode.OnRoundWinnerDetermined -= HandleRoundWin;
			gameState.PrevMode.OnSuddenDeath -= StopAllMusic;
		}

		if (gameState.CurrentGameMode != null)
		{
			gameState.CurrentGameMode.OnRoundWinnerDetermined += HandleRoundWin;
			gameState.CurrentGameMode.OnSuddenDeath += StopAllMusic;
		}
	}

	void Start() {
		mainBgSource.Play();
		subBgSource.Play();

		InitLoops(player0Sources);
		InitLoops(player1Sources);
		InitLoops(player2Sources);
		InitLoops(player3Sources);
	}

	/// <summary>
	/// All layers start together so they share one playback position, and fading alone changes what
	/// is audible.
	/// </summary>
	private void InitLoops(AudioSource[] loops) 
	{
		for (int i = 0; i < loops.Length; i++) 
		{
			AudioSource loop = loops[i];
			loop.Play();
		}
	}

	/// <summary>
	/// Only the background fades back in; player layers keep their current fade state.
	/// </summary>
	public void Reset() {
		mainBgAudioFade.StartFadeIn("BgLoops");
	}

	private void RefreshPlayerLoop (int playerId)
	{
		if (playerId < 0 || playerId >= 4) {
			return;
		}

		AudioClip[] loops = playerLoops[playerId];

		int score = Singleton<GameData>.Instance.GetPlayerScore(playerId);
		int numLoops = playerLoops[playerId].Length;

		// Spreads RoundsToWin minus 1 points over the layers. With RoundsToWin 9 and four layers
		// that is 2 points per layer, so a score of 5 gives round(4 / 2) = 2: layer 2 fades in and
		// layer 1 fades out.
		float minorPtsPerMajorPt = (Singleton<GameData>.Instance.RoundsToWin - 1.0f) / numLoops;
		float loopIndex = Mathf.Round((score - 1) / minorPtsPerMajorPt);
		int loopIndexToPlay = (int)loopIndex;
		if (loopIndexToPlay >= numLoops) {
			loopIndexToPlay = numLoops - 1;
		}

		// A score of RoundsToWin or more leaves every layer unchanged.
		if (score >= Singleton<GameData>.Instance.RoundsToWin) {
			return;
		}

		int loopToFadeout = -1;
		int loopToFadeIn = -1;

		AudioSource fadeInLoop = null;
		AudioSource fadeOutLoop = null;

		loopToFadeIn = loopIndexToPlay;
		fadeOutLoop = playerSources[playerId][loopToFadeIn];

		// Layer 0 has no lower layer to fade out; for higher layers, the incoming source jumps to
		// the main background's sample position so it enters in time.
		if (loopIndexToPlay > 0)
		{
			loopToFadeout = loopIndexToPlay - 1;
			fadeInLoop = playerSources[playerId][loopToFadeout];
			fadeOutLoop.timeSamples = mainBgSource.timeSamples;
		}

		if (fadeInLoop != null) {
			audioFades[playerId][loopToFadeout].StartFadeOut( "Player" + playerId + "Loop" + loopToFadeout, true );
		}
		if (fadeOutLoop != null) {
			audioFades[playerId][loopToFadeIn].StartFadeIn( "Player" + playerId + "Loop" + loopToFadeIn );
		}
	}

	private void HandleRoundWin (int winnerIndex)
	{
		if (winnerIndex < 0 || winnerIndex >= 4) {
			return;
		}

		RefreshPlayerLoop(winnerIndex);
	}

	/// <summary>
	/// Waits out the rest of the loop's current pass, then snaps its sample position to the main
	/// background, and repeats until the coroutine is stopped.
	/// </summary>
	IEnumerator MaintainMusicSync(AudioSource syncedLoop) {
		while (true) {
			yield return new WaitForSeconds(syncedLoop.clip.length - syncedLoop.time);
			syncedLoop.timeSamples = mainBgSource.timeSamples;
		}
	}

	private void FadeOutLoops ()
	{
		mainBgAudioFade.StartFadeOut( "BgLoops", false );
		// Both loops run to four, matching the player count and NumLoops.
		for (int i = 0; i < 4; i++) {
			for (int j = 0; j < 4; j++) {
				audioFades[i][j].StartFadeOut( "Player" + i + "Loop" + j, false);
			}
		}
	}

	public void StopAllMusic ()
	{
		// Writes the mixer's lowest level of -80 dB straight to the exposed volume parameters,
		// without fading; player parameters use the fade names with a Vol suffix.
		bgMixerGroup.audioMixer.SetFloat("BgLoopsVol", -80f);

		for (int i = 0; i < 4; i++) {
			for (int j = 0; j < 4; j++) {
				playerMixerGroups[i][j].audioMixer.SetFloat( "Player" + i + "Loop" + j + "Vol", -80f);
			}
		}
	}
}
