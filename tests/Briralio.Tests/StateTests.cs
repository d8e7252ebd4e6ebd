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

		[Theory]
		[InlineData(SceneID.ClassicStage1_1, GameMode.Classic, GameStateType.Game)]
		[InlineData(SceneID.ClassicStage1_1, GameMode.Demo, GameStateType.Demo)]
		[InlineData(SceneID.Title, GameMode.Classic, GameStateType.MenuScene)]
		public void ASceneChangeRunsTheTransitionThenTheSceneState(SceneID scene, GameMode mode, GameStateType expected)
		{
			using (var game = new Game())
			{
				GameManager.SetGameMode(mode);
				// Left from the pause state, as the pause menu's quit does: its exit must still run.
				EventManager.QueueGlobalEvent(new PauseEvent(null));
				EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(null, scene));
				game.Step(2);
				Assert.Equal(GameStateType.SceneTransition, GameManager.GameInstance.State);

				game.Step(300);
				Assert.Equal(scene, SceneManager.GetCurrentSceneID());
				Assert.Equal(expected, GameManager.GameInstance.State);
				Assert.Equal(1f, Time.timeScale);
			}
		}

		[Fact]
		public void TimescaleModsMultiplyUnlessPaused()
		{
			using (var game = new Game())
			{
				TimescaleProvider timescale = ServiceLocator<TimescaleProvider>.GetService();
				object slowMotion = new object(), special = new object();
				timescale.AddTimescaleMod(slowMotion, 0.5f);
				timescale.AddTimescaleMod(special, 0.5f);
				game.Step();
				Assert.Equal(0.25f, Time.timeScale);

				timescale.Pause(special);
				game.Step();
				Assert.Equal(0f, Time.timeScale);
			}
		}

		[Fact]
		public void TheLocatorHandsOutTheBaseProviderUntilOneIsProvided()
		{
			using (var game = new Game())
			{
				// Nothing provides the camera shake: the ini's setting lands in the base provider.
				Assert.True(ServiceLocator<CameraShakeProvider>.IsNullOrDefaultService());
				Assert.Equal(0.5f, ServiceLocator<CameraShakeProvider>.GetService().GetRumble01());

				object changedBy = null;
				System.EventHandler onChanged = (sender, e) => changedBy = sender;
				ServiceLocator<SFXProvider>.OnServiceChanged += onChanged;
				var provider = new SFXProvider_Standard();
				ServiceLocator<SFXProvider>.Provide(provider);
				ServiceLocator<SFXProvider>.OnServiceChanged -= onChanged;
				Assert.Same(provider, ServiceLocator<SFXProvider>.GetService());
				Assert.Same(provider, changedBy);
				Assert.False(ServiceLocator<SFXProvider>.IsNullOrDefaultService());
			}
		}
	}
}
