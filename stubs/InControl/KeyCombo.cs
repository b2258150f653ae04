// Stand-in for InControl's KeyCombo (InControl can't be had here): a set of keys held together, the control of a KeyBindingSource.
using System;
using System.Text;

namespace InControl {
	public struct KeyCombo : IEquatable<KeyCombo> {
		/// <summary>
		/// Holds any number of keys, grown one at a time by AddInclude; the library's KeyCombo
		/// packs its keys into one number and takes at most eight.
		/// </summary>
		Key[] includes;

		public KeyCombo(params Key[] keys) {
			includes = null;
			for (int i = 0; i < keys.Length; i++) {
				AddInclude(keys[i]);
			}
		}

		public int IncludeCount {
			get { return includes == null ? 0 : includes.Length; }
		}

		public Key GetInclude(int index) {
			if (index < 0 || index >= IncludeCount) {
				throw new IndexOutOfRangeException("Index " + index + " is out of the range 0.." + IncludeCount);
			}
			return includes[index];
		}

		internal void AddInclude(Key key) {
			if (key == Key.None || Contains(key)) {
				return;
			}
			Key[] grown = new Key[IncludeCount + 1];
			if (includes != null) {
				Array.Copy(includes, grown, includes.Length);
			}
			grown[grown.Length - 1] = key;
			includes = grown;
		}

		public bool IsPressed {
			get {
				if (IncludeCount == 0) {
					return false;
				}
				for (int i = 0; i < includes.Length; i++) {
					if (!KeyInfo.KeyList[(int)includes[i]].IsPressed) {
						return false;
					}
				}
				return true;
			}
		}

		// The keys held right now: with modifiersAsKeys one key (a left/right modifier or a plain key), else the
		// generic modifiers held (Shift, Alt, Command, Control) plus the first plain key held.
		internal static KeyCombo Detect(bool modifiersAsKeys) {
			KeyCombo combo = new KeyCombo();
			KeyInfo[] list = KeyInfo.KeyList;
			if (modifiersAsKeys) {
				for (int i = (int)Key.LeftShift; i < list.Length; i++) {
					if (list[i].IsPressed) {
						combo.AddInclude((Key)i);
						return combo;
					}
				}
				return combo;
			}
			for (int i = (int)Key.Shift; i <= (int)Key.Control; i++) {
				if (list[i].IsPressed) {
					combo.AddInclude((Key)i);
				}
			}
			for (int i = (int)Key.Escape; i < list.Length; i++) {
				if (list[i].IsPressed) {
					combo.AddInclude((Key)i);
					break;
				}
			}
			return combo;
		}

		internal bool Contains(Key key) {
			return includes != null && Array.IndexOf(includes, key) >= 0;
		}

		internal bool ContainsAll(KeyCombo other) {
			for (int i = 0; i < other.IncludeCount; i++) {
				if (!Contains(other.includes[i])) {
					return false;
				}
			}
			return true;
		}

		public bool Equals(KeyCombo other) {
			return IncludeCount == other.IncludeCount && ContainsAll(other);
		}

		public override bool Equals(object obj) {
			return obj is KeyCombo && Equals((KeyCombo)obj);
		}

		public override int GetHashCode() {
			int hash = 0;
			for (int i = 0; i < IncludeCount; i++) {
				hash |= 1 << ((int)includes[i] % 32);
			}
			return hash;
		}

		public static bool operator ==(KeyCombo a, KeyCombo b) {
			return a.Equals(b);
		}

		public static bool operator !=(KeyCombo a, KeyCombo b) {
			return !a.Equals(b);
		}

		public override string ToString() {
			if (IncludeCount == 0) {
				return "";
			}
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < includes.Length; i++) {
				if (i > 0) {
					text.Append("+");
				}
				text.Append(KeyInfo.KeyList[(int)includes[i]].Name);
			}
			return text.ToString();
		}
	}
}
