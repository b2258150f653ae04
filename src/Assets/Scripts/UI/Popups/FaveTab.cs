/*
 * Makes a popup tab that opens a panel of four fave slots and applies the fave the player picks to
 * the owning popup. Selecting the tab runs ShowPanel, which starts the panel's enter transition,
 * shows empty slots as deactivated and deactivates the popup. When the transition completes,
 * ActivateMenuOptions enables the slot menu for the popup's player. While the panel is shown, Back
 * closes it and hands input back to the popup. A picked fave arrives through FaveTabListener,
 * updates the popup's game type and selected panel, hides the panel and confirms the selection. On
 * enable, the tab hides itself when every slot is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;

public class FaveTab : PopupTab {

	private enum FavePanelState {
		Hidden,
		Shown
	}

	[SerializeField]
	private Transform panel;
	private TransitionManager panelTransition;
	private MenuOptionManager menuOptions;
	private FavePanelState panelState;

	private InputDevice device;

	private InputControlType action2 = InputControlType.Action2;
	private PlayerActions actionSet;

	private FaveTabListener faveTabListener;

	private RuleManager ruleManager;

	private bool faveSelected;

	protected override void Awake() {
		this.panelTransition = this.panel.GetComponent<TransitionManager>();
		this.menuOptions = this.panel.GetComponentInChildren<MenuOptionManager>();
		this.faveTabListener = this.GetComponent<FaveTabListener>();
		this.ruleManager = Singleton<RuleManager>.Instance;
		base.Awake();
	}

	private void Start() {
		this.device = this.popup.Device;
		this.action2 = this.popup.Action2;
		this.actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(this.popup.PlayerId);
		if (!this.IsHidden) {
			this.menuOptions.Deactivate();
		}
	}

	protected override void OnEnable() {
		this.DetermineIfHidden();
		this.faveTabListener.OnFaveSelected += this.HandleFaveSelected;
		this.DetermineTabState();
		this.OnSelect += this.ShowPanel;
		this.RefreshAsterisk();
	}
	
	protected virtual void OnDisable() {
		this.OnSelect -= this.ShowPanel;
		this.faveTabListener.OnFaveSelected -= this.HandleFaveSelected;
	}

	private void Update() {
		switch (this.panelState) {
			case FavePanelState.Shown:
				if (this.device != null) {
					if (this.device.DeviceClass == InputDeviceClass.Keyboard) {
						// Keyboards use the player's Back action; other devices use the control
						// mapped as the popup's second action.
						if (this.actionSet.Back.WasPressed) {
							this.HidePanel(true);
						}
					}
					else {
						if (this.device.GetControl(this.action2).WasPressed) {
							this.HidePanel(true);
						}
					}
				}
				break;
		}
	}

	private void ShowPanel() {
		this.faveSelected = false;
		this.panelTransition.StartEnter();
		for (int i = 0; i < 4; ++i) {
			List<RuleData> rules = this.ruleManager.GetFave(i);
			if (rules.Count > 0) {
				this.menuOptions.AppearActive(i);
			}
			else {
				this.menuOptions.AppearDeactivated(i);
			}
		}
		// The handler removes itself in ActivateMenuOptions, so each ShowPanel enables the slots
		// only once, after the panel has finished entering.
		this.panelTransition.OnComplete += this.ActivateMenuOptions;
		// Deactivating the popup stops its own input while the panel takes over.
		this.popup.Deactivate();
	}

	private void HidePanel(bool reactivateCursor = false) {
		this.menuOptions.Deactivate();
		this.panelTransition.StartExit();
		if (reactivateCursor) {
			this.ActivatePopup();
		}
	}

	private void ActivateMenuOptions() {
		this.panelState = FavePanelState.Shown;
		this.panelTransition.OnComplete -= this.ActivateMenuOptions;
		if (!this.IsHidden) {
			this.menuOptions.playerId = this.popup.PlayerId;
			this.menuOptions.Activate();
			// Slots with no stored rules are made unselectable here, matching the deactivated look
			// set in ShowPanel.
			for (int i = 0; i < 4; ++i) {
				List<RuleData> rules = this.ruleManager.GetFave(i);
				if (rules.Count == 0) {
					this.menuOptions.DeactivateOption(i);
				}
			}
			this.menuOptions.Refresh();
		}
	}

	private void ActivatePopup() {
		this.panelState = FavePanelState.Hidden;
		this.popup.Activate();
	}

	private void HandleFaveSelected(int index) {
		this.actionValue = index;
		switch (this.action) {
		case C.GameAction.ChangeToPreset:
			this.popup.GameType = C.GameType.Preset;
			this.popup.SelectedPanel = this.actionValue;
			break;
		case C.GameAction.ChangeToParty:
			this.popup.GameType = C.GameType.Party;
			break;
		case C.GameAction.ChangeToFave:
			this.popup.GameType = C.GameType.Fave;
			this.popup.SelectedPanel = this.actionValue;
			break;
		}
		this.popup.RefreshAsterisks();
		this.currentJam.Refresh();
		// Passing false leaves the popup inactive, unlike Back, which reactivates it.
		this.HidePanel(false);
		this.faveSelected = true;
		this.ConfirmSelection();
	}

	private void DetermineTabState() {
		bool hasFaves = false;
		for (int i = 0; i < 4; ++i) {
			List<RuleData> rules = this.ruleManager.GetFave(i);
			if (rules.Count > 0) {
				hasFaves = true;
				break;
			}
		}
		if (!hasFaves) {
			this.Hide();
		}
	}
}
