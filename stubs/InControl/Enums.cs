// Stand-in for InControl (the input library, absent here): its enums, the dead-zone delegate and the version.
// Written from the calls in src/; only the members the code names, and the Unknown that a device's class and style print.
using UnityEngine;

namespace InControl
{
	/// <summary>Keyboard keys a binding can name; each reads UnityEngine.Input through <see cref="KeyBindingSource"/>.</summary>
	public enum Key
	{
		A, C, D, E, F, G, I, J, K, L, P, Q, R, S, V, W, X, Z,
		Key5, Key6,
		Pad2, Pad4, Pad6, Pad8, PadEnter,
		F10,
		UpArrow, DownArrow, LeftArrow, RightArrow,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, LeftCommand, RightCommand,
		Return, Space, Tab, Escape, Backspace,
	}

	/// <summary>The named controls of a device.</summary>
	public enum InputControlType
	{
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		Action1, Action2, Action3, Action4,
		LeftTrigger, RightTrigger, LeftBumper, RightBumper,
		LeftSL, LeftSR, RightSL, RightSR,
		Back, Select, Menu, Command,
		Button0, Button1, Button2, Button3, Button4, Button5, Button6, Button7,
	}

	public enum InputDeviceClass { Unknown }

	public enum InputDeviceStyle { Unknown }

	/// <summary>Why a binding found while listening was not added.</summary>
	public enum BindingSourceRejectionType { }

	/// <summary>Maps a stick's raw (x, y) to its value, given the lower and upper dead zones.</summary>
	public delegate Vector2 DeadZoneFunc(float x, float y, float lowerDeadZone, float upperDeadZone);

	/// <summary>The version of this stand-in.</summary>
	public struct VersionInfo
	{
		public int Major, Minor, Patch;

		public static VersionInfo InControlVersion() => new VersionInfo { Major = 1, Minor = 0, Patch = 0 };

		public string ToShortString() => $"{Major}.{Minor}.{Patch}";
	}
}
