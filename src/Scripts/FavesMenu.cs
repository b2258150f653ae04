/*
 * Menu listing faves, driven by messenger messages. CreateFave and EditFave push the matching
 * menu, and EraseFave opens a two-option popup. ConfirmFaveErase, sent by the popup's second
 * option, erases the selected panel's fave and raises OnFaveErase. Handlers ignore messages while
 * the menu is not active.
 */
using UnityEngine;

public class FavesMenu : Menu {
	public delegate void FaveAction();

	public FaveAction OnFaveErase;
	private RuleManager rules;

	public FavesMenu() {}

	protected override void Awake() {
		rules = Singleton<RuleManager>.Instance;
		base.Awake();
	}

	protected override void AddListeners() {
		listeners.Add(new Listener("CreateFave", gameObject, "HandleMessage"));
		listeners.Add(new Listener("EditFave", gameObject, "HandleMessage"));
		listeners.Add(new Listener("EraseFave", gameObject, "HandleIntMessage"));
		listeners.Add(new Listener("ConfirmFaveErase", gameObject, "HandleMessage"));
	}

	public void HandleMessage(Message m) {
		if(!isActive) return;
		switch(m.MessageName) {
			case "CreateFave":
				Messenger.SendToListeners(new IntMessage(gameObject, "PushMenu", "CreateFaveMenu", 0));
				break;
			case "EditFave":
				Messenger.SendToListeners(new IntMessage(gameObject, "PushMenu", "EditFaveMenu", 0));
				break;
			case "ConfirmFaveErase":
				Singleton<RuleManager>.Instance.EraseFave(Singleton<GameData>.Instance.PanelSelected);
				if(OnFaveErase != null) {
					OnFaveErase();
				}
				break;
		}
	}

	public void HandleIntMessage(IntMessage m) {
		if(!isActive) return;
		switch(m.MessageName) {
			case "EraseFave":
				OptionArg opt0 = new OptionArg();
				opt0.Name = "Option0";
				opt0.MessageName = string.Empty;
				opt0.MessageValue = string.Empty;
				// Both options pop the popup when chosen, but only the second carries a message
				// name, ConfirmFaveErase; the first's is empty.
				opt0.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
				opt0.Text = "aw heck no";
				OptionArg opt1 = new OptionArg();
				opt1.Name = "Option1";
				opt1.MessageName = "ConfirmFaveErase";
				opt1.MessageValue = string.Empty;
				opt1.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
				opt1.Text = "absolutely";
				OptionArg[] options = new OptionArg[] {opt0, opt1};
				// The message's integer is passed both to the popup and to
				// RefreshControllingPlayer.
				Popup popup = Singleton<PopupManager>.Instance.CreateBasicPopup("EraseFavePopup", m.Int, "erase this fave?", options, null);
				popup.PlayerSounds = playerSounds;
				Singleton<PopupManager>.Instance.PushPopup(popup);
				Singleton<PauseManager>.Instance.RefreshControllingPlayer(m.Int);
				break;
		}
	}
	
}
