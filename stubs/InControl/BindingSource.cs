// Stand-in for InControl's BindingSource (InControl can't be had here): what a PlayerAction is bound to; equal when of the same kind on the same key/control.
using System;

namespace InControl {
	public abstract class BindingSource : IEquatable<BindingSource> {
		public abstract string Name { get; }

		public abstract BindingSourceType BindingSourceType { get; }

		// The binding's value this frame; device is the action set's Device (null: any attached device).
		public abstract float GetValue(InputDevice device);

		public abstract bool Equals(BindingSource other);

		public override bool Equals(object obj) {
			return Equals(obj as BindingSource);
		}

		public abstract override int GetHashCode();

		public static bool operator ==(BindingSource a, BindingSource b) {
			if (ReferenceEquals(a, b)) {
				return true;
			}
			if ((object)a == null || (object)b == null) {
				return false;
			}
			return a.Equals(b);
		}

		public static bool operator !=(BindingSource a, BindingSource b) {
			return !(a == b);
		}
	}
}
