// Stand-in for UnityEngine (the engine, absent here): Input and KeyCode; keyboard and mouse state is set only by tests.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keys and mouse buttons held now, with the presses of the current frame. Only the tests set
	/// the state, with SetKey/SetMouseButton (the start presses nothing); EngineLoop.Step calls
	/// EndFrame after each frame, so a key reads "down" in the first frame it is held.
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

	/// <summary>The keys the code and its key bindings name, with Unity's values; Mouse0 + n is mouse button n.</summary>
	public enum KeyCode
	{
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha1 = 49, Alpha2, Alpha5 = 53, Alpha6,
		Backslash = 92,
		BackQuote = 96,
		A = 97, C = 99, D, E, F, G, I = 105, J, K, L, P = 112, Q, R, S, V = 118, W, X, Z = 122,
		Delete = 127,
		Keypad1 = 257, Keypad2, Keypad4 = 260, Keypad5, Keypad6, Keypad8 = 264, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F8 = 289, F9, F10, F12 = 293,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
		Mouse0 = 323,
	}
}
