/*
 * Animates a tk2dTextMesh counting from the value set through Value up to TargetValue over
 * Duration seconds. It takes one step per equal slice of time and ends exactly on the target.
 * Value, TargetValue and Duration must be set before Activate, which reads them to size each step.
 */
using UnityEngine;

public class CountUpText : MonoBehaviour {

	[SerializeField]
	private float duration = 0.33f;

	private tk2dTextMesh textMesh;
	private float elapsed = 0.0f;
	private bool isCounting = false;
	private int currentValue = -1;
	private int targetValue = -1;
	private float timePerIncrement = 0.0f;

	void Awake() {
		textMesh = GetComponent<tk2dTextMesh>();
	}

	void Update() {
		if(isCounting) {
			elapsed += Time.deltaTime;
			// For example counting 2 to 5 over 0.33 s gives 0.11 s per step, so at 0.25 s the text
			// shows 4.
			int increment = (int)(elapsed / timePerIncrement);
			textMesh.text = (currentValue + increment).ToString();

			// Truncate duration
			if(elapsed >= duration) {
				isCounting = false;
				currentValue = targetValue;
				textMesh.text = currentValue.ToString();
			}
		}
	}

	public void Activate() {
		elapsed = 0.0f;
		isCounting = true;
		timePerIncrement = duration / (targetValue - currentValue);
	}

	public int Value {
		set {
			currentValue = value;
			textMesh.text = currentValue.ToString();
		}
	}

	public int TargetValue {
		set { targetValue = value; }
	}

	public float Duration {
		set { duration = value; }
	}
}
