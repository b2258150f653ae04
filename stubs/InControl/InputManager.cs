// Stand-in for InControl's InputManager (InControl can't be had here): the attached devices, attach/detach events, and the per-frame update of devices and action sets (on the stand-in engine's PreUpdate).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl {
	public static class InputManager {
		static readonly List<InputDevice> devices = new List<InputDevice>();
		static readonly List<PlayerActionSet> playerActionSets = new List<PlayerActionSet>();
		static readonly List<InputDevice> everAttached = new List<InputDevice>();

		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;

		static InputManager() {
			Devices = devices.AsReadOnly();
			Engine.PreUpdate += Update;
		}

		public static ReadOnlyCollection<InputDevice> Devices { get; private set; }

		public static void AttachDevice(InputDevice inputDevice) {
			if (inputDevice == null || devices.Contains(inputDevice)) {
				return;
			}
			devices.Add(inputDevice);
			if (!everAttached.Contains(inputDevice)) {
				everAttached.Add(inputDevice);
			}
			if (OnDeviceAttached != null) {
				OnDeviceAttached(inputDevice);
			}
		}

		public static void DetachDevice(InputDevice inputDevice) {
			if (!devices.Remove(inputDevice)) {
				return;
			}
			if (OnDeviceDetached != null) {
				OnDeviceDetached(inputDevice);
			}
		}

		// Stand-in only (for the host and tests, like Engine.Reset): detaches every device without events, clears
		// the state (and host-set values) of every device ever attached, and forgets every PlayerActionSet made so far.
		// Event subscribers stay.
		public static void Reset() {
			for (int i = 0; i < everAttached.Count; i++) {
				everAttached[i].ClearState();
			}
			devices.Clear();
			playerActionSets.Clear();
		}

		internal static void AttachPlayerActionSet(PlayerActionSet actionSet) {
			playerActionSets.Add(actionSet);
		}

		static void Update() {
			InputDevice[] updatedDevices = devices.ToArray();
			for (int i = 0; i < updatedDevices.Length; i++) {
				updatedDevices[i].Update();
			}
			PlayerActionSet[] updatedSets = playerActionSets.ToArray();
			for (int i = 0; i < updatedSets.Length; i++) {
				updatedSets[i].Update();
			}
		}
	}
}
