// Stand-in for InControl's UnityInputDevice (InControl can't be had here): a device built from a profile; each mapped control reads its source (Unity keys) or what the host sets.
using System;

namespace InControl {
	public class UnityInputDevice : InputDevice {
		readonly InputControlMapping[] mappings;

		public UnityInputDevice(UnityInputDeviceProfileBase profile) : this(profile, 0, "") {
		}

		// joystickId/joystickName name the Unity joystick the profile was matched to; no joystick is read here.
		public UnityInputDevice(UnityInputDeviceProfileBase profile, int joystickId, string joystickName) : base(profile.Name) {
			DeviceClass = profile.DeviceClass;
			DeviceStyle = profile.DeviceStyle;
			mappings = new InputControlMapping[profile.ButtonMappings.Length + profile.AnalogMappings.Length];
			profile.ButtonMappings.CopyTo(mappings, 0);
			profile.AnalogMappings.CopyTo(mappings, profile.ButtonMappings.Length);
			for (int i = 0; i < mappings.Length; i++) {
				AddControl(mappings[i].Target);
			}
		}

		// The strongest of the host's value and every mapped source of that control.
		protected override float ReadControl(InputControlType controlType, float hostValue) {
			float value = hostValue;
			for (int i = 0; i < mappings.Length; i++) {
				if (mappings[i].Target == controlType && mappings[i].Source != null) {
					float sourceValue = mappings[i].Source.GetValue(this);
					if (Math.Abs(sourceValue) > Math.Abs(value)) {
						value = sourceValue;
					}
				}
			}
			return value;
		}
	}
}
