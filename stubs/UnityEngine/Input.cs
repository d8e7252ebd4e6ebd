// Stand-in for UnityEngine (the engine, absent here): Input and KeyCode; keyboard and mouse state is set by the start or by tests.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keys and mouse buttons held now, with the presses of the current frame. The host sets the
	/// state with SetKey/SetMouseButton; EngineLoop.Step calls EndFrame after each frame, so a key
	/// reads "down" in the first frame it is held.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static bool s_Reset;

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				if (s_Held.Add(key)) s_Down.Add(key);
			}
			else
			{
				s_Held.Remove(key);
			}
		}

		internal static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

		/// <summary>Turns this frame's presses into held keys.</summary>
		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Reset = false;
		}

		public static bool GetKey(KeyCode key) => !s_Reset && s_Held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => !s_Reset && s_Down.Contains(key);

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

		public static bool anyKey => !s_Reset && s_Held.Count > 0;
		public static bool anyKeyDown => !s_Reset && s_Down.Count > 0;

		/// <summary>No axis is simulated: every axis reads 0.</summary>
		public static float GetAxis(string axisName) => 0f;

		public static Vector2 mouseScrollDelta => Vector2.zero;

		/// <summary>Keys and buttons read as released for the rest of this frame.</summary>
		public static void ResetInputAxes()
		{
			s_Reset = true;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Quote = 39,
		Comma = 44,
		Minus = 45,
		Period = 46,
		Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Semicolon = 59,
		Equals = 61,
		LeftBracket = 91,
		Backslash = 92,
		RightBracket = 93,
		BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		CapsLock = 301,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}
}
