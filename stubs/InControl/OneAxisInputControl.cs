// Stand-in for InControl's OneAxisInputControl (InControl can't be had here): a value with this frame's and last frame's state (pressed = value not 0).
namespace InControl {
	public class OneAxisInputControl {
		float value;
		float lastValue;
		bool state;
		bool lastState;

		public float Value { get { return value; } }

		public float LastValue { get { return lastValue; } }

		public bool IsPressed { get { return state; } }

		public bool WasPressed { get { return state && !lastState; } }

		public bool WasReleased { get { return !state && lastState; } }


		// Called once per InControl update with the new value; the previous one becomes LastValue.
		internal void Commit(float newValue) {
			lastValue = value;
			lastState = state;
			value = newValue;
			state = newValue != 0f;
		}

		internal void ClearState() {
			value = lastValue = 0f;
			state = lastState = false;
		}

		public static implicit operator bool(OneAxisInputControl control) {
			return (object)control != null && control.IsPressed;
		}

		public static implicit operator float(OneAxisInputControl control) {
			return (object)control == null ? 0f : control.Value;
		}
	}
}
