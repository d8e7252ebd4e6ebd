/*
 * Drives the debug keys and the rumble service through a booted game. The screenshot test switches
 * the process's current directory to a temp folder so Screenshots is created there. Its finally
 * restores that directory and clears the static console flag for later tests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	public class ServiceJobTests
	{
		[Fact]
		public void F12SavesAScreenshotAndF8F9PauseAndStepTimeOnlyWithTheConsoleAvailable()
		{
			string directory = Environment.CurrentDirectory;
			Environment.CurrentDirectory = Directory.CreateTempSubdirectory("briralio-shots-").FullName;
			try
			{
				using (var game = new Game())
				{
					game.Press(KeyCode.F12);
					Assert.Single(Directory.GetFiles("Screenshots", "Briralio v* *.png"));

					// Without the console available, F8 leaves time running.
					game.Press(KeyCode.F8);
					Assert.Equal(1f, Time.timeScale);

					GameInstance_Briralio.isConsoleAvailable = true;
					game.Press(KeyCode.F8);
					Assert.Equal(0f, Time.timeScale);
					// F9 runs one frame, then pauses again.
					Input.SetKey(KeyCode.F9, true);
					game.Step();
					Assert.Equal(1f, Time.timeScale);
					Input.SetKey(KeyCode.F9, false);
					game.Step();
					Assert.Equal(0f, Time.timeScale);
					game.Press(KeyCode.F8);
					Assert.Equal(1f, Time.timeScale);
				}
			}
			finally
			{
				GameInstance_Briralio.isConsoleAvailable = false;
				Environment.CurrentDirectory = directory;
			}
		}

		[Fact]
		public void ARumbleShakesThePadAtTheIniLevelThenFadesOut()
		{
			using (var game = new Game())
			{
				var pad = new InControl.InputDevice("pad");
				InControl.InputManager.AttachDevice(pad);

				// One frame after Rumble(0, 1f, 0.5f) the left motor reads between 0.4 and 0.5,
				// and 60 steps later it reads 0.
				ServiceLocator<RumbleProvider>.GetService().Rumble(0, 1f, 0.5f);
				game.Step();
				Assert.InRange(pad.LeftMotor, 0.4f, 0.5f);
				game.Step(60);
				Assert.Equal(0f, pad.LeftMotor);
			}
		}

	}
}
