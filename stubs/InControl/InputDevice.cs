// Stand-in for InControl (the input library, absent here): a device with one control per InputControlType.
// Real gamepads are hardware and are not simulated: only the tests attach devices, with InputManager.AttachDevice, and
// hold a control's value with InputControl.SetValue, e.g. device.GetControl(InputControlType.Action1).SetValue(1f).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
	public class InputDevice
	{
		/// <summary>The placeholder for "no device"; it is never attached and nothing presses it.</summary>
		public static readonly InputDevice Null = new InputDevice("None");

		private readonly InputControl[] controls;

		public InputDevice(string name)
		{
			Name = name;
			GUID = Guid.NewGuid();
			controls = Enum.GetValues(typeof(InputControlType)).Cast<InputControlType>().Select(t => new InputControl(t)).ToArray();
			Controls = Array.AsReadOnly(controls);
			LeftStick = new TwoAxisInputControl(() => new Vector2(
				GetControl(InputControlType.LeftStickRight).Value - GetControl(InputControlType.LeftStickLeft).Value,
				GetControl(InputControlType.LeftStickUp).Value - GetControl(InputControlType.LeftStickDown).Value));
		}

		public string Name { get; }
		public string Meta { get; internal set; } = "";
		public Guid GUID { get; }
		public InputDeviceClass DeviceClass { get; internal set; }
		public InputDeviceStyle DeviceStyle { get; internal set; }

		/// <summary>A device whose layout is not known, read through its raw Button0..7 controls.</summary>
		public bool IsUnknown { get; internal set; }

		public bool IsAttached => InputManager.Devices.Contains(this);
		public bool IsSupportedOnThisPlatform => true;

		public ReadOnlyCollection<InputControl> Controls { get; }

		public InputControl GetControl(InputControlType type) => controls[(int)type];

		/// <summary>The left stick, from the four LeftStick* direction controls.</summary>
		public TwoAxisInputControl LeftStick { get; }

		public InputControl Action1 => GetControl(InputControlType.Action1);
		public InputControl Action2 => GetControl(InputControlType.Action2);
		public InputControl Action3 => GetControl(InputControlType.Action3);
		public InputControl Action4 => GetControl(InputControlType.Action4);
		public InputControl Command => GetControl(InputControlType.Command);
		public InputControl DPadUp => GetControl(InputControlType.DPadUp);
		public InputControl DPadDown => GetControl(InputControlType.DPadDown);
		public InputControl DPadLeft => GetControl(InputControlType.DPadLeft);
		public InputControl DPadRight => GetControl(InputControlType.DPadRight);
		public InputControl LeftBumper => GetControl(InputControlType.LeftBumper);
		public InputControl RightBumper => GetControl(InputControlType.RightBumper);
		public InputControl LeftTrigger => GetControl(InputControlType.LeftTrigger);
		public InputControl RightTrigger => GetControl(InputControlType.RightTrigger);

		public bool CommandWasPressed => Command.WasPressed;

		/// <summary>Any control but the stick directions was pressed this frame.</summary>
		public bool AnyButtonWasPressed => controls.Any(c => !IsStick(c.Target) && c.WasPressed);

		/// <summary>The last left motor speed asked for.</summary>
		internal float LeftMotor { get; private set; }

		public void Vibrate(float intensity) => Vibrate(intensity, intensity);

		public void Vibrate(float leftMotor, float rightMotor)
		{
			LeftMotor = leftMotor;
		}

		/// <summary>The value a binding to <paramref name="type"/> reads: the stick directions after the stick's dead zones.</summary>
		internal float ValueOf(InputControlType type)
		{
			switch (type)
			{
				case InputControlType.LeftStickUp: return LeftStick.Up.Value;
				case InputControlType.LeftStickDown: return LeftStick.Down.Value;
				case InputControlType.LeftStickLeft: return LeftStick.Left.Value;
				case InputControlType.LeftStickRight: return LeftStick.Right.Value;
				default: return GetControl(type).Value;
			}
		}

		/// <summary>The last frame on which any control changed.</summary>
		internal ulong LastInputTick => controls.Max(c => c.UpdateTick);

		internal void Update()
		{
			foreach (var control in controls)
				control.Update();
			LeftStick.Update();
		}

		internal void ClearInputState()
		{
			foreach (var control in controls)
				control.ClearInputState();
			LeftStick.ClearInputState();
		}

		private static bool IsStick(InputControlType type) => type <= InputControlType.LeftStickRight;
	}
}
