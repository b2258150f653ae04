using UnityEngine;

/// <summary>
/// Pulses the score dots while the match recap shows; Stop ends the pulse at rest scale.
/// </summary>
public class ScoreDotEffect : MonoBehaviour {
	[SerializeField]
	private float pulseAmount = 0.2f;
	[SerializeField]
	private float pulseDuration = 0.66f;

	private Vector3 restScale;
	private bool isActive = false;
	private float elapsed;

	private void Awake() {
		restScale = transform.localScale;
	}

	private void OnEnable() {
		elapsed = 0f;
		isActive = true;
	}

	private void Update() {
		if (!isActive) {
			return;
		}

		elapsed += Time.deltaTime;
		float pulse = 1f + pulseAmount * Mathf.Abs(Mathf.Sin(elapsed / pulseDuration * Mathf.PI));
		transform.localScale = new Vector3(restScale.x * pulse, restScale.y * pulse, restScale.z);
	}

	public void Stop() {
		isActive = false;
		transform.localScale = restScale;
	}
}
