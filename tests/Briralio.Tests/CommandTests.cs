/*
 * Runs debug console commands against a booted Game and checks both the text each command returns
 * and the state it changes. Each test builds its own Game. The tests that need a stage first run
 * 'scene ClassicStage1_1' and step 120 frames, so the Game state is running before they use a
 * command.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>The debug console's commands, typed through CUDLR.Console.Run on a booted game.</summary>
	public class CommandTests
	{
		[Fact]
		public void TargetFpsIsClampedToBothEndsOfItsRange()
		{
			using (var game = new Game())
			{
				// 500 lies above the range and is clamped down to 120, and 3 lies below it and is
				// raised to 16; each clamped value is applied to Application.targetFrameRate.
				Assert.Contains("Game Manager: Target Framerate now 120.", game.Run("target fps 500"));
				Assert.Equal(120, Application.targetFrameRate);
				Assert.Contains("Game Manager: Target Framerate now 16.", game.Run("target fps 3"));
				Assert.Equal(16, Application.targetFrameRate);
				// With no number, the command only prints the usage it expects.
				Assert.Contains("expected : object print <Target FPS int>", game.Run("target fps"));
			}
		}

		[Fact]
		public void LanguageRejectsUnknownAndUnsupportedNames()
		{
			using (var game = new Game())
			{
				// A name that is no SystemLanguage fails to parse, while a real one the game lacks
				// is refused as unsupported; either way the language stays English.
				Assert.Contains("Game Manager: Klingon is not a valid SystemLanguage", game.Run("language Klingon"));
				Assert.Contains("French is not supported.", game.Run("language French"));
				Assert.Equal(SystemLanguage.English, GameManager.CurrentLanguage);
			}
		}

		[Fact]
		public void SceneCommandChangesSceneThroughTheLoadingScreen()
		{
			using (var game = new Game())
			{
				var events = new List<string>();
				EventManager.AddGlobalListener<SceneChangeBeginEvent>(e => events.Add("begin " + e.TargetSceneID));
				EventManager.AddGlobalListener<SceneChangeEndEvent>(e => events.Add("end " + e.TargetSceneIndex));

				// An unknown SceneID is refused before any scene change begins, so neither
				// listener records anything.
				Assert.Contains("Bogus is not a valid SceneID", game.Run("scene Bogus"));
				Assert.Empty(events);

				// A valid scene switches the state to SceneTransition at once; the 120 steps let
				// the change finish before the checks.
				game.Run("scene Title");
				Assert.Equal(GameStateType.SceneTransition, GameManager.GameInstance.State);
				game.Step(120);

				// The end event carries the build index rather than the SceneID, so the expected
				// value is looked up through SceneManager.
				int title = SceneManager.GetStageIndex(SceneID.Title);
				Assert.Equal(new[] { "begin Title", "end " + title }, events);
				Assert.Equal(GameStateType.MenuScene, GameManager.GameInstance.State);
				Assert.Equal(title, SceneManager.GetCurrentSceneIndex());
				Assert.False(SceneManager.IsLoading);
				Assert.Equal(1f, Time.timeScale);
			}
		}

		[Fact]
		public void GameOverSavesAndEntersGameOverOnlyInAStage()
		{
			using (var game = new Game())
			{
				game.Run("game over");
				Assert.Equal(GameStateType.MenuScene, GameManager.GameInstance.State);

				game.Run("scene ClassicStage1_1");
				game.Step(120);
				Assert.Equal(GameStateType.Game, GameManager.GameInstance.State);
				// Inside a stage, the same call enters GameOver and logs both the Records.xml save
				// and the stage duration.
				string output = game.Run("game over");
				Assert.Equal(GameStateType.GameOver, GameManager.GameInstance.State);
				Assert.Contains("Saving (List`1)<i>Records.xml</i>", output);
				Assert.Contains("🌰GAME OVER\nStage Duration = ", output.Replace("\r", ""));
			}
		}

		[Fact]
		public void PlayerCommandsPrintPlayersAndChangeContinues()
		{
			using (var game = new Game())
			{
				PlayerProvider players = ServiceLocator<PlayerProvider>.GetService();
				// Each command reports the new count; +1 then -1 brings it back to the starting
				// value of 6.
				Assert.Contains("Continues now 7", game.Run("continue+"));
				Assert.Contains("Continues now 6", game.Run("continue-"));
				Assert.Equal(6, players.Continues);

				players.CreatePlayerInfo(0, new InControl.InputDevice("pad"));
				Assert.Contains("PLAYER INFO: (1)\n  •ID = 0, Player = <color=red>NULL</color>\n   InputDevice = pad\n"
					+ "   Kills = 0, Deaths = 0, Stages Cleared = 0", game.Run("print players").Replace("\r", ""));
			}
		}

		[Fact]
		public void InputCommandsListDevicesAndToggleArcade()
		{
			using (var game = new Game())
			{
				var pad = new InControl.InputDevice("pad");
				InControl.InputManager.AttachDevice(pad);
				// The try/finally detaches the pad even when an assertion fails, so the pad does
				// not stay attached after the test.
				try
				{
					string devices = game.Run("print devices");
					Assert.Contains("InControl.Input Devices: (1)", devices);
					Assert.Contains("•<i>pad</i>", devices);
					Assert.Contains("-<i>Action1</i>", game.Run("print device controls"));
				}
				finally { InControl.InputManager.DetachDevice(pad); }

				// The arcade flag is read first, so the test holds for either starting value; two
				// toggles must bring the flag back to it.
				bool arcade = InputManager.IsInArcade;
				Assert.Contains("Arcade mode = " + !arcade + "\nNOTE: Only newly added players will be affected.", game.Run("arcade").Replace("\r", ""));
				Assert.Contains("Arcade mode = " + arcade, game.Run("arcade"));
				Assert.Equal(arcade, InputManager.IsInArcade);
			}
		}

		[Fact]
		public void PlayTrackRejectsAnUnknownTrack()
		{
			using (var game = new Game())
			{
				Assert.Contains("bogus is not a valid MusicType", game.Run("play track bogus"));
			}
		}

		[Fact]
		public void ToggleCommandsSwitchSoundMusicAndPopups()
		{
			using (var game = new Game())
			{
				// One sfx call and one music call take both volumes to 0; a second music call
				// brings music back to 10.
				game.Run("sfx");
				game.Run("music");
				Assert.Equal(0, ServiceLocator<SFXProvider>.GetService().GetVolumeLevel());
				Assert.Equal(0, ServiceLocator<MusicProvider>.GetService().GetVolumeLevel());
				game.Run("music");
				Assert.Equal(10, ServiceLocator<MusicProvider>.GetService().GetVolumeLevel());

				// The ini's default Popups = 0 leaves the base provider, which shows none.
				game.Run("popups");
				// After popups the provider is the standard one; after particlefx the particle
				// service is the null or default one.
				Assert.IsType<PopupProvider_Standard>(ServiceLocator<PopupProvider>.GetService());
				game.Run("particlefx");
				Assert.True(ServiceLocator<ParticleFXProvider>.IsNullOrDefaultService());
			}
		}

		[Fact]
		public void PrintSelectablesListsRegisteredSelectablesAndNeedsNone()
		{
			using (var game = new Game())
			{
				// As in a new process, before any Selectable has registered.
				typeof(MenuNavigationHandler).GetField("selectables", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				string none = game.Run("print selectables");
				Assert.Contains("Selectables:", none);
				Assert.DoesNotContain("Exception", none);

				new GameObject("Button").AddComponent<Selectable>();
				game.Step(1);
				Assert.Contains("Selectables:\nButton (Briralio.Selectable)", game.Run("print selectables").Replace("\r", ""));
			}
		}

		[Fact]
		public void EntityCommandsActOnTheEntityOfTheId()
		{
			using (var game = new Game())
			{
				game.Run("scene ClassicStage1_1");
				game.Step(120);
				Grunt grunt = UnityEngine.Object.Instantiate(Game.ActorPrefab<Grunt>("Grunt", "Enemy", 10));
				game.Step(3);

				Assert.Contains($"{grunt.m_ID}: <i>{grunt.name}</i>", game.Run("print entities"));
				Assert.Contains($"Set {grunt}'s hp to 5", game.Run($"entity hp {grunt.m_ID} 5"));
				Assert.Equal(5, grunt.Health);
				// entity lives only accepts a Player, and an unknown ID such as -1 is reported as
				// not found.
				Assert.Contains($"Entity at ID {grunt.m_ID} is not a Player!", game.Run($"entity lives {grunt.m_ID} 3"));
				Assert.Contains("Entity at ID -1 not found!", game.Run("entity hp -1 5"));

				game.Run("kill all");
				Assert.False(grunt.IsAlive);
			}
		}

	}
}
