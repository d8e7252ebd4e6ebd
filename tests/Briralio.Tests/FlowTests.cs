/*
 * Drives whole stage flows in a booted Game. Each test builds only the scene objects its flow
 * needs, then steps frames until an expected state, event or scene change arrives, mostly through
 * StepUntil with a frame limit. Record and SceneChangeEndEvent listeners collect what was
 * dispatched, in order, so each test can compare the whole sequence at the end.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// The game flow around battles and stages, in a booted game: the few objects a stage scene would hold (camera,
	/// battle areas with their waves, end-of-session HUDs, the player manager) are built inside each test.
	/// </summary>
	public class FlowTests
	{
		[Fact]
		public void BattleAreaSpawnsItsWavesOneAtATimeAndEnds()
		{
			using (var game = StartStage("ClassicStage1_1"))
			{
				// The listeners are registered before anything spawns, so that no event of the
				// area goes unrecorded.
				var events = Record<BattleAreaBeginEvent, BattleAreaEndEvent, QueryGoEvent>();
				SpawnCamera();
				// One grunt prefab feeds both waves, which differ only in their start positions,
				// x=1 and x=2.
				GameObject grunt = Game.ActorPrefab<Grunt>("Grunt", "Enemy", 3).gameObject;
				BattleArea area = SpawnArea<BattleArea>(Wave(grunt, new Vector2(1f, 0f)), Wave(grunt, new Vector2(2f, 0f)));

				// The camera is inside the area: the area queues, then begins.
				Assert.True(game.StepUntil(() => area.State == BattleAreaState.Active));
				// While the area runs, it is the only battle in the queue; the count returns to 0
				// once the area finishes.
				Assert.Equal(1, BattleManager.BattleQueueCount);

				// The second wave waits until the first is dead.
				Assert.True(game.StepUntil(() => Live<Grunt>().Length == 1));
				// 120 steps without a kill show that the second wave does not come early and that
				// only the begin event has fired so far.
				game.Step(120);
				Assert.Equal(new[] { "BattleAreaBeginEvent" }, events);
				Assert.Single(Live<Grunt>());
				game.Run("kill all");
				// Once the first grunt dies, a living grunt appears at x=2 (to three decimal
				// places), which marks it as the second wave's grunt rather than the first one
				// back.
				Assert.True(game.StepUntil(() => Array.Exists(Live<Grunt>(), g => g.IsAlive)));
				Assert.Equal(2f, Array.Find(Live<Grunt>(), g => g.IsAlive).Position.x, 3);
				Assert.Equal(BattleAreaState.Active, area.State);

				game.Step(120);
				game.Run("kill all");
				// With the second wave dead, the area finishes, and QueryGoEvent is raised between
				// the begin and end events.
				Assert.True(game.StepUntil(() => Live<Grunt>().Length == 0));
				Assert.Equal(BattleAreaState.Finished, area.State);
				Assert.Equal(new[] { "BattleAreaBeginEvent", "QueryGoEvent", "BattleAreaEndEvent" }, events);
				Assert.Equal(0, BattleManager.BattleQueueCount);
			}
		}

		[Fact]
		public void OnslaughtAreaCountsALoopForTheLivingRestartsItsWavesAndEndsWhenAllPlayersDie()
		{
			using (var game = StartStage("Onslaught"))
			{
				GameManager.SetGameMode(GameMode.Onslaught);
				var events = Record<OnslaughtLoopCompleteEvent, BattleAreaEndEvent, GameOverEvent>();
				PlayerProvider players = ServiceLocator<PlayerProvider>.GetService();
				// Two player infos with the null device let the player manager spawn two players.
				players.CreatePlayerInfo(0, InControl.InputDevice.Null);
				players.CreatePlayerInfo(1, InControl.InputDevice.Null);
				SpawnPlayerManager();
				SpawnCamera();
				GameObject grunt = Game.ActorPrefab<Grunt>("Grunt", "Enemy", 3).gameObject;
				Assert.True(game.StepUntil(() => Live<Player>().Length == 2));
				game.Step(2);
				Player first = players.Players[0].m_Player, second = players.Players[1].m_Player;
				// The second player dies to a Cheat hit of int.MaxValue, so only the first is
				// alive when the loop ends, which gives stagesCleared values of 1 and 0.
				second.Hit(new DamageInfo(null, second, int.MaxValue, DamageType.Cheat));

				BattleArea_Onslaught area = SpawnArea<BattleArea_Onslaught>(Wave(grunt, new Vector2(1f, 0f)));
				Assert.True(game.StepUntil(() => Live<Grunt>().Length == 1));
				Grunt spawned = Live<Grunt>()[0];
				game.Step(120);
				game.Run("kill all");
				// Clearing the area's only wave ends a loop rather than the area.
				Assert.True(game.StepUntil(() => events.Count > 0));
				Assert.Equal(new[] { "OnslaughtLoopCompleteEvent" }, events);
				Assert.Equal(new[] { 1, 0 }, players.Players.ConvertAll(info => info.stats.stagesCleared));

				// The same grunt comes back for the next loop; the area never finishes.
				Assert.True(game.StepUntil(() => spawned.IsAlive));
				Assert.Single(Live<Grunt>());
				Assert.Equal(BattleAreaState.Active, area.State);

				// Killing the last living player ends the session, so GameOverEvent follows the
				// loop event.
				first.Hit(new DamageInfo(null, first, int.MaxValue, DamageType.Cheat));
				Assert.True(game.StepUntil(() => events.Count > 1));
				Assert.Equal(new[] { "OnslaughtLoopCompleteEvent", "GameOverEvent" }, events);
			}
		}

		/// <summary>
		/// A normal stage leads to the next stage; the last Classic stage completes the game and
		/// goes to the score tally, with GameCompleteEvent raised between the stage clear and the
		/// save.
		/// </summary>
		[Theory]
		[InlineData("ClassicStage1_1", "ClassicStage1_2", false)]
		[InlineData("ClassicStage4_2", "ScoreTally", true)]
		public void StageClearPushesCalendarThenLoadsTheNextScene(string stage, string next, bool gameComplete)
		{
			using (var game = StartStage(stage))
			{
				var events = Record<StageCompleteEvent, GameCompleteEvent, SaveGameEvent>();
				var ends = new List<int>();
				EventManager.AddGlobalListener<SceneChangeEndEvent>(e => ends.Add(e.TargetSceneIndex));
				SpawnCamera();
				HUDCalendar calendar = SpawnCalendar(out Text seasonText);
				// The HUD gets an empty uiGraphics array, so it needs no built graphics.
				Spawn<HUDStageClear>("HUD Stage Clear", h => Game.Set(h, "uiGraphics", new Graphic[0]));
				// This is a final area with no waves; the test expects it alone to bring on the
				// Calendar state.
				SpawnArea<BattleArea_Final>();

				Assert.True(game.StepUntil(() => GameManager.GameInstance.State == GameStateType.Calendar));
				Assert.True(game.StepUntil(() => calendar.enabled));
				// The calendar shows the next stage, Spring 1-2, or shows Victory! once the game
				// is complete.
				Assert.True(game.StepUntil(() => seasonText.text == (gameComplete ? "Victory!" : "Spring\n1-2")));

				// Up to 60 * 20 frames are allowed for the calendar to end and the next scene
				// change to complete.
				Assert.True(game.StepUntil(() => ends.Count > 0, 60 * 20));
				Assert.Equal(new[] { SceneManager.GetStageIndex((SceneID)Enum.Parse(typeof(SceneID), next)) }, ends);
				Assert.Equal(gameComplete
					? new[] { "StageCompleteEvent", "GameCompleteEvent", "SaveGameEvent" }
					: new[] { "StageCompleteEvent", "SaveGameEvent" }, events);
				game.Step(2);
				// After the game is completed, the score tally runs as a menu scene; a next stage
				// runs the Game state again.
				Assert.Equal(gameComplete ? GameStateType.MenuScene : GameStateType.Game, GameManager.GameInstance.State);
			}
		}

		[Fact]
		public void GameOverPushesGameOverThenChangesToTheScoreTally()
		{
			using (var game = StartStage("ClassicStage1_1"))
			{
				var ends = new List<int>();
				EventManager.AddGlobalListener<SceneChangeEndEvent>(e => ends.Add(e.TargetSceneIndex));
				Spawn<HUDGameOver>("HUD Game Over", h => Game.Set(h, "uiGraphics", new Graphic[0]));

				// The console command enters GameOver at once, and within 600 frames the scene
				// changes to the score tally.
				game.Run("game over");
				Assert.Equal(GameStateType.GameOver, GameManager.GameInstance.State);
				Assert.True(game.StepUntil(() => ends.Count > 0, 60 * 10));
				Assert.Equal(new[] { SceneManager.GetStageIndex(SceneID.ScoreTally) }, ends);
			}
		}

		[Fact]
		public void DuelWithOnePlayerIsOverAtOnceAndReturnsToTheTitle()
		{
			using (var game = StartStage("Duel"))
			{
				// With one player info, a duel has no opponent, and the test expects GameOver
				// within 10 frames of the player manager starting.
				GameManager.SetGameMode(GameMode.Duel);
				var ends = new List<int>();
				EventManager.AddGlobalListener<SceneChangeEndEvent>(e => ends.Add(e.TargetSceneIndex));
				Spawn<HUDGameOver>("HUD Game Over", h => Game.Set(h, "uiGraphics", new Graphic[0]));
				ServiceLocator<PlayerProvider>.GetService().CreatePlayerInfo(0, InControl.InputDevice.Null);
				SpawnPlayerManager();

				Assert.True(game.StepUntil(() => GameManager.GameInstance.State == GameStateType.GameOver, 10));
				Assert.True(game.StepUntil(() => ends.Count > 0, 60 * 10));
				Assert.Equal(new[] { SceneManager.GetStageIndex(SceneID.Title) }, ends);
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void DemoReturnsToTheTitleAfterThirtySecondsOrOnAKeyPress(bool pressKey)
		{
			using (var game = new Game())
			{
				// Demo mode is set before the stage is entered, so the stage runs the Demo state
				// rather than Game.
				GameManager.SetGameMode(GameMode.Demo);
				game.EnterScene("ClassicStage1_1");
				Assert.True(game.StepUntil(() => GameManager.GameInstance.State == GameStateType.Demo));
				var queries = new List<SceneID>();
				EventManager.AddGlobalListener<QuerySceneChangeEvent>(e => queries.Add(e.TargetSceneID));
				var ends = new List<int>();
				EventManager.AddGlobalListener<SceneChangeEndEvent>(e => ends.Add(e.TargetSceneIndex));

				// Twenty seconds in, no scene change has been asked for; then either a key press
				// or eleven more seconds, past thirty in all, must ask for the title.
				game.Step(60 * 20);
				Assert.Empty(queries);
				if (pressKey)
				{
					Input.SetKey(KeyCode.Space, true);
					game.Step(1);
					Input.SetKey(KeyCode.Space, false);
				}
				else
				{
					game.Step(60 * 11);
				}
				Assert.True(game.StepUntil(() => ends.Count > 0, 60 * 5));
				Assert.Equal(SceneID.Title, queries[0]);
				Assert.Equal(new[] { SceneManager.GetStageIndex(SceneID.Title) }, ends);
				game.Step(2);
				Assert.Equal(GameStateType.MenuScene, GameManager.GameInstance.State);
			}
		}

		/// <summary>Boots and changes to a stage, as the program does; the Game state then runs.</summary>
		private static Game StartStage(string stage)
		{
			var game = new Game();
			game.EnterScene(stage);
			Assert.True(game.StepUntil(() => GameManager.GameInstance.State == GameStateType.Game));
			return game;
		}

		private static T[] Live<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

		/// <summary>The names of the events of these types, in the order they were dispatched.</summary>
		private static List<string> Record<A, B, C>() where A : GameEvent where B : GameEvent where C : GameEvent
		{
			// The list fills as events arrive after it is returned; the listeners stay registered
			// for the rest of the test.
			var names = new List<string>();
			EventManager.AddGlobalListener<A>(e => names.Add(typeof(A).Name));
			EventManager.AddGlobalListener<B>(e => names.Add(typeof(B).Name));
			EventManager.AddGlobalListener<C>(e => names.Add(typeof(C).Name));
			return names;
		}

		/// <summary>The scene's game camera, with the body and the collider that enter battle areas.</summary>
		private static void SpawnCamera()
		{
			var go = new GameObject("Main Camera") { tag = "MainCamera" };
			go.AddComponent<Camera>();
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<GameCamera>();
		}

		private static BattleWaveData Wave(GameObject actor, Vector2 startPos)
		{
			BattleWaveData wave = ScriptableObject.CreateInstance<BattleWaveData>();
			// Each wave holds a single spawn of the actor at startPos, entering by Appear.
			var spawn = new SpawnInfo { actor = actor.GetComponent<Actor>(), startPos = startPos, enterType = EnterStageType.Appear };
			Game.Set(wave, "spawns", new[] { spawn });
			return wave;
		}

		private static T SpawnArea<T>(params BattleWaveData[] waves) where T : BattleArea
		{
			return Spawn<T>("Battle Area", area =>
			{
				// An 8 by 4 trigger that the camera's collider enters; the waves go into the
				// area's battleWaves field.
				BoxCollider2D collider = area.gameObject.AddComponent<BoxCollider2D>();
				collider.size = new Vector2(8f, 4f);
				collider.isTrigger = true;
				Game.Set(area, "battleWaves", waves);
			}, typeof(BoxCollider2D));
		}

		private static HUDCalendar SpawnCalendar(out Text seasonText)
		{
			GameObject prefab = GameObject.CreateAsset("HUD Calendar");
			Text season = Child<Text>(prefab, "Season"), stage = Child<Text>(prefab, "Stage");
			Image image = Child<Image>(prefab, "Image");
			HUDCalendar calendar = prefab.AddComponent<HUDCalendar>();
			Game.Set(calendar, "seasonText", season);
			Game.Set(calendar, "stageText", stage);
			Game.Set(calendar, "seasonImage", image);
			HUDCalendar live = UnityEngine.Object.Instantiate(calendar);
			// The text is read from the live copy, since the prefab's own Text is a separate
			// object.
			seasonText = live.transform.Find("Season").GetComponent<Text>();
			return live;
		}

		private static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject child = GameObject.CreateAsset(name);
			child.transform.SetParent(parent.transform, false);
			return child.AddComponent<T>();
		}

		private static void SpawnPlayerManager()
		{
			Spawn<PlayerManager>("Player Manager", manager =>
			{
				// Both prefabs are built with the Enemy tag and retagged Player here, and each
				// gets an input handler.
				GameObject grey = Game.ActorPrefab<Player>("Grey", "Enemy", 3).gameObject, cheeks = Game.ActorPrefab<Player>("Cheeks", "Enemy", 3).gameObject;
				foreach (GameObject player in new[] { grey, cheeks })
				{
					player.tag = "Player";
					player.AddComponent<InputHandler_InControl>();
				}
				Game.Set(manager, "playerPrefab", new[] { grey.GetComponent<Player>(), cheeks.GetComponent<Player>() });
			});
		}

		/// <summary>A prefab as a scene would hold it, set up before its live instance wakes.</summary>
		private static T Spawn<T>(string name, Action<T> setup, params Type[] before) where T : Component
		{
			GameObject prefab = GameObject.CreateAsset(name);
			foreach (Type type in before) { prefab.AddComponent(type); }
			T component = prefab.AddComponent<T>();
			setup(component);
			return UnityEngine.Object.Instantiate(component);
		}

	}
}
