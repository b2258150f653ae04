// Stand-in for InControl's DeviceBindingSource (InControl can't be had here): a binding to a control of the action set's device (or, with no device set, of any attached device).
using System;

namespace InControl {
	public class DeviceBindingSource : BindingSource {
		public DeviceBindingSource(InputControlType control) {
			Control = control;
		}

		public InputControlType Control { get; private set; }

		public override string Name { get { return Control.ToString(); } }

		public override BindingSourceType BindingSourceType { get { return BindingSourceType.DeviceBindingSource; } }

		public override float GetValue(InputDevice device) {
			if (device != null) {
				return device.GetControl(Control).Value;
			}
			float value = 0f;
			for (int i = 0; i < InputManager.Devices.Count; i++) {
				float deviceValue = InputManager.Devices[i].GetControl(Control).Value;
				if (Math.Abs(deviceValue) > Math.Abs(value)) {
					value = deviceValue;
				}
			}
			return value;
		}

		public override bool Equals(BindingSource other) {
			DeviceBindingSource deviceBinding = other as DeviceBindingSource;
			return (object)deviceBinding != null && deviceBinding.Control == Control;
		}

		public override int GetHashCode() {
			return (int)Control;
		}
	}
}
