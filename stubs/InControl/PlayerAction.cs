// Stand-in for InControl's PlayerAction (InControl can't be had here): a named action of a PlayerActionSet, pressed while any of its bindings is; default bindings, rebinding by listening.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl {
	public class PlayerAction : OneAxisInputControl {
		readonly List<BindingSource> defaultBindings = new List<BindingSource>();
		readonly List<BindingSource> bindings = new List<BindingSource>();

		internal PlayerAction(string name, PlayerActionSet owner) {
			Name = name;
			Owner = owner;
			Bindings = bindings.AsReadOnly();
			owner.AddPlayerAction(this);
		}

		public string Name { get; private set; }

		public PlayerActionSet Owner { get; private set; }

		public ReadOnlyCollection<BindingSource> Bindings { get; private set; }

		public void AddDefaultBinding(params Key[] keys) {
			AddDefaultBinding(new KeyBindingSource(keys));
		}

		public void AddDefaultBinding(InputControlType control) {
			AddDefaultBinding(new DeviceBindingSource(control));
		}

		void AddDefaultBinding(BindingSource binding) {
			if (!defaultBindings.Contains(binding)) {
				defaultBindings.Add(binding);
			}
			AddBinding(binding);
		}

		public bool AddBinding(BindingSource binding) {
			if ((object)binding == null || bindings.Contains(binding)) {
				return false;
			}
			bindings.Add(binding);
			return true;
		}

		internal bool HasBinding(BindingSource binding) {
			return bindings.Contains(binding);
		}

		internal void ResetBindings() {
			bindings.Clear();
			bindings.AddRange(defaultBindings);
		}

		// Makes room for one more binding under the limit by dropping the oldest ones.
		internal void TrimBindings(uint maxAllowed) {
			while (maxAllowed > 0 && bindings.Count >= maxAllowed) {
				bindings.RemoveAt(0);
			}
		}

		public void ListenForBinding() {
			Owner.StartListening(this);
		}

		public void StopListeningForBinding() {
			if (IsListeningForBinding) {
				Owner.StopListening();
			}
		}

		public bool IsListeningForBinding {
			get { return ReferenceEquals(Owner.ListeningAction, this); }
		}

		/// <summary>
		/// With a null device, each control binding takes the strongest value across all attached
		/// devices; the library's action set reads InputManager.ActiveDevice instead.
		/// </summary>
		internal void Update(InputDevice device) {
			float value = 0f;
			for (int i = 0; i < bindings.Count; i++) {
				float bindingValue = bindings[i].GetValue(device);
				if (Math.Abs(bindingValue) > Math.Abs(value)) {
					value = bindingValue;
				}
			}
			Commit(value);
		}
	}
}
