/*
 * Relays a choice from the fave slot MenuOptions as an OnFaveSelected slot index, subscribing to
 * each option on enable and unsubscribing on disable so that handlers do not pile up.
 */
using UnityEngine;

public class FaveTabListener : MonoBehaviour {

	public delegate void FaveTabAction(int faveIndex);

	public FaveTabAction OnFaveSelected;

	private MenuOption[] menuOptions;

	private void Awake() {
		this.menuOptions = FindHelper.FindComponentsInChildren<MenuOption>(this.transform, "MenuOptions");
	}

	private void OnEnable() {
		if (this.menuOptions != null) {
			for (int i = 0; i < this.menuOptions.Length; ++i) {
				this.menuOptions[i].OnSelectSpecific += this.HandleFaveSelected;
			}
		}
	}

	private void OnDisable() {
		if (this.menuOptions != null) {
			for (int i = 0; i < this.menuOptions.Length; ++i) {
				this.menuOptions[i].OnSelectSpecific -= this.HandleFaveSelected;
			}
		}
	}

	private void HandleFaveSelected(MenuOption option) {
		int index = int.Parse(option.msgValue);
		// Skips the fave already in use: if GameType is Fave with PanelSelected 2, choosing slot 2
		// raises nothing while choosing slot 1 does.
		if (Singleton<GameData>.Instance.GameType != C.GameType.Fave || 
			(Singleton<GameData>.Instance.GameType == C.GameType.Fave && Singleton<GameData>.Instance.PanelSelected != index)) {
			if (this.OnFaveSelected != null) {
				this.OnFaveSelected(index);
			}
		}
	}
}
