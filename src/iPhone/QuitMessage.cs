/*
 * Shows or hides the quit button and prompt text on "CanQuit" messages. "true" shows both, "false"
 * hides both, and any other value leaves them as they are.
 */
using UnityEngine;

public class QuitMessage : ListenerBehaviour {
	private GameObject button;
	private GameObject text;

	protected override void OnStart() {
		base.OnStart();
		button = transform.FindChild("Button").gameObject;
		text = transform.FindChild("PromptText").gameObject;
	}

	protected override void AddListeners() {
		listeners.Add(new Listener("CanQuit", gameObject, "HandleMessage"));
	}

	public void HandleMessage(Message m) {
		if (m.MessageName == "CanQuit") {
			if (m.MessageValue == "false") {
				button.SetActive(false);
				text.SetActive(false);
			} else if (m.MessageValue == "true") {
				button.SetActive(true);
				text.SetActive(true);
			}
		}
	}
}
