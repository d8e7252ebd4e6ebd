/*
 * Boots a Game and checks that it reaches the menu with achievements saved, and that disposing a
 * paused session restores Time.timeScale to 1.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	public class BootTests
	{
		[Fact]
		public void BootReachesTheFirstStateAndSavesAchievements()
		{
			using (var game = new Game())
			{
				Assert.Contains("Successfully initialized Briralio.GamePlatformController_Desktop", game.Output);
				Assert.Equal(GameStateType.MenuScene, GameManager.GameInstance.State);
				Assert.DoesNotContain("Exception", game.Output);
				Assert.True(File.Exists(game.SaveFile("Achievements.xml")));
			}
		}

		[Fact]
		public void QuitEndsTheSessionAndGivesTimeBack()
		{
			// The Game is disposed by hand rather than in a using block, so Time.timeScale can be
			// read after Dispose returns.
			var game = new Game();
			ServiceLocator<TimescaleProvider>.GetService().Pause(game);
			game.Step();
			Assert.Equal(0f, Time.timeScale);

			game.Dispose();
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
