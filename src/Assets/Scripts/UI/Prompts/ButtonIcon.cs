/*
 * Init lazily caches the sprite, the child text mesh and DirectionIcon, so a public call works
 * even before Awake. RefreshIcon resolves the device and builds the sprite name, text, scale and
 * angle from the key binding or the pad control. RefreshVisibility then combines isHidden from
 * Show/Hide with the nil state.
 */
using UnityEngine;
using InControl;

/// <summary>
/// Shows the control a player has mapped to an action: for keyboard players a key cap with the key's name
/// (their PlayerActions binding, drawn with KeySpriteHelper), for controller players the pad button
/// (PlayerConfigManager's control type). A direction icon points the way for arrow keys and classic-aim
/// stick directions. A cleared mapping is "nil": the glyph is blanked and OnNilShown raised, OnNilHidden once mapped again.
/// Sits on a tk2dSprite; the key name is its child text mesh, the direction icon its child "DirectionIcon".
/// </summary>
public class ButtonIcon : MonoBehaviour {
	public delegate void ButtonIconAction();
	public ButtonIconAction OnNilShown;
	public ButtonIconAction OnNilHidden;

	private const string KeySpritePrefix = "key_";
	private const string PadSpritePrefix = "pad_";
	private const string PlayStationSpritePrefix = "ps4_";
	private const string DirectionSprite = "triangle";

	[SerializeField]
	private C.InputActions action = C.InputActions.Select;
	[SerializeField]
	private int playerId = 0;

	private tk2dSprite sprite;
	private tk2dTextMesh keyText;
	private tk2dSprite directionIcon;
	private float alpha = 1f;
	private bool isHidden;
	private bool isNil;
	private bool hasDirection;
	private bool initialized;

	private void Awake() {
		Init();
	}

	private void Start() {
		RefreshIcon();
	}

	public void RefreshIcon() {
		Init();

		DeviceManager deviceManager = Singleton<DeviceManager>.Instance;
		// Ids outside the device count, or no action, leave the icon as it was.
		if (playerId < 0 || playerId >= deviceManager.NumDevices || action == C.InputActions.None) {
			return;
		}
		InputDevice device = deviceManager.GetDevice(playerId);
		if (device == null) {
			return;
		}

		string spriteName = null;
		string text = string.Empty;
		Vector3 textScale = Vector3.one;
		float directionAngle = 0f;
		hasDirection = false;

		// Keyboard players read their action-set binding. Any other device uses the configured pad
		// control, but only for actions up to Pause in the enum's order.
		if (device.DeviceClass == InputDeviceClass.Keyboard) {
			Key key;
			if (TryGetBoundKey(out key)) {
				spriteName = KeySpritePrefix + KeySpriteHelper.GetKeyType(key).ToString().ToLower();
				text = KeySpriteHelper.GetKeyText(key);
				textScale = KeySpriteHelper.GetScale(key);
				// A key that has a helper sprite name gets the direction icon, turned by the
				// helper's rotation.
				hasDirection = KeySpriteHelper.GetKeySprite(key) != string.Empty;
				directionAngle = KeySpriteHelper.GetSpriteRotation(key);
			}
		} else if ((int)action <= (int)C.InputActions.Pause) {
			InputControlType control = Singleton<PlayerConfigManager>.Instance.GetInputControlType(playerId, action);
			// Count means no control is mapped, so spriteName stays null and the icon goes nil.
			if (control != InputControlType.Count) {
				string prefix = device.DeviceStyle == InputDeviceStyle.PlayStation4 ? PlayStationSpritePrefix : PadSpritePrefix;
				spriteName = prefix + control.ToString();

				Vector2 aimVector = GetClassicAimVector();
				if (aimVector != Vector2.zero) {
					hasDirection = true;
					// Atan2 measures from +x, and the -90 makes up, (0,1), a zero rotation. So
					// (1,0) gives -90 degrees, a clockwise quarter turn.
					directionAngle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg - 90f;
				}
			}
		}

		// When nil, the old sprite name stays on the sprite, and RefreshVisibility below hides it
		// instead.
		bool nil = spriteName == null;
		if (!nil && sprite != null) {
			sprite.SetSprite(spriteName);
		}
		if (keyText != null) {
			keyText.text = text;
			keyText.transform.localScale = textScale;
			keyText.Commit();
		}
		if (directionIcon != null) {
			directionIcon.SetSprite(DirectionSprite);
			directionIcon.transform.localRotation = Quaternion.Euler(0f, 0f, directionAngle);
		}
		RefreshVisibility(nil);

		// The events fire only when the nil state changes, not on every refresh.
		if (nil && !isNil) {
			isNil = true;
			if (OnNilShown != null) {
				OnNilShown();
			}
		} else if (!nil && isNil) {
			isNil = false;
			if (OnNilHidden != null) {
				OnNilHidden();
			}
		}
	}

