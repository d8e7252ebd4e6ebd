using System.Collections.Generic;
using Databases;
using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// The data the boot loads: a boot that logs no warning or error, the XML databases read back
	/// through the DataProvider, and the scene database that maps scenes to build indices.
	/// </summary>
	public class DataTests
	{
		[Fact]
		public void TheBootLoadsItsDataWithoutAWarningOrError()
		{
			ILogHandler engineHandler = Debug.unityLogger.logHandler;
			var handler = new RecordingLogHandler(engineHandler);
			Debug.unityLogger.logHandler = handler;
			try
			{
				using (var game = new Game())
				{
					game.Step(60);
				}
			}
			finally { Debug.unityLogger.logHandler = engineHandler; }
			Assert.Empty(handler.Problems);
		}

		[Fact]
		public void AnAttackSetResolvesItsAttacksThroughTheDataProvider()
		{
			using (var game = new Game())
			{
				AttackSetData set = ScriptableObject.CreateInstance<AttackSet>().m_AttackSetData;
				Assert.Equal("ATTACK_1", set._DatabaseIDSurrogate);
				Assert.Equal("ATTACK_1_B", set.Attacks[0].Entry.Attacks[0].Entry._DatabaseIDSurrogate);
				Assert.Equal("ATTACK_1_JUMP", ((AttackData)set.JumpAttack)._DatabaseIDSurrogate);

				// Every reference in the shipped attacks leads to an attack.
				var refs = new List<DatabaseEntryRef<AttackData>>();
				foreach (AttackSetData s in ServiceLocator<DataProvider>.GetService().GetEntries<AttackSetData>())
				{
					refs.AddRange(s.Attacks);
					refs.AddRange(new[] { s.JumpAttack, s.PowerAttack, s.LungeAttack, s.SlideAttack, s.GroundPoundAttack, s.HeftableHurl, s.SwiftKickAttack });
				}
				foreach (AttackData a in ServiceLocator<DataProvider>.GetService().GetEntries<AttackData>())
				{
					refs.AddRange(a.Attacks);
				}
				Assert.All(refs, r => Assert.True(r.Entry != null, r._DatabaseIDSurrogate + " resolves to no attack"));
			}
		}

		[Fact]
		public void TheSceneDatabaseMapsScenesToBuildIndices()
		{
			using (var game = new Game())
			{
				var scenes = Resources.Load<SceneDatabase>("Scenes");
				for (int i = 0; i < scenes.Count; i++)
				{
					Assert.Equal(i, SceneManager.GetStageIndex(scenes.GetKeyAt(i)));
				}
				Assert.Equal(SceneID.None, SceneManager.GetSceneID(scenes.Count));
			}
		}
	
		/// <summary>Hands every log on to the engine's handler and keeps the warnings, errors and exceptions.</summary>
		private sealed class RecordingLogHandler : ILogHandler
		{
			private readonly ILogHandler next;
			public readonly List<string> Problems = new List<string>();

			public RecordingLogHandler(ILogHandler next) { this.next = next; }

			public void LogFormat(LogType logType, Object context, string format, params object[] args)
			{
				if (logType != LogType.Log) { Problems.Add(logType + ": " + string.Format(format, args)); }
				next.LogFormat(logType, context, format, args);
			}

			public void LogException(System.Exception exception, Object context)
			{
				Problems.Add(exception.ToString());
				next.LogException(exception, context);
			}
		}
	}
}
