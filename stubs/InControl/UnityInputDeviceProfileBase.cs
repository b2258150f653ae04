// Stand-in for InControl's UnityInputDeviceProfileBase (InControl can't be had here): a device description: name, class, style and the controls it maps.
namespace InControl {
	public abstract class UnityInputDeviceProfileBase {
		protected UnityInputDeviceProfileBase() {
			Name = "";
			ButtonMappings = new InputControlMapping[0];
			AnalogMappings = new InputControlMapping[0];
		}

		public string Name { get; protected set; }

		public InputDeviceClass DeviceClass { get; protected set; }

		public InputDeviceStyle DeviceStyle { get; protected set; }

		public InputControlMapping[] ButtonMappings { get; protected set; }

		public InputControlMapping[] AnalogMappings { get; protected set; }
	}
}
