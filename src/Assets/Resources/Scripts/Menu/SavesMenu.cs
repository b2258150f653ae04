/*
 * Menu that stores the current custom rule set as the selected panel's fave. FinishFaveSave writes
 * the fave, raises OnFaveSaved for the fave display components and pops the menu. OverwriteFave
 * first asks the sending player to confirm through a popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class SavesMenu : Menu
{
	public delegate void SaveAction();
	public SaveAction OnFaveSaved;

	protected override void AddListeners()
	{
		listeners.Add(new Listener("FinishFaveSave", gameObject, "HandleIntMessage"));
		listeners.Add(new Listener("OverwriteFave", gameObject, "HandleIntMessage"));
	}

	public void HandleIntMessage(IntMessage m)
	{
		if ((!isActive) || (!gameObject.activeInHierarchy)) return;

		if (m.MessageName == "FinishFaveSave")
		{
			// The target slot is the panel that GameData marks as selected, not a value carried by
			// the message.
			int panelIndex = Singleton<GameData>.Instance.PanelSelected;
			List<RuleData> existingFave = Singleton<RuleManager>.Instance.GetFave(panelIndex);

			Singleton<RuleManager>.Instance.AssignCustomAsFave(panelIndex);

			// This is raised after the rules are written, so subscribers that call GetFave see the
			// new fave.
			if (OnFaveSaved != null) OnFaveSaved();

			Messenger.SendToListeners(new Message(gameObject, "PopMenu", string.Empty));
		}
		else if (m.MessageName == "OverwriteFave")
		{
			OptionArg o0 = new OptionArg();
	        o0.Name = "Option0";
	        o0.MessageName = string.Empty;
	        o0.MessageValue = string.Empty;
	        o0.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
	        o0.Text = "...no";

	        OptionArg o1 = new OptionArg();
	        o1.Name = "Option1";
	        // "heck yes" forwards the incoming MessageValue under the SaveFave name, while "...no"
	        // only closes the popup.
	        o1.MessageName = "SaveFave";
	        o1.MessageValue = m.MessageValue;
	        o1.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
	        o1.Text = "heck yes";

	        OptionArg[] os = null;
	        os = new OptionArg[] { o0, o1 };
	        Popup overwritePopup = Singleton<PopupManager>.Instance.CreateBasicPopup("OverwritePopup", m.Int, "ovewrite this fave?", os, null);
	        overwritePopup.PlayerSounds = playerSounds;
	        Singleton<PauseManager>.Instance.RefreshControllingPlayer(m.Int);
	        Singleton<PopupManager>.Instance.PushPopup(overwritePopup);
		}
	}
}
