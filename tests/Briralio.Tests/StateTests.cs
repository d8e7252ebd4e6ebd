using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// The game instance's state stack as the events move it, with the time scale and cursor that
	/// the states' enter and exit claim and release.
	/// </summary>
	public class StateTests
	{
		[Fact]
		public void PauseAndResumeEventsPushAndPopThePauseState()
		{
			using (var game = new Game())
			{
				EventManager.QueueGlobalEvent(new PauseEvent(null));
				game.Step(2);
				Assert.Equal(GameStateType.Pause, GameManager.GameInstance.State);
				Assert.Equal(0f, Time.timeScale);
				Assert.Equal(CursorLockMode.None, Cursor.lockState);

				// A second source keeps time stopped after the pause state gives its own back.
				object other = new object();
				ServiceLocator<TimescaleProvider>.GetService().Pause(other);
				EventManager.QueueGlobalEvent(new ResumeEvent(null));
				game.Step(2);
				Assert.Equal(GameStateType.MenuScene, GameManager.GameInstance.State);
				Assert.Equal(0f, Time.timeScale);
				Assert.NotEqual(CursorLockMode.None, Cursor.lockState);

				ServiceLocator<TimescaleProvider>.GetService().Resume(other);
				game.Step();
				Assert.Equal(1f, Time.timeScale);
			}
		}

		[Fact]
		public void ASceneChangeRunsTheTransitionThenTheSceneState()
		{
			using (var game = new Game())
			{
				// Left from the pause state, as the pause menu's quit does: its exit must still run.
				EventManager.QueueGlobalEvent(new PauseEvent(null));
				EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(null, SceneID.ClassicStage1_1));
				game.Step(2);
				Assert.Equal(GameStateType.SceneTransition, GameManager.GameInstance.State);

				game.Step(300);
				Assert.Equal(SceneID.ClassicStage1_1, SceneManager.GetCurrentSceneID());
				Assert.Equal(GameStateType.Game, GameManager.GameInstance.State);
				Assert.Equal(1f, Time.timeScale);
			}
		}
	}
}
