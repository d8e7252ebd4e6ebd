using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>The splash screen and the HUD toggles, built as a scene would hold them inside a booted game.</summary>
	public class HudTests
	{
		[Fact]
		public void SplashTypesTheStudioNameALetterAFrameThenAsksForTitleAndAKeyCutsTheWaitsShort()
		{
			using (var game = new Game())
			{
				var scenes = new List<SceneID>();
				EventManager.EventDelegate<QuerySceneChangeEvent> listen = e => scenes.Add(e.TargetSceneID);
				EventManager.AddGlobalListener(listen);
				try
				{
					Text text = BuildSplash(out Image image);
					var frames = new List<string>();
					Assert.True(game.StepUntil(() => { frames.Add(text.text); return scenes.Count > 0; }));
					string name = frames[frames.Count - 1];
					int first = frames.FindIndex(s => s.Length > 0);
					Assert.EndsWith("Studios", name);
					Assert.True(first >= 90, "typing starts after the initial delay");
					for (int i = 1; i <= name.Length; i++)
						Assert.Equal(name.Substring(0, i), frames[first + i - 1]);
					// The fade (2 s), the audio delay and the query's own dispatch delay (1.5 s each) follow the last letter.
					Assert.True(frames.Count - first - name.Length > 280);
					Assert.True(image.color.a >= 1f);
					Assert.Equal(new[] { SceneID.Title }, scenes);

					Assert.True(game.StepUntil(() => SceneManager.GetCurrentSceneID() == SceneID.Title && !SceneManager.IsLoading));
					scenes.Clear();
					text = BuildSplash(out _);
					game.Step(2);
					// A key during the initial delay skips it and lays the whole name down at once.
					Tap(game);
					Assert.Equal(name, text.text);
					game.Step(1);
					Tap(game);
					// A key during the fade ends it and the audio delay: only the dispatch delay is left.
					Assert.True(game.StepUntil(() => scenes.Count > 0, 100));
					Assert.Equal(new[] { SceneID.Title }, scenes);
				}
				finally
				{
					EventManager.RemoveGlobalListener(listen);
				}
			}
		}

		/// <summary>Holds a key for one frame.</summary>
		private static void Tap(Game game)
		{
			Input.SetKey(KeyCode.Space, true);
			game.Step(1);
			Input.SetKey(KeyCode.Space, false);
		}

		/// <summary>The splash canvas: the studio animator, the fading image and the typed text.</summary>
		private static Text BuildSplash(out Image image)
		{
			var root = new GameObject("Splash");
			root.SetActive(false);
			var splash = root.AddComponent<UISplashScreen>();
			var text = new GameObject("Text").AddComponent<Text>();
			text.transform.SetParent(root.transform, false);
			image = root.AddComponent<Image>();
			Game.Set(splash, "nbrosAnimator", root.AddComponent<Animator>());
			Game.Set(splash, "splashImage", image);
			Game.Set(splash, "text", text);
			root.SetActive(true);
			return text;
		}

		[Fact]
		public void FpsAndTimerCommandsShowAndHideTheirHuds()
		{
			using (var game = new Game())
			{
				var root = new GameObject("HUD");
				root.SetActive(false);
				var fps = root.AddComponent<HUDFps>();
				fps.averageFPSText = new GameObject("Average").AddComponent<Text>();
				Game.Set(fps, "coloring", System.Array.CreateInstance(typeof(HUDFps).GetNestedType("FPSColor", System.Reflection.BindingFlags.NonPublic), 0));
				var timer = root.AddComponent<HUDTimeSinceLevelLoad>();
				Text timerText = new GameObject("Timer").AddComponent<Text>();
				Game.Set(timer, "text", timerText);
				root.SetActive(true);
				game.Step(2);
				// Both start off outside the editor and debug builds.
				Assert.False(fps.enabled);
				Assert.False(timer.enabled);

				Assert.Contains("<color=green>FPS UI now ON</color>", game.Run("fps"));
				Assert.True(fps.enabled && fps.averageFPSText.enabled);
				game.Step(60, 0.02f);
				Assert.Equal("50", fps.averageFPSText.text);
				Assert.Contains("<color=green>FPS UI now OFF</color>", game.Run("fps"));
				Assert.False(fps.enabled || fps.averageFPSText.enabled);

				// Stepped to 2 min 5.5 s into the level.
				game.Step((int)((125.5f - Time.timeSinceLevelLoad) * 4f), 0.25f);
				Assert.Contains("<color=green>Level timer HUD now ON</color>", game.Run("timer"));
				Assert.True(timer.enabled && timerText.enabled);
				Assert.Equal("02:05", timerText.text);
				Assert.Contains("<color=green>Level timer HUD now OFF</color>", game.Run("timer"));
				Assert.False(timer.enabled || timerText.enabled);
				Assert.Contains("now ON", game.Run("timer"));
				Assert.True(timerText.enabled);
			}
		}
	}
}
