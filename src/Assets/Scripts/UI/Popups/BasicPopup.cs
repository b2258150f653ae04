/*
 * Shows a popup with one line of text and a vertical list of PopupOption children that the owning
 * player moves through with the menu keys or either analog stick. PopupManager builds it by
 * setting Text and then calling AddOption once per option. OnStart then focuses the first option,
 * so at least one option must have been added by that point. While the popup is active and on
 * screen, each Update reads the vertical input, moves focus with wraparound and announces the new
 * cursor position. Activate and Deactivate pass through to every option, so options only react to
 * Select or Back while the popup is active.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;

public class BasicPopup : Popup {

	[SerializeField]
	private float optionOffset = 30f;

	private Transform optionContainer;

	private List<PopupOption> options;

	private int currentMenuIndex = -1;

	private tk2dTextMesh textMesh;

	private float lastInputY = 0f;

	private DeviceManager deviceManager;
	private PlayerConfigManager configManager;

	protected override void Awake() {
		this.optionContainer = this.transform.FindChild("Options");
		Transform textContainer = this.transform.FindChild("Text");
		if (textContainer != null) {
			this.textMesh = textContainer.GetComponent<tk2dTextMesh>();
		}
		this.options = new List<PopupOption>();
		this.deviceManager = Singleton<DeviceManager>.Instance;
		this.configManager = Singleton<PlayerConfigManager>.Instance;
		base.Awake();
	}

	protected override void OnStart() {
		base.OnStart();
		this.Reset();
	}

	protected virtual void Update() {
		if (!this.isActive) {
			return;
		}

		switch (this.state) {
		case PopupState.OnScreen:
			this.HandleInput();
			break;
		default:
			break;
		}
	}

	protected override void HandleInput() {
		if (this.device == null) {
			return;
		}

		float inputY = this.GetInputY(this.playerId);
		// Acts on the change from rest to a direction, not on a held stick: while the stick stays
		// held down, inputY stays -1 and equals lastInputY, so focus moves once until the stick
		// returns inside the 0.5 dead zone.
		if (this.lastInputY == 0f && inputY != 0f) {
			this.options[this.currentMenuIndex].Unfocus();
			if (inputY < 0) {
				this.IncrementMenuIndex();
			}
			else if (inputY > 0) {
				this.DecrementMenuIndex();
			}
			if (this.playerSounds != null) {
				this.playerSounds.PlaySound(playerId);
			}
			this.options[this.currentMenuIndex].Focus();
			Messenger.SendToListeners(new VectorMessage(this.gameObject, "MoveCursor", string.Empty, this.options[this.currentMenuIndex].transform.position));
		}
		this.lastInputY = inputY;
	}

	private float GetInputY(int index) {
		float inputY = 0f;
		InputDevice device = this.deviceManager.GetDevice(index);
		if (device == null) {
			return inputY;
		}
		if (device.DeviceClass == InputDeviceClass.Keyboard) {
			PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(index);
			if (actionSet.MenuUp.WasPressed) {
				inputY = 1f;
			}
			else if (actionSet.MenuDown.WasPressed) {
				inputY = -1f;
			}
		}
		else {
			inputY = device.LeftStick.Vector.y;
			if (Mathf.Abs(inputY) <= 0.5f) {
				inputY = 0f;
			}
			if (inputY == 0f) {
				inputY = device.RightStick.Vector.y;
				if (Mathf.Abs(inputY) <= 0.5f) {
					inputY = 0f;
				}
			}
		}
		return inputY;
	}

	private void IncrementMenuIndex() {
		if (++this.currentMenuIndex == this.options.Count) {
			this.currentMenuIndex = 0;
		}
	}

	private void DecrementMenuIndex() {
		// Wraps from the first option to the last: with three options, index 0 becomes 3 and then
		// 2.
		if (this.currentMenuIndex == 0) {
			this.currentMenuIndex = this.options.Count;
		}
		--this.currentMenuIndex;
	}

	public void AddOption(PopupOption option, int totalOptionsNum) {
		if (!this.options.Contains(option)) {
			int num = this.options.Count;
			this.options.Add(option);
			Transform t = option.transform;
			t.parent = this.optionContainer;
			// Stacks options upward from a base of -offset*(total-1): with offset 30 and three
			// options, the first sits at y -60, the second at -30 and the third at 0.
			t.localPosition = new Vector3(0f, -this.optionOffset * (totalOptionsNum - 1) + (this.optionOffset * num), t.localPosition.z);
		}
	}

	public string Text {
		set {
			this.textMesh.text = value;
			this.textMesh.maxChars = value.Length;
			this.textMesh.Commit();
		}
	}

	private void Reset() {
		this.currentMenuIndex = 0;
		this.UnfocusAll();
		PopupOption option = this.options[this.currentMenuIndex];
		option.Focus();
		Messenger.SendToListeners(new VectorMessage(this.gameObject, "SetCursorPosition", string.Empty, option.transform.position));
	}

	private void UnfocusAll() {
		for (int i = 0; i < this.options.Count; ++i) {
			this.options[i].Unfocus();
		}
	}

	public override void Activate() {
		foreach (PopupOption option in this.options) {
			option.Activate();
		}
		base.Activate();
	}

	public override void Deactivate() {
		foreach (PopupOption option in this.options) {
			option.Deactivate();
		}
		base.Deactivate();
	}
}
