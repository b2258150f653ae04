// Stand-in for InControl's PlayStation4Profile (InControl can't be had here): a DualShock 4's controls; no pad exists here, so they have no source and the host or a test sets them.
namespace InControl {
	public class PlayStation4Profile : UnityInputDeviceProfileBase {
		public PlayStation4Profile() {
			Name = "PlayStation 4 Controller";
			DeviceClass = InputDeviceClass.Controller;
			DeviceStyle = InputDeviceStyle.PlayStation4;

			ButtonMappings = new[] {
				Map("Cross", InputControlType.Action1),
				Map("Circle", InputControlType.Action2),
				Map("Square", InputControlType.Action3),
				Map("Triangle", InputControlType.Action4),
				Map("Left Bumper", InputControlType.LeftBumper),
				Map("Right Bumper", InputControlType.RightBumper),
				Map("Share", InputControlType.Share),
				Map("Options", InputControlType.Options),
				Map("System", InputControlType.System),
				Map("Left Stick Button", InputControlType.LeftStickButton),
				Map("Right Stick Button", InputControlType.RightStickButton),
				Map("TouchPad Button", InputControlType.TouchPadButton),
				Map("DPad Up", InputControlType.DPadUp),
				Map("DPad Down", InputControlType.DPadDown),
				Map("DPad Left", InputControlType.DPadLeft),
				Map("DPad Right", InputControlType.DPadRight)
			};

			// These mappings have no source range, target range or inversion, unlike the
			// library's, so a trigger or stick value the host sets reaches its control as set,
			// within -1..1.
			AnalogMappings = new[] {
				Map("Left Stick X", InputControlType.LeftStickX),
				Map("Left Stick Y", InputControlType.LeftStickY),
				Map("Right Stick X", InputControlType.RightStickX),
				Map("Right Stick Y", InputControlType.RightStickY),
				Map("Left Trigger", InputControlType.LeftTrigger),
				Map("Right Trigger", InputControlType.RightTrigger)
			};
		}

		static InputControlMapping Map(string handle, InputControlType target) {
			return new InputControlMapping { Handle = handle, Target = target };
		}
	}
}
