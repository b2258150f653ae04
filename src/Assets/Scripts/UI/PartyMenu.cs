/*
 * A menu that copies its three slider values into GameData when "StartPartyGame" arrives. While
 * active, it skips the base Menu update on any frame where a non-keyboard device presses its Menu1
 * control.
 */
using UnityEngine;
using InControl;

public class PartyMenu : Menu {

	[SerializeField] private SliderMenuOption timeSlider;
	[SerializeField] private SliderMenuOption pointSlider;
	[SerializeField] private SliderMenuOption respawnSlider;

	protected override void AddListeners () {
		base.AddListeners();

		listeners.Add(new Listener("StartPartyGame", this.gameObject, "HandleMessage"));
	}

	public void HandleMessage (Message m) {
		if (m.MessageName == "StartPartyGame") {
			// Points and respawns are truncated to int; the time slider is read as minutes and
			// stored as seconds, so 3 becomes 180.
			Singleton<GameData>.Instance.RoundsToWin	= (int) pointSlider.GetComponentInChildren<Slider>(true).CurrentValue;
			Singleton<GameData>.Instance.TimeLimit 		= timeSlider.GetComponentInChildren<Slider>(true).CurrentValue * 60f;
			Singleton<GameData>.Instance.Respawns 		= (int) respawnSlider.GetComponentInChildren<Slider>(true).CurrentValue;
		}
	}

	protected override void Update () {
		if (menuState == MenuState.Active) {
			int numDevices = Singleton<DeviceManager>.Instance.NumDevices;

			for (int i = 0; i < numDevices; i++) {
				InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);

				if (device == null) {
					continue;
				}

				InputControlType type = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Menu1);

				// Devices whose name contains "Keyboard" are never checked, and returning here
				// means base.Update does not run this frame.
				if (!device.Name.Contains("Keyboard") && device.GetControl(type).WasPressed) {
					return;
				}
			}
		}

		base.Update();
	}
}
