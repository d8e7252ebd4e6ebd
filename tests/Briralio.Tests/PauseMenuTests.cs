/*
 * Builds a pause menu by hand and drives a booted game through pausing, resuming and quitting.
 * BuildPauseMenu puts the menu on a root object and its screens and texts under one hidden panel,
 * then hands them to the menu's fields through Game.Set. The test loads a stage and toggles the
 * menu by event, checking the state, the time scale and the filled-in texts. It then resumes from
 * the help screen, pauses again and returns to the title.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// The pause menu, built as a gameplay scene's canvas would hold it.
	/// </summary>
	public class PauseMenuTests
	{

		/// <summary>
		/// The panel must be the root's first child, because the test finds it with GetChild(0). It
		/// starts inactive so the toggle is what shows it. The strings given to Game.Set are the
		/// names of the menu's fields.
		/// </summary>
		private static UIPauseMenu BuildPauseMenu()
		{
			var root = new GameObject("Pause Menu");
			UIPauseMenu menu = root.AddComponent<UIPauseMenu>();
			GameObject panel = Game.Child(root, "Panel");
			panel.SetActive(false);
			Game.Set(menu, "activateGO", panel);
			Game.Set(menu, "normalMenuGO", Game.Child(panel, "Normal"));
			Game.Set(menu, "quitConfirmGO", Game.Child(panel, "Quit"));
			Game.Set(menu, "helpGO", Game.Child(panel, "Help"));
			Game.Set(menu, "settingsGO", Game.Child(panel, "Settings"));
			Game.Set(menu, "continuesText", Game.Child(panel, "Continues").AddComponent<Text>());
			Game.Set(menu, "stageText", Game.Child(panel, "Stage").AddComponent<Text>());
			Game.Set(menu, "gameModeText", Game.Child(panel, "Game Mode").AddComponent<Text>());
			// Two player texts are given, but only P1's text is checked after the toggle.
			Game.Set(menu, "playerTexts", new[] { Game.Child(panel, "P1").AddComponent<Text>(), Game.Child(panel, "P2").AddComponent<Text>() });
			return menu;
		}

		[Fact]
		public void MenuTogglePausesTheGameResumeReturnsToItAndQuitGoesToTheTitle()
		{
			using (var game = new Game())
			{
				game.Run("scene ClassicStage1_1");
				game.Step(600);
				Assert.Equal(GameStateType.Game, GameManager.GameInstance.State);
				UIPauseMenu menu = BuildPauseMenu();
				GameObject panel = menu.transform.GetChild(0).gameObject;

				// The toggle goes through the global event queue, so the game is stepped before
				// the menu's reaction is checked.
				EventManager.QueueGlobalEvent(new MenuToggleEvent(this, 0f));
				game.Step(3);
				Assert.True(menu.enabled);
				Assert.True(panel.activeSelf);
				Assert.Equal(GameStateType.Pause, GameManager.GameInstance.State);
				Assert.Equal(0f, Time.timeScale);
				Assert.Equal("Continues x" + PlayerManager.Continues, panel.transform.Find("Continues").GetComponent<Text>().text);
				// With one local player, the P1 text is the bold name and a newline.
				Assert.Equal("<b>P1</b>\n", panel.transform.Find("P1").GetComponent<Text>().text);

				// Resuming straight from help must still put the Normal screen back and hide Help
				// for the next pause.
				menu.EnterHelp();
				menu.Resume();
				game.Step(3);
				Assert.False(panel.activeSelf);
				Assert.True(panel.transform.Find("Normal").gameObject.activeSelf);
				Assert.False(panel.transform.Find("Help").gameObject.activeSelf);
				Assert.Equal(GameStateType.Game, GameManager.GameInstance.State);
				Assert.Equal(1f, Time.timeScale);

				// Quitting from the menu resumes and goes back to the title.
				EventManager.QueueGlobalEvent(new MenuToggleEvent(this, 0f));
				game.Step(3);
				// Quitting while paused still leaves the time scale at 1 once the title scene is
				// reached.
				menu.ReturnToTitleScreen();
				game.Step(600);
				Assert.Equal(SceneID.Title, SceneManager.GetCurrentSceneID());
				Assert.Equal(GameStateType.MenuScene, GameManager.GameInstance.State);
				Assert.Equal(1f, Time.timeScale);
			}
		}
	}
}
