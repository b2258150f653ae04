/*
 * Shows a message by enabling its MoveTo component, counts duration seconds, then hides it by
 * enabling MoveFrom. IsFinished turns true once the message has been hidden and MoveFrom's enabled
 * flag is false again.
 */
using UnityEngine;

public class WinnerMessage : MonoBehaviour {
	public float duration = 1.5f;
	private bool hasShown = false;
	private bool isShowing = false;
	private float elapsed = 0f;

	public AudioClip enterSFX;
	public AudioClip exitSFX;

	void Start() {
		isShowing = false;
		hasShown = false;
		elapsed = 0f;
	}

	void Update() {
		if (isShowing) {
			elapsed += Time.deltaTime;
			if (elapsed >= duration) {
				Hide();
			}
		}	
	}

	public void Show() {
		MoveTo script = GetComponent<MoveTo>();
		script.enabled = true;
		isShowing = true;
		elapsed = 0f;
	}

	public void Hide() {
		MoveFrom script = GetComponent<MoveFrom>();
		hasShown = true;
		script.enabled = true;
		isShowing = false;
	}

	public bool IsFinished {
		get {
			return (hasShown && !GetComponent<MoveFrom>().enabled);
		}
	}

	public bool HasShown {
		set {
			hasShown = false;
		}
	}
}
