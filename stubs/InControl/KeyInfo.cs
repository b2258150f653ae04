// Stand-in for InControl's KeyInfo (InControl can't be had here): each Key's display name and the Unity KeyCodes that press it; KeyList is indexed by (int)Key.
using UnityEngine;

namespace InControl {
	public struct KeyInfo {
		readonly string name;
		readonly KeyCode[] keyCodes;

		public static readonly KeyInfo[] KeyList = BuildKeyList();

		KeyInfo(string name, params KeyCode[] keyCodes) {
			this.name = name;
			this.keyCodes = keyCodes;
		}

		/// <summary>
		/// The same name on every platform here; the library's KeyInfo can give a different name on
		/// macOS, such as for Alt.
		/// </summary>
		public string Name { get { return name; } }

		public bool IsPressed {
			get {
				if (keyCodes == null) {
					return false;
				}
				for (int i = 0; i < keyCodes.Length; i++) {
					if (Input.GetKey(keyCodes[i])) {
						return true;
					}
				}
				return false;
			}
		}

		static KeyInfo[] BuildKeyList() {
			KeyInfo[] list = new KeyInfo[(int)Key.PadPeriod + 1];
			Add(list, Key.None, "None");
			Add(list, Key.Shift, "Shift", KeyCode.LeftShift, KeyCode.RightShift);
			Add(list, Key.Alt, "Alt", KeyCode.LeftAlt, KeyCode.RightAlt);
			Add(list, Key.Command, "Command", KeyCode.LeftCommand, KeyCode.RightCommand);
			Add(list, Key.Control, "Control", KeyCode.LeftControl, KeyCode.RightControl);
			Add(list, Key.LeftShift, "Left Shift", KeyCode.LeftShift);
			Add(list, Key.LeftAlt, "Left Alt", KeyCode.LeftAlt);
			Add(list, Key.LeftCommand, "Left Command", KeyCode.LeftCommand);
			Add(list, Key.LeftControl, "Left Control", KeyCode.LeftControl);
			Add(list, Key.RightShift, "Right Shift", KeyCode.RightShift);
			Add(list, Key.RightAlt, "Right Alt", KeyCode.RightAlt);
			Add(list, Key.RightCommand, "Right Command", KeyCode.RightCommand);
			Add(list, Key.RightControl, "Right Control", KeyCode.RightControl);
			Add(list, Key.Escape, "Escape", KeyCode.Escape);
			for (int i = 0; i <= 9; i++) {
				Add(list, Key.Key0 + i, "Num " + i, KeyCode.Alpha0 + i);
				Add(list, Key.Pad0 + i, "Pad " + i, KeyCode.Keypad0 + i);
			}
			for (int i = 0; i < 26; i++) {
				Add(list, Key.A + i, ((char)('A' + i)).ToString(), KeyCode.A + i);
			}
			Add(list, Key.Backquote, "Backquote", KeyCode.BackQuote);
			Add(list, Key.Minus, "Minus", KeyCode.Minus);
			Add(list, Key.Equals, "Equals", KeyCode.Equals);
			Add(list, Key.Backspace, "Backspace", KeyCode.Backspace);
			Add(list, Key.Tab, "Tab", KeyCode.Tab);
			Add(list, Key.LeftBracket, "Left Bracket", KeyCode.LeftBracket);
			Add(list, Key.RightBracket, "Right Bracket", KeyCode.RightBracket);
			Add(list, Key.Backslash, "Backslash", KeyCode.Backslash);
			Add(list, Key.Semicolon, "Semicolon", KeyCode.Semicolon);
			Add(list, Key.Quote, "Quote", KeyCode.Quote);
			Add(list, Key.Return, "Return", KeyCode.Return);
			Add(list, Key.Comma, "Comma", KeyCode.Comma);
			Add(list, Key.Period, "Period", KeyCode.Period);
			Add(list, Key.Slash, "Slash", KeyCode.Slash);
			Add(list, Key.Space, "Space", KeyCode.Space);
			Add(list, Key.Insert, "Insert", KeyCode.Insert);
			Add(list, Key.Delete, "Delete", KeyCode.Delete);
			Add(list, Key.Home, "Home", KeyCode.Home);
			Add(list, Key.End, "End", KeyCode.End);
			Add(list, Key.PageUp, "PageUp", KeyCode.PageUp);
			Add(list, Key.PageDown, "PageDown", KeyCode.PageDown);
			Add(list, Key.LeftArrow, "Left Arrow", KeyCode.LeftArrow);
			Add(list, Key.UpArrow, "Up Arrow", KeyCode.UpArrow);
			Add(list, Key.RightArrow, "Right Arrow", KeyCode.RightArrow);
			Add(list, Key.DownArrow, "Down Arrow", KeyCode.DownArrow);
			Add(list, Key.Numlock, "Numlock", KeyCode.Numlock);
			Add(list, Key.PadDivide, "Pad Divide", KeyCode.KeypadDivide);
			Add(list, Key.PadMultiply, "Pad Multiply", KeyCode.KeypadMultiply);
			Add(list, Key.PadMinus, "Pad Minus", KeyCode.KeypadMinus);
			Add(list, Key.PadPlus, "Pad Plus", KeyCode.KeypadPlus);
			Add(list, Key.PadEnter, "Pad Enter", KeyCode.KeypadEnter);
			Add(list, Key.PadPeriod, "Pad Period", KeyCode.KeypadPeriod);
			return list;
		}

		static void Add(KeyInfo[] list, Key key, string name, params KeyCode[] keyCodes) {
			list[(int)key] = new KeyInfo(name, keyCodes);
		}
	}
}
