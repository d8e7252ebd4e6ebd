// Stand-in for InControl (the input library, absent here): the static device list and input state.
// Only the tests attach and detach devices, with the internal AttachDevice/DetachDevice; InControlManager.Update
// calls the internal Update so every control and action set is evaluated each frame.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
	public static class InputManager
	{
		private static readonly List<InputDevice> devices = new List<InputDevice>();
		private static readonly List<PlayerActionSet> actionSets = new List<PlayerActionSet>();

		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;

		/// <summary>The attached devices, in the order they were attached.</summary>
		public static ReadOnlyCollection<InputDevice> Devices { get; } = devices.AsReadOnly();

		/// <summary>Every attached device counts as active.</summary>
		public static ReadOnlyCollection<InputDevice> ActiveDevices => Devices;

		/// <summary>The attached device whose controls changed last, the first attached one before any input, else Null.</summary>
		public static InputDevice ActiveDevice
		{
			get
			{
				InputDevice active = InputDevice.Null;
				ulong last = 0;
				foreach (var device in devices)
				{
					ulong tick = device.LastInputTick;
					if (active == InputDevice.Null || tick > last)
					{
						active = device;
						last = tick;
					}
				}
				return active;
			}
		}

		/// <summary>Any keyboard key is held.</summary>
		public static bool AnyKeyIsPressed
		{
			get
			{
				foreach (Key key in Enum.GetValues(typeof(Key)))
				{
					if (Input.GetKey(KeyBindingSource.ToKeyCode(key)))
						return true;
				}
				return false;
			}
		}

		/// <summary>Drops this frame's input on every device and action set; what is still held reads again once released.</summary>
		public static void ClearInputState()
		{
			foreach (var device in devices)
				device.ClearInputState();
			foreach (var set in actionSets)
				set.ClearInputState();
		}

		internal static void AttachDevice(InputDevice device)
		{
			if (devices.Contains(device))
				return;
			devices.Add(device);
			OnDeviceAttached?.Invoke(device);
		}

		internal static void DetachDevice(InputDevice device)
		{
			if (devices.Remove(device))
				OnDeviceDetached?.Invoke(device);
		}

		internal static void AddActionSet(PlayerActionSet set) => actionSets.Add(set);

		internal static void RemoveActionSet(PlayerActionSet set) => actionSets.Remove(set);

		internal static void Update()
		{
			foreach (var device in devices)
				device.Update();
			foreach (var set in actionSets)
				set.Update();
		}
	}
}
