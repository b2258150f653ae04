// Stand-in for InControl's UnityKeyCodeAxisSource (InControl can't be had here): an axis from two Unity keys: -1 negative, +1 positive, 0 both or neither.
using UnityEngine;

namespace InControl {
	public class UnityKeyCodeAxisSource : InputControlSource {
		readonly KeyCode negativeKeyCode;
		readonly KeyCode positiveKeyCode;

		public UnityKeyCodeAxisSource(KeyCode negativeKeyCode, KeyCode positiveKeyCode) {
			this.negativeKeyCode = negativeKeyCode;
			this.positiveKeyCode = positiveKeyCode;
		}

		public float GetValue(InputDevice inputDevice) {
			float value = 0f;
			if (Input.GetKey(negativeKeyCode)) {
				value -= 1f;
			}
			if (Input.GetKey(positiveKeyCode)) {
				value += 1f;
			}
			return value;
		}
	}
}
