/*
 * Turns the PlayerInput off for a given number of seconds, counts that time down in Update, and
 * turns input back on once the remaining time reaches zero or below.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerInput))]
public class DisablePlayerInput : MonoBehaviour {
	private PlayerInput input;

	private float timeDisabled;

	private void Awake() {
		this.input = this.GetComponent<PlayerInput>();
	}

	private void Update() {
		if(this.timeDisabled != 0f) {
			this.timeDisabled -= Time.deltaTime;

			if(this.timeDisabled <= 0f) {
				this.EnableInput();
			}
		}
	}

	public void DisableInput(float duration) {
		this.input.Enabled = false;
		this.timeDisabled = duration;
	}

	private void EnableInput() {
		this.input.Enabled = true;
		this.timeDisabled = 0f;
	}
}
