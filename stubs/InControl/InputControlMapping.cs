// Stand-in for InControl's InputControlMapping (InControl can't be had here): one profile entry: a named source feeding a device control.
namespace InControl {
	public class InputControlMapping {
		public string Handle = "";
		public InputControlType Target;
		// null: nothing here drives it (no pad exists); the host or a test sets it with InputDevice.SetControlState.
		public InputControlSource Source;
	}
}
