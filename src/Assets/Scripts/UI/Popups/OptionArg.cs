/// <summary>
/// Holds settings for one popup option; PopupManager.CreateBasicPopup reads its Type to choose a
/// prefab and copies its name, label, message fields, child popup, select callbacks and extra
/// arguments onto the option.
/// </summary>
public class OptionArg {

	public enum PopupOptionType {
		Basic,
		AimToggle
	}

	private PopupOptionType type;

	public PopupOptionType Type {
		get;
		set;
	}

	public string Name {
		get;
		set;
	}

	public string Text {
		get;
		set;
	}

	public string Subtext {
		get;
		set;
	}

	public string MessageName {
		get;
		set;
	}

	public string MessageValue {
		get;
		set;
	}

	public int MessageIntValue {
		get;
		set;
	}

	public Popup ChildPopup {
		get;
		set;
	}

	public PopupOption.PopupAction OnOptionSelect;
	public PopupOption.PopupAction OnCancel;
	public PopupOption.PopupStackAction OnPopupPushOptionSelect;
	public object[] additionalArgs;
}
