// Stand-in for InControl's InputControlSource (InControl can't be had here): where a profile mapping reads its control's value from.
namespace InControl {
	public interface InputControlSource {
		float GetValue(InputDevice inputDevice);
	}
}
