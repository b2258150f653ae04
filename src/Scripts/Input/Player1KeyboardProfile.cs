using InControl;
using UnityEngine;


// Player 1's half of the keyboard as an InControl device, with the keys of Player1Actions:
// Select/Back/Misc1/Misc2 on Action1-4, Pause on Start, MenuLeft/Right and MenuDown/Up (also Thrust, Shoot, ClassicAim) on the left stick.
public class Player1KeyboardProfile : CustomInputDeviceProfile {
	public Player1KeyboardProfile() {
		Name = "Player 1 Keyboard";
		DeviceClass = InputDeviceClass.Keyboard;

		ButtonMappings = new[] {
			new InputControlMapping {
				Handle = "Select",
				Target = InputControlType.Action1,
				Source = KeyCodeButton(KeyCode.Y)
			},
			new InputControlMapping {
				Handle = "Back",
				Target = InputControlType.Action2,
				Source = KeyCodeButton(KeyCode.R)
			},
			new InputControlMapping {
				Handle = "Misc1",
				Target = InputControlType.Action3,
				Source = KeyCodeButton(KeyCode.V)
			},
			new InputControlMapping {
				Handle = "Misc2",
				Target = InputControlType.Action4,
				Source = KeyCodeButton(KeyCode.B)
			},
			new InputControlMapping {
				Handle = "Pause",
				Target = InputControlType.Start,
				Source = KeyCodeButton(KeyCode.Alpha5)
			}
		};

		AnalogMappings = new[] {
			new InputControlMapping {
				Handle = "Move X",
				Target = InputControlType.LeftStickX,
				Source = KeyCodeAxis(KeyCode.F, KeyCode.H)
			},
			new InputControlMapping {
				Handle = "Move Y",
				Target = InputControlType.LeftStickY,
				Source = KeyCodeAxis(KeyCode.G, KeyCode.T)
			}
		};
	}
}
