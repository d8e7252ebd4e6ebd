// Stand-in for InControl (the input library, absent here): what an action is bound to, and the listen options.
// Keys are read through UnityEngine.Input.GetKey; a Key maps to the UnityEngine.KeyCode of the same name, with Key0..9
// as Alpha0..9 and Pad* as Keypad*.
using System;
using System.Linq;
using UnityEngine;

namespace InControl
{
	public abstract class BindingSource : IEquatable<BindingSource>
	{
		public abstract string Name { get; }
		public abstract string DeviceName { get; }

		/// <summary>The bound value, reading <paramref name="device"/>'s controls (every attached device when null).</summary>
		internal abstract float GetValue(InputDevice device);

		internal abstract string Save();

		internal static BindingSource Load(string text)
		{
			var parts = text.Split(':');
			if (parts[0] == "Key")
				return new KeyBindingSource(parts[1].Split('+').Select(k => (Key)Enum.Parse(typeof(Key), k)).ToArray());
			return new DeviceBindingSource((InputControlType)Enum.Parse(typeof(InputControlType), parts[1]));
		}

		public bool Equals(BindingSource other) => other != null && Save() == other.Save();
		public override bool Equals(object obj) => Equals(obj as BindingSource);
		public override int GetHashCode() => Save().GetHashCode();

		public static bool operator ==(BindingSource a, BindingSource b) => ReferenceEquals(a, b) || (a is object && a.Equals(b));
		public static bool operator !=(BindingSource a, BindingSource b) => !(a == b);
	}

	/// <summary>One key, or keys held together.</summary>
	public class KeyBindingSource : BindingSource
	{
		private readonly Key[] keys;

		public KeyBindingSource(params Key[] keys)
		{
			this.keys = keys.Distinct().OrderBy(k => k).ToArray();
		}

		public override string Name => string.Join(" + ", keys);
		public override string DeviceName => "Keyboard";

		internal override float GetValue(InputDevice device) => keys.All(k => Input.GetKey(ToKeyCode(k))) ? 1f : 0f;

		internal override string Save() => "Key:" + string.Join("+", keys);

		private static readonly KeyCode[] keyCodes = Enum.GetValues(typeof(Key)).Cast<Key>()
			.Select(key => (KeyCode)Enum.Parse(typeof(KeyCode), key.ToString().Replace("Key", "Alpha").Replace("Pad", "Keypad"))).ToArray();

		internal static KeyCode ToKeyCode(Key key) => keyCodes[(int)key];
	}

	/// <summary>A named control of a device.</summary>
	internal sealed class DeviceBindingSource : BindingSource
	{
		private readonly InputControlType control;

		internal DeviceBindingSource(InputControlType control)
		{
			this.control = control;
		}

		public override string Name => control.ToString();
		public override string DeviceName => "Controller";

		internal override float GetValue(InputDevice device)
		{
			if (device != null)
				return device.ValueOf(control);
			float value = 0f;
			foreach (var attached in InputManager.Devices)
				value = Math.Max(value, attached.ValueOf(control));
			return value;
		}

		internal override string Save() => "Control:" + control;
	}

	/// <summary>Rules and callbacks for listening for a new binding.</summary>
	public class BindingListenOptions
	{
		public bool IncludeUnknownControllers;
		public uint MaxAllowedBindings;
		public Func<PlayerAction, BindingSource, bool> OnBindingFound;
		public Action<PlayerAction, BindingSource> OnBindingAdded;
		public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
	}
}
