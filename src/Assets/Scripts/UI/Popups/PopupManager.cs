/*
 * Builds popups from Resources prefabs and keeps them on a stack in which only the top one is
 * active. Pushing the first popup pauses the game and fades in the Lowpass mixer snapshot. Popping
 * starts the top popup's exit at once. Its destruction, the reactivation of the popup below it
 * and, once the stack is empty, the unpause and return to the Default snapshot all wait for
 * HandlePopupExit, which the popup calls when its slide ends.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class PopupManager : Singleton<PopupManager> {

	private Stack<Popup> popups;

	/// <summary>
	/// Z given to the next pushed popup; each push lowers it by 0.5 and each pop raises it back, so
	/// the first popup sits at -8 and the second at -8.5.
	/// </summary>
	private float zValue = -8f;

	private AudioMixerSnapshot pauseSnapshot;
	private AudioMixerSnapshot unpauseSnapshot;

	private void Awake() {
		this.popups = new Stack<Popup>();
		AudioMixer mixer = (AudioMixer) Resources.Load("Mixers/AudioMixer");
		this.pauseSnapshot = mixer.FindSnapshot("Lowpass");
		this.unpauseSnapshot = mixer.FindSnapshot("Default");
	}

	public Popup CreateBasicPopup(string name, int playerId, string text, OptionArg[] args, PopupOption.PopupAction cancel = null) {
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Popups/BasicPopup"));
		go.name = name;
		BasicPopup basicPopup = go.GetComponent<BasicPopup>();
		basicPopup.PlayerId = playerId;
		basicPopup.Text = text;
		int length = args.Length;
		for (int i = 0; i < length; ++i) {
			GameObject optionGO = null;
			if (args[i].Type == OptionArg.PopupOptionType.AimToggle) {
				optionGO = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Popups/PopupAimToggle"));
			}
			else {
				optionGO = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Popups/PopupOption"));
			}
			PopupOption option = optionGO.GetComponent<PopupOption>();
			option.PlayerId = playerId;
			option.Text = args[i].Text;
			option.msgName = args[i].MessageName;
			option.msgValue = args[i].MessageValue;
			option.intValue = args[i].MessageIntValue;
			option.childPopup = args[i].ChildPopup;
			option.AdditionalArgs = args[i].additionalArgs;
			option.OnOptionSelect += args[i].OnOptionSelect;
			// Every option cancels by popping the top popup, followed by the optional extra cancel
			// callback.
			option.OnCancel += this.PopPopup;
			if (cancel != null) {
				option.OnCancel += cancel;
			}
			option.OnPopupPushOptionSelect += args[i].OnPopupPushOptionSelect;
			optionGO.name = args[i].Name;
			// Passing the total count lets AddOption lay out each option before all of them exist.
			basicPopup.AddOption(option, (int)length);
		}
		return basicPopup;
	}

	public RadialPopup CreateRadialPopup(string name, int playerId, string prefabName) {
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Popups/" + prefabName));
		go.name = name;
		RadialPopup popup = go.GetComponent<RadialPopup>();
		popup.PlayerId = playerId;
		return popup;
	}

	public void PushPopup(Popup popup) {
		if (this.popups.Count > 0) {
			Popup p = this.popups.Peek();
			if (p != null) {
				p.Deactivate();
			}
		}
		popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, this.zValue);
		this.zValue -= 0.5f;
		this.popups.Push(popup);
		popup.Enter();

		// If this is the first popup, pause the game
		if (this.popups.Count == 1) {
			Singleton<PauseManager>.Instance.Pause();
			this.pauseSnapshot.TransitionTo(0.66f);
		}
	}

	public void PopPopup() {
		if (this.popups.Count > 0) {
			Popup p = this.popups.Pop();
			p.Exit();
			this.zValue += 0.5f;
			
			// If this is the last popup, show the unpause popup
			if (this.popups.Count == 0) {
				// ShowUnpause runs as soon as the last popup is popped, while Unpause waits for
				// that popup's exit to finish.
				Singleton<PauseManager>.Instance.ShowUnpause();
			}
		}
	}

	/// <summary>
	/// Pops all popups off the stack.
	/// </summary>
	public void PopAll() {
		// Count is captured first because each PopPopup shrinks the stack.
		int count = this.popups.Count;
		for (int i = 0; i < count; ++i) {
			this.PopPopup();
		}
	}

	/// <summary>
	/// Handles the exiting of a popup.
	/// </summary>
	/// <param name="popup">Popup.</param>
	public void HandlePopupExit(Popup popup) {
		Destroy(popup.gameObject);
		if (this.popups.Count > 0) {
			// If popups remain, activate the topmost one
			Popup p = this.popups.Peek();
			if (p != null) {
				p.Activate();
			}
		}
		else {
			// If no more popups, resume game and fade audio back to normal
			Singleton<PauseManager>.Instance.Unpause();
			this.unpauseSnapshot.TransitionTo(0.66f);
		}
	}

	public bool IsShowingPopop(string name) {
		foreach (Popup p in this.popups) {
			// Matches the GameObject name given to the Create methods.
			if (p.gameObject.name == name) {
				return true;
			}
		}

		return false;
	}
}
