/*
 * Shows a random win line chosen at start, from the flavour list or the declaration list. When an
 * "UpdatePlayerName" message arrives, it replaces "%player" with the winner's name.
 */
using UnityEngine;

public class MatchWinnerMessage : ListenerBehaviour {
	private tk2dTextMesh winText;
	public bool flavourText;

	protected override void OnStart() {
		winText = GetComponent<tk2dTextMesh>();

		if (flavourText) {
			int index = Random.Range(0, C.WinFlavourText.Length);
			winText.text = C.WinFlavourText[index];
			winText.Commit();

		} else {
			int index = Random.Range(0, C.WinDeclarationText.Length);
			winText.text = C.WinDeclarationText[index];
			winText.Commit();
		}

		base.OnStart();
	}

	protected override void AddListeners() {
		listeners.Add(new Listener("UpdatePlayerName", gameObject, "HandleMessage"));
	}

	public void HandleMessage(Message m) {
		if (m.MessageName == "UpdatePlayerName") {
			UpdateWinningPlayerName();
		}
	}

	private void UpdateWinningPlayerName() {
		GameData gameData = Singleton<GameData>.Instance;

		// Flavour mode draws a fresh random line. Declaration mode reuses the text on screen, so a
		// second update finds no placeholder left to replace.
		string text = flavourText ? C.WinFlavourText[Random.Range(0, C.WinFlavourText.Length)] : winText.text;
		string replace = gameData.WinnerName;

		text = text.Replace("%player", replace);

		winText.text = text;
		winText.Commit();
	}

}
