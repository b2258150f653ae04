/*
 * Turns main-menu messages into scene and application actions: LoadLobby switches to the waiting
 * room scene, ConfirmQuit opens a two-choice quit popup for the player who sent it, and QuitGame
 * exits. The Listener entries route plain messages to HandleMessage and integer-carrying messages
 * to HandleIntMessage by method name.
 */
using UnityEngine;

public class MainMenuListener : ListenerBehaviour
{
	private GameObject mainMenu;

	[SerializeField] private GenericPlayerSoundManager playerSounds;

	protected override void AddListeners()
	{
		// The third argument names the method the listener calls, so it must match a public method
		// below.
		listeners.Add(new Listener("LoadLobby", gameObject, "HandleMessage"));
		listeners.Add(new Listener("ConfirmQuit", gameObject, "HandleIntMessage"));
		listeners.Add(new Listener("QuitGame", gameObject, "HandleMessage"));
		mainMenu = GameObject.Find("MainMenu");
	}

	public void HandleMessage(Message m)
	{
		string message = m.MessageName;
		switch(message)
		{
			case "LoadLobby":
				Application.LoadLevel("WaitingRoomScene");
				break;
			case "QuitGame":
				Application.Quit();
				break;
		}
	}

	public void HandleIntMessage(IntMessage m)
	{
		string message = m.MessageName;
		switch(message)
		{
			// m.Int is the player index that owns the popup and takes control of it. "totally"
			// carries the QuitGame name that this class also listens for, while "just kidding"
			// only closes the popup.
			case "ConfirmQuit":
	            OptionArg o0 = new OptionArg();
	            o0.Name = "Option0";
	            o0.MessageName = string.Empty;
	            o0.MessageValue = string.Empty;
	            o0.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
	            o0.Text = "just kidding";

		        OptionArg o1 = new OptionArg();
		        o1.Name = "Option1";
		        o1.MessageName = "QuitGame";
		        o1.MessageValue = string.Empty;
		        o1.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
		        o1.Text = "totally";

		        OptionArg[] os = null;
		        os = new OptionArg[] {o0, o1};
		        Popup popup = Singleton<PopupManager>.Instance.CreateBasicPopup("QuitPopup", m.Int, "heading out?", os, null);
		        popup.PlayerSounds = playerSounds;
		        Singleton<PopupManager>.Instance.PushPopup(popup);
		        Singleton<PauseManager>.Instance.RefreshControllingPlayer(m.Int);
			break;
		}
	}
}
