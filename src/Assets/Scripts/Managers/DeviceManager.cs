/*
 * Keeps one input device per player slot, filling slots from the devices already connected and
 * falling back to each slot's keyboard from C.PlayerKeyboards. Through InControl's attach and
 * detach events, a new controller takes a keyboard-held slot, preferring one freed by a disconnect
 * in the last 0.08 seconds. A detached controller's slot reverts to its keyboard. Each change is
 * announced with the slot index through the static events.
 */
using UnityEngine;
using InControl;
using System;
using System.Collections;
using System.Collections.Generic;

public class DeviceManager : Singleton<DeviceManager>
{
	public static event Action<int> OnDeviceAdded;
	public static event Action<int> OnDeviceRemoved;

	private InputDevice[] devices;
	/// <summary>
	/// Slots freed by recent detaches. Because it is last in, first out, AddDevice tries the most
	/// recently freed slot first.
	/// </summary>
	private Stack<int> disconnectStack;

	void Awake()
	{
		// Awake runs before OnEnable, so the stack exists before the handlers that use it are
		// subscribed.
		disconnectStack = new Stack<int>();
	}

	void Start()
	{

	}

	void OnEnable()
	{
		// The slot array is rebuilt on every enable, so disabling and re-enabling starts the
		// assignments over.
		devices = new InputDevice[C.MaxPlayers];
		InitInputDevices();

		InputManager.OnDeviceAttached += AddDevice;
		InputManager.OnDeviceDetached += RemoveDevice;
	}

	/// <summary>
	/// The handlers are removed so that InputManager's events stop calling this component while it
	/// is disabled.
	/// </summary>
	void OnDisable()
	{
		InputManager.OnDeviceAttached -= AddDevice;
		InputManager.OnDeviceDetached -= RemoveDevice;
	}

	void InitInputDevices()
	{
		if (InputManager.Devices != null)
		{
			// The device at index i goes to slot i, and only the first MaxPlayers devices are
			// considered. For example, devices [Unknown, PS4] give slot 0 its keyboard, slot 1 the
			// PS4 controller, and slots 2 and 3 their keyboards.
			for (int i = 0; i < InputManager.Devices.Count && i < C.MaxPlayers; ++i)
			{
				string deviceName = InputManager.Devices[i].Name;

				// filter Unknown Device?
				if (!deviceName.Contains("Unknown") && deviceName != string.Empty)
				{
					devices[i] = InputManager.Devices[i];
				}
			}
		}

		for (int i = 0; i < C.MaxPlayers; ++i)
		{
			if (devices[i] == null)
			{
				devices[i] = C.PlayerKeyboards[i];
				InputManager.AttachDevice(C.PlayerKeyboards[i]);
			}
		}
	}

	/// <summary>
	/// Ignores keyboards and devices whose names are empty or contain Unknown or Custom. If every
	/// slot already holds a real device, the new one is not placed and no event fires.
	/// </summary>
	void AddDevice(InputDevice device)
	{
		// keep Keyboards on top
		if (device.Name.Contains("Keyboard") || device.Name.Contains("Unknown") || device.Name.Contains("Custom") || device.Name == string.Empty)
		{
			return;
		}

		// perform swap first to prevent flicker
		int numDisconnected = disconnectStack.Count;
		for (int k = 0; k < numDisconnected; ++k)
		{
			int index = disconnectStack.Pop();
			// A popped slot that no longer holds its keyboard is dropped, and the loop moves on to
			// the next entry.
			if (devices[index] == C.PlayerKeyboards[index])
			{
				devices[index] = device;
				InputManager.DetachDevice(C.PlayerKeyboards[index]);

				if (OnDeviceAdded != null)
				{
					OnDeviceAdded(index);
				}
				return;
			}
		}

		// Fallback scan from the lowest index: slots [PS4, keyboard, keyboard, keyboard] send the
		// new controller to slot 1.
		for (int i = 0; i < C.MaxPlayers; ++i)
		{
			if (devices[i] == C.PlayerKeyboards[i])
			{
				devices[i] = device;
				InputManager.DetachDevice(C.PlayerKeyboards[i]);

				if (OnDeviceAdded != null)
				{
					OnDeviceAdded(i);
				}

				return;
			}
		}
	}

	/// <summary>
	/// A controller that is not in any slot is ignored.
	/// </summary>
	void RemoveDevice(InputDevice device)
	{
		if (DeviceIsKeyboard(device)) 
		{
			return;
		}

		for (int i = 0; i < C.MaxPlayers; ++i)
		{
			if (devices[i] == device)
			{
				devices[i] = C.PlayerKeyboards[i];
				InputManager.AttachDevice(C.PlayerKeyboards[i]);
				disconnectStack.Push(i);

				// A reconnect must arrive within 0.08 seconds to reclaim this slot through the
				// stack.
				StartCoroutine("CleanupDisconnectStack");

				if (OnDeviceRemoved != null)
				{
					OnDeviceRemoved(i);
				}

				return;
			}
		}
	}

	IEnumerator CleanupDisconnectStack()
	{
		yield return new WaitForSeconds(0.08f);
		disconnectStack.Clear();
	}

	/// <summary>
	/// The index must be 0 to MaxPlayers - 1, or the array access throws.
	/// </summary>
	public InputDevice GetDevice(int index)
	{
		return devices[index];
	}

	public bool DeviceIsKeyboard(InputDevice device)
	{
		return device.Name.Contains("Keyboard");
	}

	/// <summary>
	/// This is always the array length (MaxPlayers), not the number of connected controllers.
	/// </summary>
	public int NumDevices
	{
		get { return devices.Length; }
	}
}
