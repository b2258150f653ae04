/*
 * Raises Time.timeScale by rateOfIncrease per second until maxTimeScale, clamping any overshoot;
 * because deltaTime is scaled, a time scale of zero never rises.
 */
using UnityEngine;

public class IncreaseTimeScaleConstantly : MonoBehaviour {
	[SerializeField]
	private float rateOfIncrease = 0.05f;
	[SerializeField]
	private float maxTimeScale = 1.0f;

	void Update () {
		if (Time.timeScale < maxTimeScale)
		{
			Time.timeScale += rateOfIncrease * Time.deltaTime;
			if (Time.timeScale > maxTimeScale) {
				Time.timeScale = maxTimeScale;
			}
		}
	}
}
