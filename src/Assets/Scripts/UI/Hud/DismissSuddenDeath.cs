/*
 * Shows and dismisses a sudden-death message. Awake finds the selected state manager through the
 * "Game" object. Event subscriptions follow the current game mode: match ending starts
 * DismissMessage, which fades the audio and starts each child's fade and scale. Match start runs
 * DeactivateMessage, which hides the object and resets its children for the next showing.
 */
using UnityEngine;

public class DismissSuddenDeath : MonoBehaviour {
	
	private ManageGameState gameState;
	private FadeAudio audioFade;
	
	
	private void Awake() {
		GameObject obj = GameObject.Find("Game");
		// Without a "Game" object, gameState stays null and OnEnable and OnDisable subscribe to
		// nothing.
		if (obj != null) {
			gameState = obj.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
		audioFade = GetComponent<FadeAudio>();
	}
	
	
	private void OnEnable() {
		if (gameState != null) {
			gameState.OnGameModeChanged += RefreshEventSubscriptions;
			gameState.OnMatchStart += DeactivateMessage;
			
			if (gameState.CurrentGameMode != null) {
				gameState.CurrentGameMode.OnMatchEnding += DismissMessage;
				gameState.CurrentGameMode.OnEarlyMatchEnding += DismissMessage;
			}
		}
	}
	
	
	private void OnDisable() {
		if (gameState != null) {
			gameState.OnGameModeChanged -= RefreshEventSubscriptions;
			gameState.OnMatchStart -= DeactivateMessage;
			
			if (gameState.CurrentGameMode != null) {
				gameState.CurrentGameMode.OnMatchEnding -= DismissMessage;
				gameState.CurrentGameMode.OnEarlyMatchEnding -= DismissMessage;
			}
		}
	}
	
	
	private void RefreshEventSubscriptions() {
		// Moving the match-ending handlers from PrevMode to CurrentGameMode means DismissMessage
		// responds only to the mode now in use.
		if (gameState.PrevMode != null) {
			gameState.PrevMode.OnMatchEnding -= DismissMessage;
			gameState.PrevMode.OnEarlyMatchEnding -= DismissMessage;
		}
		if (gameState.CurrentGameMode != null) {
			gameState.CurrentGameMode.OnMatchEnding += DismissMessage;
			gameState.CurrentGameMode.OnEarlyMatchEnding += DismissMessage;
		}
	}
	
	
	void DeactivateMessage() {
		// Deactivating this object runs OnDisable, so every handler here stays detached until the
		// object is enabled again.
		gameObject.SetActive(false);
		
		int numChildren = transform.childCount;
        for (int i = 0; i < numChildren; ++i) {
        	Transform textObj = transform.GetChild(i);
			
			// set alpha value back to normal
			textObj.localScale = new Vector3(1f, 1f, 1f);
			// Color is a struct, so the copy is changed and assigned back. Every child needs a
			// tk2dTextMesh and a MoveFrom, or this loop throws.
			Color origColor = textObj.GetComponent<tk2dTextMesh>().color;
			origColor.a = 0.16f;
			textObj.GetComponent<tk2dTextMesh>().color = origColor;
			
			// start animating text object again
			textObj.GetComponent<MoveFrom>().enabled = true;
		}
	}
	
	
	public void DismissMessage() {
		// Forcing the faded-in state first gives StartFadeOut the same starting point whatever the
		// previous fade did.
		audioFade.ForceFadedIn();
		audioFade.StartFadeOut("SuddenDeath", false);
		
		int numChildren = transform.childCount;
        for (int i = 0; i < numChildren; ++i) {
        	Transform textObj = transform.GetChild(i);
			
			// start disappearing the message
			FadeTo fade = textObj.GetComponent<FadeTo>();
			fade.enabled = true;
			
			ScaleTo scale = textObj.GetComponent<ScaleTo>();
			scale.enabled = true;
		}
	}
}
