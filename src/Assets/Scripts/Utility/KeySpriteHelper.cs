/*
 * Maps an InControl key to how its on-screen key graphic is drawn: a size class, label text, an
 * optional sprite name, a scale and a rotation. GetScale derives from GetKeyType. Arrow keys get
 * an empty label and the triangle sprite, rotated per direction, while other keys get text and no
 * sprite. All members are static, so callers need no instance.
 */
using UnityEngine;
using InControl;

public class KeySpriteHelper : MonoBehaviour
{
	/// <summary>
	/// Standard is 0 through Space at 3. GetKeyType never returns None because its default case
	/// covers every other key.
	/// </summary>
	public enum KeyType { Standard, Large, Return, Space, None = -1 }

	static public KeyType GetKeyType(Key key)
	{
		KeyType keyType = KeyType.None;

		switch(key)
		{
			// Only these keys are Large. The side-specific modifiers such as LeftAlt and
			// LeftControl fall to the default case and are Standard.
			case Key.Shift:
			case Key.Alt:
			case Key.Command:
			case Key.Control:
			case Key.LeftShift:
			case Key.RightShift:
			case Key.Escape:
			case Key.Insert:
			case Key.Delete:
			case Key.Home:
			case Key.End:
			case Key.Backspace:
			case Key.Tab:
				keyType = KeyType.Large;
				break;
			case Key.Space:
				keyType = KeyType.Space;
				break;
			case Key.Return:
				keyType = KeyType.Return;
				break;
			default:
				keyType = KeyType.Standard;
				break;
		}

		return keyType;
	}

	static public string GetKeyText(Key key)
	{
		string text = string.Empty;

		// The name lookup uses the key's integer value and runs for every key. Only the pad-digit,
		// number-key and default cases read it.
		KeyInfo info = KeyInfo.KeyList[(int)key];

		switch(key)
		{
			case Key.Escape:
				text = "esc";
				break;
			case Key.Backquote:
				text = "`";
				break;
			case Key.Minus:
				text = "-";
				break;
			case Key.Equals:
				text = "=";
				break;
			case Key.LeftBracket:
				text = "[";
				break;
			case Key.RightBracket:
				text = "]";
				break;
			case Key.Backslash:
				text = "\\";
				break;
			case Key.Semicolon:
				text = ";";
				break;
			case Key.Quote:
				text = "'";
				break;
			case Key.Comma:
				text = ",";
				break;
			case Key.Period:
				text = ".";
				break;
			case Key.Slash:
				text = "/";
				break;
			case Key.PageUp:
				text = "pg up";
				break;
			case Key.PageDown:
				text = "pg dn";
				break;
			case Key.Numlock:
				text = "num";
				break;	
			case Key.PadDivide:
				text = "/";
				break;
			case Key.PadMultiply:
				text = "*";
				break;
			case Key.PadMinus:
				text = "-";
				break;
			case Key.PadPlus:
				text = "+";
				break;
			// Return and PadEnter share the label "enter", and later Backspace shares "del" with
			// Delete.
			case Key.Return:
			case Key.PadEnter:
				text = "enter";
				break;
			case Key.PadPeriod:
				text = ".";
				break;
			case Key.Insert:
				text = "ins";
				break;	
			case Key.Delete:
				text = "del";
				break;	
			case Key.Shift:
			case Key.LeftShift:
			case Key.RightShift:
				text = "shift";
				break;
			case Key.Alt:
			case Key.LeftAlt:
			case Key.RightAlt:
				text = "alt";
				break;	
			case Key.Command:
			case Key.LeftCommand:
			case Key.RightCommand:
				text = "cmd";
				break;
			case Key.Control:
			case Key.LeftControl:
			case Key.RightControl:
				text = "ctrl";
				break;
			case Key.Backspace:
				text = "del";
				break;
			case Key.Pad0:
			case Key.Pad1:
			case Key.Pad2:
			case Key.Pad3:
			case Key.Pad4:
			case Key.Pad5:
			case Key.Pad6:
			case Key.Pad7:
			case Key.Pad8:
			case Key.Pad9:
				// If the name has the form "Pad 5", the "Pad " prefix is removed, giving "5". A
				// name without that prefix passes through unchanged.
				text = info.Name.Replace("Pad ", string.Empty);
				break;
			case Key.Key0:
			case Key.Key1:
			case Key.Key2:
			case Key.Key3:
			case Key.Key4:
			case Key.Key5:
			case Key.Key6:
			case Key.Key7:
			case Key.Key8:
			case Key.Key9:
				text = info.Name.Replace("Num ", string.Empty);
				break;
			// Arrow keys keep empty text because GetKeySprite gives them the triangle sprite
			// instead.
			case Key.LeftArrow:
			case Key.RightArrow:
			case Key.UpArrow:
			case Key.DownArrow:
				// leave blank
				break;
			default:
				text = info.Name;
				break;
		}
		
		// Lowercases every result, so default-case names come out lowercase, while empty labels
		// stay empty.
		return text.ToLower();
	}

	static public string GetKeySprite(Key key)
	{
		string text = string.Empty;

		switch(key)
		{
		case Key.LeftArrow:
		case Key.RightArrow:
		case Key.UpArrow:
		case Key.DownArrow:
			text = "triangle";
			break;
		default:
			break;
		}

		return text;
	}

	static public Vector3 GetScale(Key key)
	{
		Vector3 scale = Vector3.one;
		
		// Standard keys, and None if ever passed in, keep Vector3.one. Every case leaves z at 1.
		switch(GetKeyType(key))
		{
		case KeyType.Return:
		case KeyType.Space:
			scale = new Vector3(0.25f, 0.25f, 1);
			break;
		case KeyType.Large:
			scale = new Vector3(0.5f, 0.5f, 1);
			break;
		}
		
		return scale;
	}

	/// <summary>
	/// Rotation in degrees, 90 apart for each direction. UpArrow falls to the default of 0, so the
	/// unrotated triangle serves as up.
	/// </summary>
	static public float GetSpriteRotation(Key key)
	{
		float rotation = 0;
		
		switch(key)
		{
		case Key.LeftArrow:
			rotation = 90;
			break;
		case Key.DownArrow:
			rotation = 180;
			break;
		case Key.RightArrow:
			rotation = 270;
			break;
		default:
			break;
		}
		
		return rotation;
	}
}
