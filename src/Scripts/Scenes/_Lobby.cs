/*
 * Runs the lobby scene. It makes sure the manager prefabs exist, plays music, counts joined
 * players to show or hide the start prompt, and hands out names from a shuffled queue. When the
 * lobby timer completes, it fades audio, runs exit transitions, waits 1.66 seconds and loads
 * GameScene. BackOut instead fades out and returns to the main menu once the transition finishes.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class Lobby : MonoBehaviour {

	[SerializeField]
	private AudioClip musicClip;
	[SerializeField]
	private AudioClip countdownClip;
	[SerializeField]
	private AudioMixerGroup musicMixerGroup;
	[SerializeField]
	private AudioMixerGroup sfxMixerGroup;
	
	private PlayerQuad[] quads;

	private AudioSource musicSource;
	private AudioSource countdownSource;
	private TransitionManager transition;
	private FadeAudio musicFade;
	[SerializeField]
	private FadeAudio[] playerLoopFades;

	private int numPlayers;
	private Queue<string> nameQueue;

	private Transform startPrompt;

	private GameData gameData;

	private void Awake() {
		// A manager is created only when no object has that name. Renaming drops the "(Clone)"
		// suffix that Instantiate adds, so later Find calls match.
		if (GameObject.Find("InputManager") == null) {
			GameObject inputManager = (GameObject)Instantiate(Resources.Load("Prefabs/Managers/InputManager"));
			inputManager.name = "InputManager";
		}

		if (GameObject.Find("PlayerAudioManager") == null) {
			GameObject playerAudioManager = (GameObject)Instantiate(Resources.Load("Prefabs/Managers/PlayerAudioManager"));
			playerAudioManager.name = "PlayerAudioManager";
		}

		musicSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1f, true, musicClip);
		musicSource.outputAudioMixerGroup = musicMixerGroup;

		countdownSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1f, false, countdownClip);
		countdownSource.outputAudioMixerGroup = sfxMixerGroup;

		transition = GetComponent<TransitionManager>();
		musicFade = GetComponent<FadeAudio>();

		quads = transform.FindChild("PlayerQuads").GetComponentsInChildren<PlayerQuad>();

		startPrompt = transform.FindChild("StartPrompt");

		gameData = Singleton<GameData>.Instance;
	}


	private void Start() {
		InitNameQueue();

		if (GameObject.Find("InputManager") == null) {
			GameObject inputManager = (GameObject)Instantiate(Resources.Load("Prefabs/Managers/InputManager"));
			inputManager.name = "InputManager";
		}

		musicSource.Play();
		musicFade.StartFadeIn(name);
		transition.StartEnter();
	}

	private void OnEnable() {
		// Exit runs when the lobby countdown timer finishes.
		transform.FindChild("LobbyTimer").GetComponent<Timer>().OnTimerComplete += Exit;

		if (quads != null) {
			for (int i = 0; i < quads.Length; i++) {
				quads[i].OnPlayerJoined += IncrementNumPlayers;
				quads[i].OnPlayerLeftToChooseName += DecrementNumPlayers;
			}
		}
	}

	private void OnDisable() {
		transform.FindChild("LobbyTimer").GetComponent<Timer>().OnTimerComplete -= Exit;

		if (quads != null) {
			for (int i = 0; i < quads.Length; i++) {
				quads[i].OnPlayerJoined -= IncrementNumPlayers;
				quads[i].OnPlayerLeftToChooseName -= DecrementNumPlayers;
			}
		}
	}

	/// <summary>
	/// Builds a random order in which each name appears once by drawing and removing a random
	/// remaining entry. For example, with A, B, C, a draw of 1 queues B, then the draw is made from
	/// A and C.
	/// </summary>
	private void InitNameQueue() {
		// Ininitalize names
		nameQueue = new Queue<string>();
		int numNames = C.Names.Length;
		List<string> tempNames = new List<string>();

		for (int i = 0; i < numNames; i++) {
			tempNames.Add(C.Names[i]);
		}
		
		int nameIndex = 0;
		while (tempNames.Count > 0) {
			nameIndex = Random.Range(0, tempNames.Count);
			nameQueue.Enqueue(tempNames[nameIndex]);
			tempNames.RemoveAt(nameIndex);
		}
	}

	private void Exit() {
		countdownSource.Play();
		musicFade.StartFadeOut(name, false);
		for (int i = 0; i < playerLoopFades.Length; i++) {
			playerLoopFades[i].StartFadeOut(playerLoopFades[i].gameObject.name, false);
		}

		if (quads != null) {
			for (int i = 0; i < quads.Length; i++) {
				quads[i].HandleLobbyExit();
			}
		}

		transform.FindChild("BulletGuards").gameObject.SetActive(false);

		transition.StartExit();
		// QueueStartGame unsubscribes itself, so the start is scheduled once per exit.
		transition.OnComplete += QueueStartGame;

		startPrompt.GetComponentInChildren<Transition>().StartExit();
	}

	private void QueueStartGame() {
		transition.OnComplete -= QueueStartGame;
		StartCoroutine(StartGameAfterDelay(1.66f));
	}

	/// <summary>
	/// Counts frame time after each yield, so the load happens on the first frame where at least
	/// delay seconds have passed.
	/// </summary>
	private IEnumerator StartGameAfterDelay(float delay) {
		float elapsed = 0.0f;
		while (elapsed < delay) {
			yield return null;
			elapsed += Time.deltaTime;
		}
		
		StartGame();
	}

	private void StartGame() {
		Application.LoadLevel("GameScene");
	}

	public void BackOut() {
		musicFade.StartFadeOut(name, false);
		musicFade.StartFadeOut(name, false);
		for (int i = 0; i < playerLoopFades.Length; i++) {
			playerLoopFades[i].StartFadeOut(playerLoopFades[i].gameObject.name, false);
		}
		transform.FindChild("BulletGuards").gameObject.SetActive(false);

		PlayerQuad[] playerQuads = transform.FindChild("PlayerQuads").GetComponentsInChildren<PlayerQuad>();
		for (int i = 0; i < playerQuads.Length; i++) {
			if (playerQuads[i] != null) {
				playerQuads[i].enabled = false;
			}
		}

		transition.StartExit();
		transition.OnComplete += ReturnToMainMenu;
	}
	
	/// <summary>
	/// Clears the sector choice before leaving: -1 for the sector number, and not randomized.
	/// </summary>
	private void ReturnToMainMenu() {
		gameData.SectorNumber = -1;
		gameData.RandomizedSector = false;
		Application.LoadLevel("MainMenuScene");
	}

	/// <summary>
	/// The prompt enters when the count goes from 0 to 1 and exits when it falls back to 0.
	/// </summary>
	private void IncrementNumPlayers() {
		if (++numPlayers == 1) {
			startPrompt.GetComponentInChildren<Transition>().StartEnter();
		}
	}

	private void DecrementNumPlayers() {
		if (--numPlayers == 0) {
			startPrompt.GetComponentInChildren<Transition>().StartExit();
		}
	}

	/// <summary>
	/// Each call removes a name for good; the queue is not refilled, and Dequeue throws once it is
	/// empty.
	/// </summary>
	public string PopName() {
		return nameQueue.Dequeue();
	}

	private void Update() {
	}
}
