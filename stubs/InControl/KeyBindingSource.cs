// Stand-in for InControl's KeyBindingSource (InControl can't be had here): a binding to a key combination on the keyboard (1 while all its keys are held).
namespace InControl {
	public class KeyBindingSource : BindingSource {
		public KeyBindingSource(KeyCombo keyCombo) {
			Control = keyCombo;
		}

		public KeyBindingSource(params Key[] keys) : this(new KeyCombo(keys)) {
		}

		public KeyCombo Control { get; private set; }

		public override string Name { get { return Control.ToString(); } }

		public override BindingSourceType BindingSourceType { get { return BindingSourceType.KeyBindingSource; } }

		public override float GetValue(InputDevice device) {
			return Control.IsPressed ? 1f : 0f;
		}

		public override bool Equals(BindingSource other) {
			KeyBindingSource keyBinding = other as KeyBindingSource;
			return (object)keyBinding != null && keyBinding.Control == Control;
		}

		public override int GetHashCode() {
			return Control.GetHashCode();
		}
	}
}
