/*
 * Shows and hides the pause overlay through its TransitionManager, and RefreshControllingPlayer
 * hands a player id to every ButtonIcon found under it and has each refresh its icon.
 */
using UnityEngine;

public class PauseOverlay : MessageBehaviour {

	private TransitionManager transition;

	private ButtonIcon[] buttonIcons;

	private void Awake() {
		this.transition = this.GetComponent<TransitionManager>();
		this.buttonIcons = FindHelper.FindComponentsInChildren<ButtonIcon>(this.transform);
	}
	
	public void Show() {
		this.transition.StartEnter();
	}

	public void Hide() {
		this.transition.StartExit();
	}

	public void RefreshControllingPlayer(int playerId) {
		for (int i = 0; i < this.buttonIcons.Length; ++i) {
			this.buttonIcons[i].PlayerId = playerId;
			this.buttonIcons[i].RefreshIcon();
		}
	}
}
