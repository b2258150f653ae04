using InControl;
using UnityEngine;


// Player 0's half of the keyboard as an InControl device, with the keys of Player0Actions:
// Select/Back/Misc1/Misc2 on Action1-4, Pause on Start, MenuLeft/Right and MenuDown/Up (also Thrust, Shoot, ClassicAim) on the left stick.
public class Player0KeyboardProfile : CustomInputDeviceProfile {
	public Player0KeyboardProfile() {
		Name = "Player 0 Keyboard";
		DeviceClass = InputDeviceClass.Keyboard;

		ButtonMappings = new[] {
			new InputControlMapping {
				Handle = "Select",
				Target = InputControlType.Action1,
				Source = KeyCodeButton(KeyCode.E)
			},
			new InputControlMapping {
				Handle = "Back",
				Target = InputControlType.Action2,
				Source = KeyCodeButton(KeyCode.Q)
			},
			new InputControlMapping {
				Handle = "Misc1",
				Target = InputControlType.Action3,
				Source = KeyCodeButton(KeyCode.Z)
			},
			new InputControlMapping {
				Handle = "Misc2",
				Target = InputControlType.Action4,
				Source = KeyCodeButton(KeyCode.X)
			},
			new InputControlMapping {
				Handle = "Pause",
				Target = InputControlType.Start,
				Source = KeyCodeButton(KeyCode.Escape)
			}
		};

		AnalogMappings = new[] {
			new InputControlMapping {
				Handle = "Move X",
				Target = InputControlType.LeftStickX,
				Source = KeyCodeAxis(KeyCode.A, KeyCode.D)
			},
			new InputControlMapping {
				Handle = "Move Y",
				Target = InputControlType.LeftStickY,
				Source = KeyCodeAxis(KeyCode.S, KeyCode.W)
			}
		};
	}
}
