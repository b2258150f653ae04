using InControl;
using UnityEngine;


// Player 3's half of the keyboard as an InControl device, with the keys of Player3Actions:
// Select/Back/Misc1/Misc2 on Action1-4, Pause on Start, MenuLeft/Right and MenuDown/Up (also Thrust, Shoot, ClassicAim) on the left stick.
public class Player3KeyboardProfile : CustomInputDeviceProfile {
	public Player3KeyboardProfile() {
		Name = "Player 3 Keyboard";
		DeviceClass = InputDeviceClass.Keyboard;

		ButtonMappings = new[] {
			new InputControlMapping {
				Handle = "Select",
				Target = InputControlType.Action1,
				Source = KeyCodeButton(KeyCode.Return)
			},
			new InputControlMapping {
				Handle = "Back",
				Target = InputControlType.Action2,
				Source = KeyCodeButton(KeyCode.Backspace)
			},
			new InputControlMapping {
				Handle = "Misc1",
				Target = InputControlType.Action3,
				Source = KeyCodeButton(KeyCode.Comma)
			},
			new InputControlMapping {
				Handle = "Misc2",
				Target = InputControlType.Action4,
				Source = KeyCodeButton(KeyCode.Period)
			},
			new InputControlMapping {
				Handle = "Pause",
				Target = InputControlType.Start,
				Source = KeyCodeButton(KeyCode.RightShift)
			}
		};

		AnalogMappings = new[] {
			new InputControlMapping {
				Handle = "Move X",
				Target = InputControlType.LeftStickX,
				Source = KeyCodeAxis(KeyCode.LeftArrow, KeyCode.RightArrow)
			},
			new InputControlMapping {
				Handle = "Move Y",
				Target = InputControlType.LeftStickY,
				Source = KeyCodeAxis(KeyCode.DownArrow, KeyCode.UpArrow)
			}
		};
	}
}
