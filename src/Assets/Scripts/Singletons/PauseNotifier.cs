using UnityEngine;

//This notify is for the pause function
public class PauseNotifier : MessageBehaviour {

	//Notify for pause and resume
	public void NotifyPause () {
		// The payload is empty. Listeners tell the two messages apart only by "Paused" and
		// "Resumed".
		Messenger.SendToListeners (new Message (gameObject, "Paused", string.Empty));
	}
	
	public void NotifyResume () {
		Messenger.SendToListeners (new Message (gameObject, "Resumed", string.Empty));
	}
}
