/*
 * Holds the global list of input handlers and ticks them. m_Update is the static entry point that
 * outside code calls, and it passes the delta time to every registered handler in the order they
 * were added. AddHandler registers a handler once and wires its OnCheat to one shared static
 * delegate, which re-raises it as the manager's own OnCheat, so listeners subscribe in one place
 * for all handlers. Static flags hold arcade mode and the double-tap window multipliers for other
 * code to read. Console commands print connected InControl devices and their controls, and toggle
 * arcade mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using InControl;
using CUDLR;

namespace Briralio
{
	public class InputManager : PersistentSingleton<InputManager>
	{

		#region Constants

		public const string ARCADE_P1 = "Arcade P1";
		public const string ARCADE_P2 = "Arcade P2";

		#endregion


		#region Fields

		/// <summary>
		/// Both multipliers are set only to 1 or 0 by the setters below, so each works as an on/off
		/// scale on its double-tap window.
		/// </summary>
		public static float doubleTapRollWindowMultiplier = 1f;
		public static float doubleTapSprintWindowMultiplier = 1f;

		private static bool isInArcade = false;

		private static List<InputHandler> inputHandlers = new List<InputHandler>();

		#endregion


		#region Events

		internal static event EventHandler OnCheat;
		/// <summary>
		/// One shared delegate instance, so the -= in RemoveHandler matches the += in AddHandler
		/// and really detaches the handler.
		/// </summary>
		private static EventHandler Handler_OnCheat = (sender, e) => { OnCheat.Fire(); };

		#endregion


		#region Properties

		public static int Count => inputHandlers.Count;
		public static bool IsInArcade => isInArcade;

		#endregion


		#region Methods

		protected override void AwakeSetup()
		{
			base.AwakeSetup();
		}

		protected override void Destroy()
		{
			// no clean up here for now...
		}

		/// <summary>
		/// Static entry point; the instance is created on first use if absent.
		/// </summary>
		public static void m_Update(float deltaTime)
		{
			instance.LocalUpdate(deltaTime);
		}

		private void LocalUpdate(float deltaTime)
		{
			for (int i = 0; i < inputHandlers.Count; i++)
				inputHandlers[i].m_Update(deltaTime);
		}

		public static void AddHandler(InputHandler handler)
		{
			// Duplicate adds are ignored, so a handler is ticked and subscribed once.
			if (inputHandlers.Contains(handler))
				return;

			inputHandlers.Add(handler);
			handler.OnCheat += Handler_OnCheat;
		}

		public static void RemoveHandler(InputHandler handler)
		{
			// Unsubscribes only if the handler was in the list; removing an unknown handler does
			// nothing.
			if (inputHandlers.Remove(handler))
				handler.OnCheat -= Handler_OnCheat;
		}

		private void CoinOpCheck()
		{
			if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
				HandleCoin();

			if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
				HandleCoin();
		}

		private void HandleCoin()
		{
		}

		[Command("print devices", "prints list of connected input devices", isCheat: true)]
		public static void PrintInputDevices()
		{
			string str = $"InControl.Input Devices: ({InControl.InputManager.Devices.Count})";
			foreach (var device in InControl.InputManager.Devices)
			{
				// Appends one multi-line entry per device; the <i> tags are italic markup in the
				// logged text.
				str += $"\n   •<i>{device.Name}</i> ({device.Meta})\n     Class=<i>{device.DeviceClass}</i>, Style=<i>{device.DeviceStyle}</i>\n     IsAttached=<i>{device.IsAttached}</i>, IsSupportedOnThisPlatform=<i>{device.IsSupportedOnThisPlatform}</i>\n     {device.GUID}";
			}
			CUDLR.Console.Log(str);
		}

		[Command("print device controls", "prints list of connected input device's controls", isCheat: true)]
		public static void PrintInputDeviceControls()
		{
			string str = $"InControl.Input Devices: ({InControl.InputManager.Devices.Count})";
			foreach (var device in InControl.InputManager.Devices)
			{
				str += $"\n   •<i>{device.Name}</i> ({device.Meta})";
				foreach (var ctrl in device.Controls)
				{
					// Handle is each control's identifier, listed under its device.
					str += $"\n      -<i>{ctrl.Handle}</i>";
				}
			}
			CUDLR.Console.Log(str);
		}

		[Command("arcade", "toggle arcade input use (I-PAC2)", isCheat: true)]
		public static void ToggleArcade()
		{
			// Flips the flag only; the logged note says players already added keep their current
			// setup.
			isInArcade = !isInArcade;
			CUDLR.Console.Log("Arcade mode = " + isInArcade + "\nNOTE: Only newly added players will be affected.");
		}

		public static void SetDoubleTapSprintWindow(bool value)
		{
			doubleTapSprintWindowMultiplier = value ? 1 : 0;
		}

		public static void SetDoubleTapRollWindow(bool value)
		{
			doubleTapRollWindowMultiplier = value ? 1 : 0;
		}

		public static void SetArcadeInput(bool value)
		{
			isInArcade = value;
		}

		#endregion

	}
}