	public void Show() {
		Init();
		isHidden = false;
		// Show does not re-query the mapping; it reuses the nil state from the last RefreshIcon.
		RefreshVisibility(isNil);
	}

	public void Hide() {
		Init();
		isHidden = true;
		RefreshVisibility(isNil);
	}

	public void HideDirectionIcons() {
		Init();
		// Clearing hasDirection stops Show from re-enabling the icon until RefreshIcon recomputes
		// it.
		hasDirection = false;
		if (directionIcon != null) {
			SetRendererEnabled(directionIcon, false);
		}
	}

	/// <summary>
	/// Only alpha is replaced; each part keeps its own RGB.
	/// </summary>
	public void SetAlpha(float alpha) {
		Init();
		this.alpha = alpha;
		if (sprite != null) {
			sprite.color = WithAlpha(sprite.color);
		}
		if (keyText != null) {
			keyText.color = WithAlpha(keyText.color);
		}
		if (directionIcon != null) {
			directionIcon.color = WithAlpha(directionIcon.color);
		}
	}

	private void Init() {
		// Public calls can arrive before Awake on an object that was never active, so each entry
		// point calls this guard.
		if (initialized) {
			return;
		}
		initialized = true;
		sprite = GetComponent<tk2dSprite>();
		// Passing true also finds a text mesh on an inactive child.
		keyText = GetComponentInChildren<tk2dTextMesh>(true);
		Transform direction = transform.FindChild("DirectionIcon");
		if (direction != null) {
			directionIcon = direction.GetComponent<tk2dSprite>();
		}
	}

	// The first key bound to the action in the player's keyboard action set
	private bool TryGetBoundKey(out Key key) {
		key = Key.None;
		PlayerAction playerAction = Singleton<PlayerConfigManager>.Instance.GetPlayerAction(playerId, action);
		if (playerAction == null) {
			return false;
		}

		for (int i = 0; i < playerAction.Bindings.Count; i++) {
			KeyBindingSource binding = playerAction.Bindings[i] as KeyBindingSource;
			// Non-key bindings and empty key combos are skipped, and the first usable binding's
			// first key is returned.
			if (binding != null && binding.Control.IncludeCount > 0) {
				key = binding.Control.GetInclude(0);
				return true;
			}
		}
		return false;
	}

	// Stick direction of a classic-aim turn mapped to a stick axis
	private Vector2 GetClassicAimVector() {
		InputControlType control = Singleton<PlayerConfigManager>.Instance.GetInputControlType(playerId, action);
		// Only stick-axis controls can carry a classic-aim direction; buttons and other axes get
		// none.
		bool stick = control == InputControlType.LeftStickX || control == InputControlType.LeftStickY
			|| control == InputControlType.RightStickX || control == InputControlType.RightStickY;
		if (!stick) {
			return Vector2.zero;
		}

		switch (action) {
			case C.InputActions.ClassicAimL:
				return Singleton<PlayerConfigManager>.Instance.GetClassicAimVectorL(playerId);
			case C.InputActions.ClassicAimR:
				return Singleton<PlayerConfigManager>.Instance.GetClassicAimVectorR(playerId);
			default:
				return Vector2.zero;
		}
	}

	private void RefreshVisibility(bool nil) {
		bool visible = !isHidden && !nil;
		if (sprite != null) {
			SetRendererEnabled(sprite, visible);
		}
		if (keyText != null) {
			// Text, rewritten on every refresh, stays unrendered when empty, as it is for pad
			// icons and unbound keys.
			SetRendererEnabled(keyText, visible && keyText.text != string.Empty);
		}
		if (directionIcon != null) {
			SetRendererEnabled(directionIcon, visible && hasDirection);
		}
	}

	private void SetRendererEnabled(Component component, bool enabled) {
		Renderer renderer = component.GetComponent<Renderer>();
		if (renderer != null) {
			renderer.enabled = enabled;
		}
	}

	private Color WithAlpha(Color color) {
		color.a = alpha;
		return color;
	}

	public int PlayerId {
		set { playerId = value; }
	}
}
