// Stand-in for InControl's BindingSourceType (InControl can't be had here): the kinds of PlayerAction bindings.
namespace InControl {
	public enum BindingSourceType {
		None,
		DeviceBindingSource,
		KeyBindingSource
	}
}
