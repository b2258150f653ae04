// Stand-in for InControl's InputDevice (InControl can't be had here): a device's controls by InputControlType, sticks and d-pad, updated once per frame by InputManager.
using System;
using System.Collections.Generic;

namespace InControl {
	public class InputDevice {
		readonly InputControl[] controls = new InputControl[(int)InputControlType.Count];
		readonly List<InputControl> controlList = new List<InputControl>();
		readonly float[] hostValues = new float[(int)InputControlType.Count];

		protected InputDevice(string name) {
			Name = name;
			LeftStick = new TwoAxisInputControl();
			RightStick = new TwoAxisInputControl();
			DPad = new TwoAxisInputControl();
		}

		public string Name { get; protected set; }

		public InputDeviceClass DeviceClass { get; protected set; }

		public InputDeviceStyle DeviceStyle { get; protected set; }

		public TwoAxisInputControl LeftStick { get; private set; }

		public TwoAxisInputControl RightStick { get; private set; }

		public TwoAxisInputControl DPad { get; private set; }

		public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
		public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
		public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
		public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
		public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
		public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
		public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
		public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
		public InputControl LeftStickButton { get { return GetControl(InputControlType.LeftStickButton); } }
		public InputControl RightStickButton { get { return GetControl(InputControlType.RightStickButton); } }
		public InputControl LeftStickX { get { return GetControl(InputControlType.LeftStickX); } }
		public InputControl LeftStickY { get { return GetControl(InputControlType.LeftStickY); } }
		public InputControl RightStickX { get { return GetControl(InputControlType.RightStickX); } }
		public InputControl RightStickY { get { return GetControl(InputControlType.RightStickY); } }
		public InputControl DPadUp { get { return GetControl(InputControlType.DPadUp); } }
		public InputControl DPadDown { get { return GetControl(InputControlType.DPadDown); } }
		public InputControl DPadLeft { get { return GetControl(InputControlType.DPadLeft); } }
		public InputControl DPadRight { get { return GetControl(InputControlType.DPadRight); } }

		// The first face button (Action1..Action4) held, else a control that is never pressed.
		public InputControl AnyButton {
			get {
				for (InputControlType type = InputControlType.Action1; type <= InputControlType.Action4; type++) {
					InputControl control = GetControl(type);
					if (control.IsPressed) {
						return control;
					}
				}
				return InputControl.Null;
			}
		}

		// A control the device doesn't have reads as never pressed (InputControlType.Count is the game's "unbound").
		public InputControl GetControl(InputControlType controlType) {
			int index = (int)controlType;
			if (index < 0 || index >= controls.Length || controls[index] == null) {
				return InputControl.Null;
			}
			return controls[index];
		}

		// Stand-in only: what the host or a test holds on this device's control (buttons 0..1, axes -1..1),
		// kept until set again, like a held key; it shows in the control from the next InControl update.
		public void SetControlState(InputControlType controlType, float value) {
			if (ReferenceEquals(GetControl(controlType), InputControl.Null)) {
				throw new ArgumentException(Name + " has no control " + controlType);
			}
			hostValues[(int)controlType] = Math.Max(-1f, Math.Min(1f, value));
		}

		protected InputControl AddControl(InputControlType controlType) {
			InputControl control = GetControl(controlType);
			if (ReferenceEquals(control, InputControl.Null)) {
				control = new InputControl(controlType);
				controls[(int)controlType] = control;
				controlList.Add(control);
			}
			return control;
		}

		// The control's value this frame given what the host holds on it; devices with other sources override.
		protected virtual float ReadControl(InputControlType controlType, float hostValue) {
			return hostValue;
		}

		internal IList<InputControl> Controls {
			get { return controlList; }
		}

		internal void Update() {
			for (int i = 0; i < controlList.Count; i++) {
				InputControl control = controlList[i];
				control.Commit(ReadControl(control.Target, hostValues[(int)control.Target]));
			}
			LeftStick.Commit(LeftStickX.Value, LeftStickY.Value);
			RightStick.Commit(RightStickX.Value, RightStickY.Value);
			DPad.Commit(DPadRight.Value - DPadLeft.Value, DPadUp.Value - DPadDown.Value);
		}

		internal void ClearState() {
			Array.Clear(hostValues, 0, hostValues.Length);
			for (int i = 0; i < controlList.Count; i++) {
				controlList[i].ClearState();
			}
			LeftStick.ClearState();
			RightStick.ClearState();
			DPad.ClearState();
		}
	}
}
