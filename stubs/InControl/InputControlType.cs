// Stand-in for InControl's InputControlType (InControl can't be had here): the controls a device can have; Count marks "no control".
namespace InControl {
	public enum InputControlType {
		None = 0,
		LeftStickButton,
		RightStickButton,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		LeftTrigger,
		RightTrigger,
		LeftBumper,
		RightBumper,
		Action1,
		Action2,
		Action3,
		Action4,
		Back,
		Start,
		Select,
		System,
		Options,
		Share,
		TouchPadButton,
		LeftStickX,
		LeftStickY,
		RightStickX,
		RightStickY,
		Count
	}
}
