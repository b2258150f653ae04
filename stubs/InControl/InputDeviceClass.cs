// Stand-in for InControl's InputDeviceClass (InControl can't be had here): what kind of device an InputDevice is.
namespace InControl {
	public enum InputDeviceClass {
		Unknown,
		Controller,
		Keyboard
	}
}
