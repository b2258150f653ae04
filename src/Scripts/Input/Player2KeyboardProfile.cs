using InControl;
using UnityEngine;


// Player 2's half of the keyboard as an InControl device, with the keys of Player2Actions:
// Select/Back/Misc1/Misc2 on Action1-4, Pause on Start, MenuLeft/Right and MenuDown/Up (also Thrust, Shoot, ClassicAim) on the left stick.
public class Player2KeyboardProfile : CustomInputDeviceProfile {
	public Player2KeyboardProfile() {
		Name = "Player 2 Keyboard";
		DeviceClass = InputDeviceClass.Keyboard;

		ButtonMappings = new[] {
			new InputControlMapping {
				Handle = "Select",
				Target = InputControlType.Action1,
				Source = KeyCodeButton(KeyCode.O)
			},
			new InputControlMapping {
				Handle = "Back",
				Target = InputControlType.Action2,
				Source = KeyCodeButton(KeyCode.U)
			},
			new InputControlMapping {
				Handle = "Misc1",
				Target = InputControlType.Action3,
				Source = KeyCodeButton(KeyCode.N)
			},
			new InputControlMapping {
				Handle = "Misc2",
				Target = InputControlType.Action4,
				Source = KeyCodeButton(KeyCode.M)
			},
			new InputControlMapping {
				Handle = "Pause",
				Target = InputControlType.Start,
				Source = KeyCodeButton(KeyCode.Alpha8)
			}
		};

		AnalogMappings = new[] {
			new InputControlMapping {
				Handle = "Move X",
				Target = InputControlType.LeftStickX,
				Source = KeyCodeAxis(KeyCode.J, KeyCode.L)
			},
			new InputControlMapping {
				Handle = "Move Y",
				Target = InputControlType.LeftStickY,
				Source = KeyCodeAxis(KeyCode.K, KeyCode.I)
			}
		};
	}
}
