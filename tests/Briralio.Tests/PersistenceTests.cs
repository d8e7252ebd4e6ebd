using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// Settings, saves, records, achievements and leaderboards: each job writes its files, and a second start reads
	/// them back through the providers GamePlatformController_Desktop sets up.
	/// </summary>
	public class PersistenceTests
	{
		[Fact]
		public void SettingsEditedInTheIniAreAppliedOnTheNextStart()
		{
			var game = new Game();
			try
			{
				string ini = Path.Combine(game.DataPath, "Vanilla", "Briralio!.ini");
				Assert.Contains("TargetFramerate = 60", File.ReadAllText(ini));
				Assert.Equal(60, Application.targetFrameRate);

				File.WriteAllText(ini, File.ReadAllText(ini)
					.Replace("TargetFramerate = 60", "TargetFramerate = 30")
					.Replace("FixedTimestep = 0.02", "FixedTimestep = 0.05")
					.Replace("AchievementPerks = 1", "AchievementPerks = 0"));
				game = game.Restart();

				Assert.Equal(30, Application.targetFrameRate);
				Assert.Equal(0.05f, Time.fixedDeltaTime);
				Assert.False(AchievementProvider.shouldUsePerks);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void RecordsTalliedAndSavedSurviveARestart()
		{
			var game = new Game();
			try
			{
				// A Classic clear is tallied by RecordsProvider; the save event writes Records.xml.
				EventManager.QueueGlobalEvent(new GameCompleteEvent(null, 0f));
				game.Step(2);
				EventManager.QueueGlobalEvent(new SaveGameEvent(null, 0f));
				game.Step(2);
				game = game.Restart();

				Assert.Contains("CLASSIC_CLEARS = 1", game.Run("print records"));

				// Saved again with overwrite off, the records go beside the first file under a numbered name.
				SerializationProvider serializer = ServiceLocator<SerializationProvider>.GetService();
				string folder = Path.GetDirectoryName(game.SaveFile("Records.xml"));
				List<RecordData> saved = serializer.DeserializeFromFile<List<RecordData>>("Records", folder);
				serializer.SerializeToFile(saved, "Records", folder, false);
				Assert.Equal(saved.Count, serializer.DeserializeFromFile<List<RecordData>>("Records[1]", folder).Count);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void AnUnlockedAchievementIsNotifiedSavedAndLoadedOnTheNextStart()
		{
			var game = new Game();
			try
			{
				ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.CLASSIC_CLEARS_GREY);
				game.Step(2);
				Assert.Contains("Unlocked!", game.Output);

				// The tally is not saved, so only Achievements.xml can bring the unlock back.
				game = game.Restart();
				Assert.Equal(0, ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CLASSIC_CLEARS_GREY));
				Assert.True(ServiceLocator<AchievementProvider>.GetService().IsUnlocked(AchievementID.BALANCE_IS_KEY));
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void RecordsAndAchievementsFoundOnlyInTheLegacyFolderAreMovedAndKept()
		{
			var game = new Game();
			try
			{
				var records = ServiceLocator<RecordsProvider>.GetService();
				records.TallyRecord(RecordType.CLASSIC_CLEARS_GREY);
				game.Step(2);
				// Only Achievements.xml may bring the unlock back, and only Records.xml the deaths.
				records.EraseData(RecordType.CLASSIC_CLEARS_GREY);
				records.TallyRecord(RecordType.DEATHS, 3);
				game.Run("save records");
				// Saves of older versions sit straight in the data folder.
				foreach (string name in new[] { "Records.xml", "Achievements.xml" })
				{
					File.Move(game.SaveFile(name), Path.Combine(game.DataPath, name));
				}

				// The first start moves them to the save folder, the second reads them there.
				game = game.Restart().Restart();
				Assert.Contains("DEATHS = 3", game.Run("print records"));
				Assert.True(ServiceLocator<AchievementProvider>.GetService().IsUnlocked(AchievementID.BALANCE_IS_KEY));
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void AScoreAtGameOverIsSavedToTheBoardLoadedOnTheNextStartAndCleared()
		{
			var game = new Game();
			try
			{
				PlayerInfo info = JoinPlayer(game, "P1", kills: 30, deaths: 2, stagesCleared: 1);
				game.Run("game over");
				Assert.True(info.stats.isHighscore);

				game = game.Restart();
				PlayerData top = ServiceLocator<LeaderboardProvider>.GetService().GetScores(GameMode.Classic).GetAllInfo()[0];
				Assert.Equal("P1", top.Name);
				Assert.Equal(200, top.Points);

				game.Run("clear leaderboards");
				game = game.Restart();
				Assert.DoesNotContain(ServiceLocator<LeaderboardProvider>.GetService().GetScores(GameMode.Classic).GetAllInfo(), row => row.Name == "P1");
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void RecordCommandsClearOneTypeOrAllAndABadNameThrows()
		{
			var game = new Game();
			try
			{
				var records = ServiceLocator<RecordsProvider>.GetService();
				records.TallyRecord(RecordType.KILLS, 5);
				records.TallyRecord(RecordType.DEATHS, 3);

				string printed = game.Run("clear record KILLS") + game.Run("print records");
				Assert.Contains("KILLS = 0", printed);
				Assert.Contains("DEATHS = 3", printed);
				Assert.Contains("'NOPE'", game.Run("clear record NOPE"));

				game.Run("save records");
				game.Run("clear records");
				game = game.Restart();
				Assert.DoesNotContain("DEATHS", game.Run("print records"));
			}
			finally { game.Dispose(); }
		}

		/// <summary>A player as PlayerManager would add one: a PlayerInfo in the PlayerProvider and a PlayerAddedEvent.</summary>
		internal static PlayerInfo JoinPlayer(Game game, string name, int kills, int deaths, int stagesCleared)
		{
			Player player = GameObject.CreateAsset(name).AddComponent<Player>();
			var info = new PlayerInfo(player, ServiceLocator<PlayerProvider>.GetService().LocalPlayerCount, null);
			info.UpdatePlayerName(name);
			ServiceLocator<PlayerProvider>.GetService().AddPlayer(info);
			EventManager.QueueGlobalEvent(new PlayerAddedEvent(null, info.id, player));
			game.Step(2);
			info.stats.kills = kills;
			info.stats.deaths = deaths;
			info.stats.stagesCleared = stagesCleared;
			return info;
		}
	}
}
