/*
 * Represents one selectable line of a popup. While it is both active and focused, it polls the
 * player's device each frame. Select sends the option's message and runs OnOptionSelect. When a
 * push callback is set, Select also hands a fresh copy of childPopup to OnPopupPushOptionSelect.
 * Back runs OnCancel. Either press clears isActive, so the option acts once until Activate is
 * called again, which BasicPopup does through its own Activate. Focus and Unfocus set the text
 * alpha to show which option is current.
 */
using UnityEngine;
using InControl;

public class PopupOption : MessageBehaviour {

	public delegate void PopupAction();
	public PopupAction OnOptionSelect;
	public PopupAction OnCancel;

	public delegate void PopupStackAction(Popup popup);
	public PopupStackAction OnPopupPushOptionSelect;

	private const float DefaultFocusAlpha = 1f;
	private const float DefaultUnfocusAlpha = 0.33f;

	public string msgName;
	public string msgValue;

	/// <summary>
	/// int.MinValue marks that no integer is set, making Select send a plain Message instead of an
	/// IntMessage.
	/// </summary>
	public int intValue = int.MinValue;

	public Popup childPopup;

	protected object[] additionalArgs;

	private tk2dTextMesh textMesh;

	public float focusAlpha = DefaultFocusAlpha;
	public float unfocusAlpha = DefaultUnfocusAlpha;

	protected bool focused;
	protected bool isActive;

	protected int playerId = -1;
	private InputDevice device;
	private PlayerConfigManager configManager;

	private InputControlType action1 = InputControlType.Action1;
	private InputControlType action2 = InputControlType.Action2;
	private InputControlType action3 = InputControlType.Action3;
	private InputControlType action4 = InputControlType.Action4;

	protected virtual void Awake() {
		this.textMesh = this.GetComponent<tk2dTextMesh>();
		this.configManager = Singleton<PlayerConfigManager>.Instance;
	}

	private void OnDisable() {
		// Clears the select callbacks and destroys the childPopup template along with the option.
		this.OnOptionSelect = null;
		this.OnPopupPushOptionSelect = null;
		if (this.childPopup != null) {
			DestroyImmediate(this.childPopup.gameObject);
		}
	}

	protected void Update() {
		if (!this.isActive || !this.focused) {
			return;
		}

		this.HandleInput();
	}

	protected void HandleInput() {
		// The device is looked up on every poll, so a device assigned to the player after PlayerId
		// was set is still used.
		this.device = Singleton<DeviceManager>.Instance.GetDevice(this.playerId);
		if (this.device == null) {
			return;
		}

		if (this.device.DeviceClass == InputDeviceClass.Keyboard) {
			PlayerActions actionSet = this.configManager.GetActionSet(this.playerId);
			if (actionSet.Select.WasPressed) {
				this.isActive = false;
				this.Select();
			}
			else if (actionSet.Back.WasPressed) {
				if (this.OnCancel != null) {
					this.OnCancel();
				}
				this.isActive = false;
			}
		}
		else {
			InputControl control = null;
			control = this.device.GetControl(this.configManager.GetInputControlType(this.playerId, C.InputActions.Select));
			// When Select and Back are both pressed in one frame, Select wins and Back is ignored.
			if (control && control.WasPressed) {
				this.isActive = false;
				this.Select();
			}
			else {
				if (this.device.GetControl(this.configManager.GetInputControlType(this.playerId, C.InputActions.Back)).WasPressed) {
					if (this.OnCancel != null) {
						this.OnCancel();
					}
					this.isActive = false;
				}
			}
		}
	}

	protected virtual void Select() {
		if (this.intValue != int.MinValue) {
			Messenger.SendToListeners(new IntMessage(this.gameObject, this.msgName, this.msgValue, this.intValue));
		}
		else {
			Messenger.SendToListeners(new Message(this.gameObject, this.msgName, this.msgValue));
		}
		if (this.OnOptionSelect != null) {
			this.OnOptionSelect();
		}
		if (this.OnPopupPushOptionSelect != null) {
			Popup child = Instantiate(this.childPopup);
			// Gives the copy the template's player id through the PlayerId setter, which rereads
			// that player's device and controls and recolors the popup.
			child.PlayerId = childPopup.PlayerId;
			this.OnPopupPushOptionSelect(child);
		}
	}

	protected virtual void SetTextAlpha(float a) {
		if (this.textMesh == null) {
			return;
		}
		Color c = this.textMesh.color;
		c.a = a;
		this.textMesh.color = c;
		this.textMesh.Commit();
	}

	public void Focus() {
		this.focused = true;
		this.SetTextAlpha(this.focusAlpha);
	}

	public void Unfocus() {
		this.focused = false;
		this.SetTextAlpha(this.unfocusAlpha);
	}

	public int PlayerId {
		set {
			this.playerId = value;
			this.device = Singleton<DeviceManager>.Instance.GetDevice(this.playerId);
			this.action1 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Select);
			this.action2 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Back);
			this.action3 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Menu1);
			this.action4 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(this.playerId, C.InputActions.Menu2);
		}
	}

	public string Text {
		set {
			this.textMesh.text = value;
			// maxChars is set to the string length so the text mesh does not cut the label short;
			// Commit applies the change.
			this.textMesh.maxChars = value.Length;
			this.textMesh.Commit();
		}
	}

	public void Activate() {
		this.isActive = true;
	}

	public void Deactivate() {
		this.isActive = false;
	}

	/// <summary>
	/// Sets the additional arguments.
	/// </summary>
	/// <value>The additional arguments.</value>
	public virtual object[] AdditionalArgs {
		set {
			this.additionalArgs = value;
		}
	}
}
