/*
 * A lobby button that reacts only to its own player's bullets. It plays its sound, shrinks to 0.85
 * scale over 0.08 s, grows back to 1 over 0.24 s, and raises OnButtonPress when that animation
 * ends. isTriggered blocks repeat presses until the options menu reports it has been hidden.
 */
using UnityEngine;

public class OptionsBumper : LobbyButton {
	#region Event Handling
	public override void HandleBulletCollision (GameObject player) {
		// The shooter's PlayerData must be on the hit object or one of its children.
		if(player.GetComponentInChildren<PlayerData>().PlayerID == playerId && !isTriggered) {
			Trigger();
		}
	}
	#endregion

	#region Member Variables
	[SerializeField]
	private PlayerOptionsMenu optionsMenu;
	private bool isTriggered;
	#endregion

	#region Initialization
	private void OnEnable() {
		optionsMenu.OnMenuHidden += Untrigger;
	}

	private void OnDisable() {
		optionsMenu.OnMenuHidden -= Untrigger;
	}
	#endregion

	#region Private Functions
	private void Trigger() {
		isTriggered = true;
		audioSource.Play();
		StartScaleDown();
	}

	public void Untrigger() {
		isTriggered = false;
	}

	private void StartScaleDown() {
		scaleScript.duration = 0.08f;
		scaleScript.EaseType = Interpolate.EaseType.EaseOutQuad;
		scaleScript.TargetScale = new Vector2(0.85f, 0.85f);
		scaleScript.Activate();
		// Each step swaps the OnScaleFinish handler for the next one, so down, up and open each
		// run once per press.
		scaleScript.OnScaleFinish -= StartScaleDown;
		scaleScript.OnScaleFinish += StartScaleUp;
	}

	private void StartScaleUp() {
		scaleScript.duration = 0.24f;
		scaleScript.EaseType = Interpolate.EaseType.EaseOutBack;
		scaleScript.TargetScale = new Vector2(1.0f, 1.0f);
		scaleScript.Activate();
		scaleScript.OnScaleFinish -= StartScaleUp;
		scaleScript.OnScaleFinish += OpenMenu;
	}

	private void OpenMenu() {
		// Detached first, so later scale animations do not raise OnButtonPress again.
		scaleScript.OnScaleFinish -= OpenMenu;
		if(OnButtonPress != null) {
			OnButtonPress();
		}
	}
	#endregion
}
