using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// The in-game debug console (the Console prefab booted by Scene Setup) and the on-screen notifications.
	/// </summary>
	public class ConsoleUITests
	{

		internal static string[] ShownLines(Console console)
		{
			return console.GetComponentInChildren<TextPool>(true).PooledComponents
				.Where(t => t.gameObject.activeSelf).Select(t => t.text).ToArray();
		}

		[Fact]
		public void BackQuoteOpensTheConsoleWhichPausesRunsSubmittedLinesAndCloses()
		{
			using (var game = new Game())
			{
				// The state the Cheat combo leaves (InputManager_OnCheat).
				GameInstance_Briralio.isConsoleAvailable = true;
				try
				{
					Console console = Singleton<Console>.instance;
					InputField field = console.GetComponentInChildren<InputField>(true);
					Assert.False(Console.IsOpen);

					game.Press(KeyCode.BackQuote);
					Assert.Equal(GameStateType.Console, GameManager.GameInstance.State);
					Assert.True(Console.IsOpen);
					Assert.True(console.ActivateGO.activeSelf);
					Assert.Equal(0f, Time.timeScale);
					Input.SetMouseButton(0, true);
					game.Step();
					Input.SetMouseButton(0, false);
					Assert.Equal(CursorLockMode.None, Cursor.lockState);

					// A submitted line runs, and what it logs is written into the text pool with the time.
					int continues = PlayerManager.Continues;
					field.text = "continue+";
					console.OnSubmit();
					game.Step();
					Assert.Equal(continues + 1, PlayerManager.Continues);
					Assert.Matches(@"^•<<i>.+</i>> Continues now " + (continues + 1) + "$", ShownLines(console).Last());

					// Backslash brings back the last command; Escape clears a typed line, then types "exit".
					field.text = string.Empty;
					game.Press(KeyCode.Backslash);
					Assert.Equal("continue+", field.text);
					game.Press(KeyCode.Escape);
					Assert.Equal(string.Empty, field.text);
					game.Press(KeyCode.Escape);
					Assert.Equal("exit", field.text);

					// Submitting "exit" closes the console and leaves its state; time runs again.
					console.OnSubmit();
					game.Step(2);
					Assert.False(Console.IsOpen);
					Assert.False(console.ActivateGO.activeSelf);
					Assert.Equal(GameStateType.MenuScene, GameManager.GameInstance.State);
					Assert.Equal(1f, Time.timeScale);

					// BackQuote opens it again, and BackQuote closes it.
					game.Press(KeyCode.BackQuote);
					Assert.True(Console.IsOpen);
					game.Press(KeyCode.BackQuote);
					Assert.False(Console.IsOpen);
					Assert.Equal(GameStateType.MenuScene, GameManager.GameInstance.State);
				}
				finally
				{
					GameInstance_Briralio.isConsoleAvailable = false;
				}
			}
		}

		[Fact]
		public void ANotificationShowsInTheFirstHudSlotThenHidesAfterItsTime()
		{
			using (var game = new Game())
			{
				Transform slot = Object.FindObjectOfType<HUDNotificationQueue>().transform.Find("Slot 1");
				Assert.False(slot.gameObject.activeSelf);

				game.Run("notify Hello");
				Assert.True(slot.gameObject.activeSelf);
				Assert.Equal("Hello", slot.Find("Title").GetComponent<Text>().text);

				// Five seconds on screen.
				game.Step(300);
				Assert.False(slot.gameObject.activeSelf);

				// A Classic clear is announced after its 8.5 second delay.
				EventManager.QueueGlobalEvent(new GameCompleteEvent(null, 0f));
				Assert.True(game.StepUntil(() => slot.Find("Title").GetComponent<Text>().text == "Classic Mode Completed!", 600));
			}
		}
	}
}
