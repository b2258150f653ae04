using UnityEngine;

// Posts this object's transition completions on the message bus for the listeners that wait on them by source
// (PlayerStandings, ReadyUp: "AllTransitionsComplete" from their TransitionManager; PlayerBar: "TransitionComplete" from its Transition)
public class TransitionNotifier : MessageBehaviour {
	private TransitionManager transitionManager;
	private Transition transition;

	private void Awake() {
		transitionManager = GetComponent<TransitionManager>();
		transition = GetComponent<Transition>();
	}

	private void OnEnable() {
		if (transitionManager != null) {
			transitionManager.OnComplete += NotifyAllTransitionsComplete;
		}
		if (transition != null) {
			transition.OnComplete += NotifyTransitionComplete;
		}
	}

	private void OnDisable() {
		if (transitionManager != null) {
			transitionManager.OnComplete -= NotifyAllTransitionsComplete;
		}
		if (transition != null) {
			transition.OnComplete -= NotifyTransitionComplete;
		}
	}

	private void NotifyAllTransitionsComplete() {
		Notify("AllTransitionsComplete");
	}

	private void NotifyTransitionComplete(Transition t) {
		Notify("TransitionComplete");
	}

	private void Notify(string messageName) {
		if (Messenger != null) {
			Messenger.SendToListeners(new Message(gameObject, messageName, string.Empty));
		}
	}
}
