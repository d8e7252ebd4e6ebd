using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// The desktop keys, read as a player's input handler reads them once the desktop device is
	/// assigned, and the cheat combo that unlocks the console.
	/// </summary>
	public class InputTests
	{
		[Fact]
		public void DesktopKeysRaiseTheirActions()
		{
			using (var game = new Game())
			{
				var fired = new List<string>();
				InputHandler_InControl handler = AddDesktopHandler(game);
				handler.OnAttack += (s, e) => fired.Add("Attack");
				handler.OnPowerAttack += (s, e) => fired.Add("PowerAttack");
				handler.OnLeft += (s, e) => fired.Add("Left");
				handler.OnPageLeft += (s, e) => fired.Add("PageLeft");

				// Keys held together raise the combo's action as well; a key bound to two actions raises both.
				var expected = new (KeyCode[] keys, string actions)[]
				{
					(new[] { KeyCode.J, KeyCode.K }, "Attack PowerAttack"),
					(new[] { KeyCode.A }, "PageLeft Left"),
				};
				foreach (var (keys, actions) in expected)
				{
					fired.Clear();
					game.Press(keys);
					Assert.Equal(keys[0] + ": " + actions, keys[0] + ": " + string.Join(" ", fired));
				}
			}
		}

		[Fact]
		public void TheCheatComboUnlocksTheConsoleKey()
		{
			GameInstance_Briralio.isConsoleAvailable = false;
			using (var game = new Game())
			{
				AddDesktopHandler(game);
				game.Press(KeyCode.BackQuote);
				Assert.Equal(GameStateType.MenuScene, GameManager.GameInstance.State);

				game.Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.F10);
				Assert.True(GameManager.GameInstance.IsConsoleAvailable);

				game.Press(KeyCode.BackQuote);
				Assert.Equal(GameStateType.Console, GameManager.GameInstance.State);
				Assert.True(Console.IsOpen);
			}
			GameInstance_Briralio.isConsoleAvailable = false;
		}

		[Fact]
		public void AConsoleLineIsDroppedWhenThePoolIsEmpty()
		{
			using (var game = new Game())
			{
				Console.ToggleConsole();
				game.Step();
				int size = Console.instance.GetComponentInChildren<TextPool>(true).PooledComponents.Count();
				for (int i = 0; i <= size; i++) { Console.instance.WriteLine("line " + i); }
				string[] shown = ConsoleUITests.ShownLines(Console.instance);
				Assert.Contains(shown, line => line.EndsWith("line 0"));
				Assert.DoesNotContain(shown, line => line.EndsWith("line " + size));
			}
		}

		/// <summary>A player's handler, as PlayerManager attaches the desktop device to it.</summary>
		private static InputHandler_InControl AddDesktopHandler(Game game)
		{
			var handler = new GameObject("Player").AddComponent<InputHandler_InControl>();
			handler.SetInputDevice(PlayerManager.DesktopInputDevice);
			// The press that joined waits out the join delay.
			game.Step(30);
			return handler;
		}

	}
}
