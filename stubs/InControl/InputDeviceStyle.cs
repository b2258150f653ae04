// Stand-in for InControl's InputDeviceStyle (InControl can't be had here): the button layout family of a device.
namespace InControl {
	public enum InputDeviceStyle {
		Unknown,
		PlayStation4
	}
}
