using UnityEngine;

/// <summary>
/// Respawn countdown shown as a fill: the fill child scales from empty to full over the duration,
/// then OnTimerComplete is raised.
/// </summary>
public class FillableTimer : MonoBehaviour {
	public delegate void TimerAction();
	public TimerAction OnTimerComplete;

	[SerializeField]
	private float duration = 3f;
	// Grows from zero to its original scale as the time runs; defaults to the child named "Fill"
	[SerializeField]
	private Transform fill;

	private Vector3 fullScale = Vector3.one;
	private float elapsed;
	private bool isRunning;

	private void Awake() {
		if (fill == null) {
			fill = transform.FindChild("Fill");
		}
		if (fill != null) {
			fullScale = fill.localScale;
		}
	}

	private void OnEnable() {
		elapsed = 0f;
		isRunning = false;
		RefreshFill();
	}

	private void Update() {
		if (!isRunning || Singleton<PauseManager>.Instance.Paused) {
			return;
		}

		elapsed += Time.deltaTime;
		if (elapsed >= duration) {
			elapsed = duration;
			isRunning = false;
			RefreshFill();
			if (OnTimerComplete != null) {
				OnTimerComplete();
			}
			return;
		}
		RefreshFill();
	}

	public void StartTimer() {
		elapsed = 0f;
		isRunning = true;
		RefreshFill();
	}

	public void StopTimer() {
		isRunning = false;
	}

	public void Hide() {
		isRunning = false;
		gameObject.SetActive(false);
	}

	private void RefreshFill() {
		if (fill != null) {
			float t = duration > 0f ? elapsed / duration : 1f;
			fill.localScale = new Vector3(fullScale.x * t, fullScale.y * t, fullScale.z);
		}
	}
}
