using System.Collections.Generic;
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
				handler.OnConfirm += (s, e) => fired.Add("Confirm");
				handler.OnCancel += (s, e) => fired.Add("Cancel");
				handler.OnAttack += (s, e) => fired.Add("Attack");
				handler.OnJump += (s, e) => fired.Add("Jump");
				handler.OnPowerAttack += (s, e) => fired.Add("PowerAttack");
				handler.OnAbility += (s, e) => fired.Add("Ability");
				handler.OnAlternateAction += (s, e) => fired.Add("AlternateAction");
				handler.OnSprint += (s, e) => fired.Add("Sprint");
				handler.OnUp += (s, e) => fired.Add("Up");
				handler.OnDown += (s, e) => fired.Add("Down");
				handler.OnLeft += (s, e) => fired.Add("Left");
				handler.OnRight += (s, e) => fired.Add("Right");
				handler.OnPageLeft += (s, e) => fired.Add("PageLeft");
				handler.OnPageRight += (s, e) => fired.Add("PageRight");

				var expected = new (KeyCode[] keys, string actions)[]
				{
					(new[] { KeyCode.Return }, "Confirm"),
					(new[] { KeyCode.Escape }, "Cancel"),
					(new[] { KeyCode.J }, "Attack"),
					(new[] { KeyCode.K }, "Jump"),
					(new[] { KeyCode.J, KeyCode.K }, "Attack PowerAttack"),
					(new[] { KeyCode.L }, "Ability"),
					(new[] { KeyCode.I }, "AlternateAction"),
					(new[] { KeyCode.RightShift }, "Sprint"),
					(new[] { KeyCode.W }, "Up"),
					(new[] { KeyCode.DownArrow }, "Down"),
					(new[] { KeyCode.A }, "PageLeft Left"),
					(new[] { KeyCode.E }, "PageRight"),
					(new[] { KeyCode.Keypad6 }, "Right"),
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
		public void ConsoleLinesComeFromThePoolUntilItRunsOut()
		{
			using (var game = new Game())
			{
				Console.ToggleConsole();
				game.Step();
				TextPool pool = Console.instance.GetComponentInChildren<TextPool>(true);
				int free = pool.AvailableComponents;
				Console.instance.WriteLine("first line");
				Assert.Equal(free - 1, pool.AvailableComponents);
				Assert.Contains(pool.PooledComponents, t => t.gameObject.activeSelf && t.text.EndsWith("first line"));

				for (int i = 0; i < free; i++) { Console.instance.WriteLine("line " + i); }
				Assert.Equal(0, pool.AvailableComponents);
				Assert.Null(pool.GetPooledComponent());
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
