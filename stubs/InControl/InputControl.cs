// Stand-in for InControl's InputControl (InControl can't be had here): one control of a device, named by its InputControlType.
namespace InControl {
	public class InputControl : OneAxisInputControl {
		// What GetControl returns for a control the device doesn't have: never pressed, value 0.
		internal static readonly InputControl Null = new InputControl(InputControlType.None);

		internal InputControl(InputControlType target) {
			Target = target;
		}

		public InputControlType Target { get; private set; }
	}
}
