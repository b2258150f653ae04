// Stand-in for InControl's PlayerActionSet (InControl can't be had here): a player's actions, updated each frame by InputManager, and the listening for a new binding.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl {
	public abstract class PlayerActionSet {
		readonly List<PlayerAction> actions = new List<PlayerAction>();
		PlayerAction listeningAction;
		int listenPhase;
		BindingSource listenFound;

		protected PlayerActionSet() {
			Actions = actions.AsReadOnly();
			ListenOptions = new BindingListenOptions();
			InputManager.AttachPlayerActionSet(this);
		}

		public ReadOnlyCollection<PlayerAction> Actions { get; private set; }

		// The device the actions' control bindings read; null: every attached device.
		public InputDevice Device { get; set; }

		public BindingListenOptions ListenOptions { get; set; }

		public PlayerAction CreatePlayerAction(string name) {
			return new PlayerAction(name, this);
		}

		// Every action gets its default bindings back.
		public void Reset() {
			for (int i = 0; i < actions.Count; i++) {
				actions[i].ResetBindings();
			}
		}

		internal PlayerAction ListeningAction {
			get { return listeningAction; }
		}

		internal void AddPlayerAction(PlayerAction action) {
			for (int i = 0; i < actions.Count; i++) {
				if (actions[i].Name == action.Name) {
					throw new InvalidOperationException("Action '" + action.Name + "' already exists in this set.");
				}
			}
			actions.Add(action);
		}

		internal void StartListening(PlayerAction action) {
			listeningAction = action;
			listenPhase = 0;
			listenFound = null;
		}

		internal void StopListening() {
			listeningAction = null;
			listenFound = null;
		}

		internal void Update() {
			for (int i = 0; i < actions.Count; i++) {
				actions[i].Update(Device);
			}
			if ((object)listeningAction != null) {
				DetectBinding();
			}
		}

		// Waits until nothing is held, takes the next key combo (IncludeKeys) or device button (IncludeControllers;
		// stick axes aren't offered) pressed and offers it once it is released.
		void DetectBinding() {
			BindingSource held = FindHeldBinding();
			if (listenPhase == 0) {
				if ((object)held == null) {
					listenPhase = 1;
				}
				return;
			}
			if (listenPhase == 1) {
				if ((object)held != null) {
					listenFound = held;
					listenPhase = 2;
				}
				return;
			}
			KeyBindingSource heldKeys = held as KeyBindingSource;
			KeyBindingSource foundKeys = listenFound as KeyBindingSource;
			if ((object)heldKeys != null && (object)foundKeys != null && heldKeys.Control.IncludeCount > foundKeys.Control.IncludeCount && heldKeys.Control.ContainsAll(foundKeys.Control)) {
				listenFound = held;
			}
			if (listenFound.GetValue(Device) != 0f) {
				return;
			}
			BindingSource found = listenFound;
			listenFound = null;
			listenPhase = 1;
			OfferBinding(listeningAction, found);
		}

		BindingSource FindHeldBinding() {
			if (ListenOptions.IncludeKeys) {
				KeyCombo combo = KeyCombo.Detect(ListenOptions.IncludeModifiersAsFirstClassKeys);
				if (combo.IncludeCount > 0) {
					return new KeyBindingSource(combo);
				}
			}
			if (ListenOptions.IncludeControllers) {
				if (Device != null) {
					return FindHeldControl(Device);
				}
				// With no Device set, this takes a held button from the first device, in attach
				// order, that has one; the library listens on InputManager.ActiveDevice.
				for (int i = 0; i < InputManager.Devices.Count; i++) {
					BindingSource binding = FindHeldControl(InputManager.Devices[i]);
					if ((object)binding != null) {
						return binding;
					}
				}
			}
			return null;
		}

		static BindingSource FindHeldControl(InputDevice device) {
			if (device.DeviceClass == InputDeviceClass.Keyboard) {
				return null;
			}
			IList<InputControl> controls = device.Controls;
			for (int i = 0; i < controls.Count; i++) {
				if (controls[i].IsPressed && controls[i].Target < InputControlType.LeftStickX) {
					return new DeviceBindingSource(controls[i].Target);
				}
			}
			return null;
		}

		void OfferBinding(PlayerAction action, BindingSource binding) {
			BindingListenOptions options = ListenOptions;
			if (options.OnBindingFound != null && !options.OnBindingFound(action, binding)) {
				return;
			}
			if (!ReferenceEquals(listeningAction, action)) {
				return;
			}
			if (action.HasBinding(binding)) {
				if (options.AllowDuplicateBindingsPerSet) {
					StopListening();
				}
				return;
			}
			// A rejected binding here only leaves listening running, with no callback; the library
			// reports rejections through OnBindingRejected.
			if (!options.AllowDuplicateBindingsPerSet) {
				for (int i = 0; i < actions.Count; i++) {
					if (actions[i].HasBinding(binding)) {
						return;
					}
				}
			}
			StopListening();
			action.TrimBindings(options.MaxAllowedBindings);
			action.AddBinding(binding);
			if (options.OnBindingAdded != null) {
				options.OnBindingAdded(action, binding);
			}
		}
	}
}
