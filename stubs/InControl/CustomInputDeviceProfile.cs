// Stand-in for InControl's CustomInputDeviceProfile (InControl can't be had here): base of hand-written profiles, with key sources for keyboard devices.
using UnityEngine;

namespace InControl {
	public abstract class CustomInputDeviceProfile : UnityInputDeviceProfileBase {
		protected static InputControlSource KeyCodeButton(params KeyCode[] keyCodeList) {
			return new UnityKeyCodeSource(keyCodeList);
		}

		protected static InputControlSource KeyCodeAxis(KeyCode negativeKeyCode, KeyCode positiveKeyCode) {
			return new UnityKeyCodeAxisSource(negativeKeyCode, positiveKeyCode);
		}
	}
}
