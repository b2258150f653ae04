using UnityEngine;

/// <summary>
/// Countdown that raises OnTimerComplete when it runs out and shows the time left on the text meshes under it.
/// StartTimer runs it from the full time, StopTimer stops it, Reset puts the full time back.
/// </summary>
public class Timer : MonoBehaviour {
	public delegate void TimerAction();
	public TimerAction OnTimerComplete;

	// Length of the countdown in seconds
	[SerializeField]
	private float duration = 5f;
	// Take the length from the match's time limit (GameData.TimeLimit) when one is set
	[SerializeField]
	private bool useGameTimeLimit;

	private float remaining;
	private bool isRunning;
	private tk2dTextMesh[] texts;

	private void Awake() {
		texts = GetComponentsInChildren<tk2dTextMesh>(true);
		ShowTexts(enabled);
		Reset();
	}

	// The time left shows while the timer is in use (a game mode enables it only when it plays on time).
	private void OnEnable() {
		ShowTexts(true);
	}

	private void OnDisable() {
		ShowTexts(false);
	}

	private void ShowTexts(bool shown) {
		for (int i = 0; i < texts.Length; i++) {
			texts[i].GetComponent<Renderer>().enabled = shown;
		}
	}

	private void Update() {
		if (!isRunning || Singleton<PauseManager>.Instance.Paused) {
			return;
		}

		remaining -= Time.deltaTime;
		if (remaining <= 0f) {
			remaining = 0f;
			isRunning = false;
			RefreshText();
			if (OnTimerComplete != null) {
				OnTimerComplete();
			}
			return;
		}
		RefreshText();
	}

	public void StartTimer() {
		Reset();
		isRunning = true;
	}

	public void StopTimer() {
		isRunning = false;
	}

	public void Reset() {
		isRunning = false;
		if (useGameTimeLimit && Singleton<GameData>.Instance.TimeLimit > 0f) {
			duration = Singleton<GameData>.Instance.TimeLimit;
		}
		remaining = duration;
		RefreshText();
	}

	private void RefreshText() {
		if (texts == null) {
			return;
		}

		int seconds = Mathf.CeilToInt(remaining);
		string text = duration >= 60f ? (seconds / 60) + ":" + (seconds % 60).ToString("00") : seconds.ToString();
		for (int i = 0; i < texts.Length; i++) {
			if (texts[i].text != text) {
				texts[i].text = text;
				texts[i].Commit();
			}
		}
	}

	public bool IsRunning {
		get { return isRunning; }
	}
}
