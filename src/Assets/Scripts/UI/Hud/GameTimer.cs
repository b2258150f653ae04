/*
 * Reads GameData's time limit on Awake; StartTimer starts the "Countdown" coroutine.
 */
using UnityEngine;

public class GameTimer : MonoBehaviour {
	
	private float gameLength;
	
	private void Awake() {
		gameLength = Singleton<GameData>.Instance.TimeLimit;
	}
	
	
	public void StartTimer() {
		StartCoroutine("Countdown");
	}
}
