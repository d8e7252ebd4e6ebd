/*
 * Pins down the rules that settings, achievements and leaderboards rely on, each test in a fresh
 * Game. One test parses a hand-written INI, and others check the counter and clear achievements,
 * hidden entries, perk values, the score formula, the rule for getting onto a board, and a
 * game-complete score that is too low. Most tests tally or add data and then step a couple of
 * frames so the providers can react before the asserts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// The rules the settings, achievement and leaderboard jobs rest on.
	/// </summary>
	public class PersistenceRuleTests
	{
		[Fact]
		public void IniParsingSkipsWhatTheCodeSkipsAndFillsMissingKeysWithDefaults()
		{
			// The INI goes under Vanilla in a temp data folder that is passed to Game, so the boot
			// parses this file and writes it back.
			string dataPath = Directory.CreateTempSubdirectory("briralio-").FullName;
			string ini = Path.Combine(Directory.CreateDirectory(Path.Combine(dataPath, "Vanilla")).FullName, "Briralio!.ini");
			// The lines are: a comment, a key outside any section, an empty value, a value
			// containing a second '=', a line with no '=', and a blank line.
			File.WriteAllLines(ini, new[]
			{
				"; a comment", "Orphan = 5", "[System]", "TargetFramerate =", "VSyncCount = 2 = 9", "no equals here", "", "[Game]", "Music=0.25",
			});
			using (var game = new Game(dataPath))
			{
				string written = File.ReadAllText(ini);
				Assert.DoesNotContain("Orphan", written);
				Assert.DoesNotContain("no equals", written);
				Assert.Contains("TargetFramerate = 60", written);
				// Carriage returns are stripped so the check holds for either line ending. The
				// trailing newline proves that only "2" was kept from "2 = 9".
				Assert.Contains("VSyncCount = 2\n", written.Replace("\r", ""));
				Assert.Contains("Music = 0.25", written);
				Assert.Contains("FriendlyFire = 1", written);
				Assert.Contains("FixedTimestep = 0.02", written);
				// The parsed values are applied as well as written: VSync 2 from the file, and
				// frame rate 60 from the default that replaced the empty value.
				Assert.Equal(2, QualitySettings.vSyncCount);
				Assert.Equal(60, Application.targetFrameRate);
			}
		}

		[Fact]
		public void CounterAndCharacterClearAchievementsUnlockOnlyWhenTheirRuleHolds()
		{
			using (var game = new Game())
			{
				var records = ServiceLocator<RecordsProvider>.GetService();
				var achievements = ServiceLocator<AchievementProvider>.GetService();
				// 799 mouse kills leave KILL_MICE locked, and the one tally added below, the
				// 800th, unlocks it. A Cheeks clear does not unlock BALANCE_IS_KEY, while the Grey
				// clear added below does.
				records.TallyRecord(RecordType.MOUSE_KILLS, 799);
				records.TallyRecord(RecordType.CLASSIC_CLEARS_CHEEKS);
				game.Step(2);
				Assert.False(achievements.IsUnlocked(AchievementID.KILL_MICE));
				Assert.False(achievements.IsUnlocked(AchievementID.BALANCE_IS_KEY));

				records.TallyRecord(RecordType.MOUSE_KILLS);
				records.TallyRecord(RecordType.CLASSIC_CLEARS_GREY);
				game.Step(2);
				Assert.True(achievements.IsUnlocked(AchievementID.KILL_MICE));
				Assert.True(achievements.IsUnlocked(AchievementID.BALANCE_IS_KEY));
			}
		}

		[Fact]
		public void OnTheBoardNeedsARealLeaderboardEntryAndUnhidesRevengeanceClear()
		{
			using (var game = new Game())
			{
				var achievements = ServiceLocator<AchievementProvider>.GetService();
				Achievement revengeance = AchievementProvider.AchievementLookup[AchievementID.REVENGEANCE_CLEAR];
				// With no leaderboard entries, ON_THE_BOARD stays locked and REVENGEANCE_CLEAR
				// stays hidden.
				game.Step(2);
				Assert.False(achievements.IsUnlocked(AchievementID.ON_THE_BOARD));
				Assert.True(revengeance.ShouldHide);

				// One entry on the Onslaught board is enough to unlock ON_THE_BOARD. It unhides
				// REVENGEANCE_CLEAR but does not unlock it.
				ServiceLocator<LeaderboardProvider>.GetService().GetScores(GameMode.Onslaught).AttemptAddingRankable(new PlayerData("P1", 1, 0));
				game.Step(2);
				Assert.True(achievements.IsUnlocked(AchievementID.ON_THE_BOARD));
				Assert.False(revengeance.ShouldHide);
				Assert.False(achievements.IsUnlocked(AchievementID.REVENGEANCE_CLEAR));
			}
		}

		[Fact]
		public void PlusAndCounterAchievementsStayHiddenUntilClassicIsBeatenOrProgressIsMade()
		{
			using (var game = new Game())
			{
				Achievement plus = AchievementProvider.AchievementLookup[AchievementID.SIZE_MATTERS_PLUS];
				Achievement counter = AchievementProvider.AchievementLookup[AchievementID.KILL_FROSTYS];
				Assert.True(plus.ShouldHide);
				Assert.True(counter.ShouldHide);

				// ShouldHide is read straight after tallying, with no step, so it reflects the
				// current tallies whenever it is read.
				ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.REVENGEANCE_CLEARS);
				ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.FROSTY_KILLS);
				Assert.False(plus.ShouldHide);
				Assert.False(counter.ShouldHide);
			}
		}

		[Fact]
		public void PerkValueNeedsTheUnlockAndAchievementPerksOn()
		{
			using (var game = new Game())
			{
				var achievements = ServiceLocator<AchievementProvider>.GetService();
				// 99 extra lives give a perk value of 0, and the 100th gives 1. Setting the static
				// shouldUsePerks to false then zeroes the perk even though it is unlocked.
				ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.EXTRA_LIVES_COLLECTED, 99);
				game.Step(2);
				Assert.Equal(0, achievements.GetPerkValue(AchievementID.COLLECT_EXTRA_LIVES));

				ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.EXTRA_LIVES_COLLECTED);
				game.Step(2);
				Assert.Equal(1, achievements.GetPerkValue(AchievementID.COLLECT_EXTRA_LIVES));

				AchievementProvider.shouldUsePerks = false;
				Assert.Equal(0, achievements.GetPerkValue(AchievementID.COLLECT_EXTRA_LIVES));
			}
		}

		[Fact]
		public void ABoardTakesOnlyAScoreAboveItsLowestReplacingTheFirstLowestAndRanksDescending()
		{
			using (var game = new Game())
			{
				var scores = ServiceLocator<LeaderboardProvider>.GetService();
				// Pins the score formula at two points, one of them with a negative middle
				// argument.
				Assert.Equal(235, scores.GetScore(7, 1, 2));
				Assert.Equal(50, scores.GetScore(5, -3, 0));

				var board = new Leaderboard<PlayerData>();
				// The board holds a=5, b=3 and c=3. A new 3 only ties the lowest, so it is
				// refused. A 4 replaces b, the first of the two lowest, and ranking gives a, d, c.
				board.SetInfos(new[] { new PlayerData("a", 5, 0), new PlayerData("b", 3, 0), new PlayerData("c", 3, 0) });
				var tie = new PlayerData("tie", 3, 0);
				Assert.False(board.IsHighscore(tie));
				Assert.False(board.AttemptAddingRankable(tie));

				var better = new PlayerData("d", 4, 0);
				Assert.True(board.IsHighscore(better));
				Assert.True(board.AttemptAddingRankable(better));
				board.RankData();
				Assert.Equal(new[] { "a", "d", "c" }, board.GetAllInfo().Select(row => row.Name));
			}
		}

		[Fact]
		public void AtGameCompleteAScoreBelowTheWholeBoardIsNoHighscoreAndStaysOffIt()
		{
			// The game is not in a using block because Restart returns a new Game that replaces
			// it. The finally disposes whichever one is current.
			var game = new Game();
			try
			{
				// Ten rows at 100 points fill the Classic board, so P1's score of 1 kill cannot
				// get on.
				ServiceLocator<LeaderboardProvider>.GetService().GetScores(GameMode.Classic)
					.SetInfos(Enumerable.Range(0, 10).Select(i => new PlayerData("best" + i, 100, 0)).ToArray());
				PlayerInfo info = PersistenceTests.JoinPlayer(game, "P1", kills: 1, deaths: 0, stagesCleared: 0);
				EventManager.QueueGlobalEvent(new GameCompleteEvent(null, 0f));
				game.Step(2);
				Assert.False(info.stats.isHighscore);

				// After the restart the board is read back from disk: P1 is absent and best0 still
				// leads.
				game = game.Restart();
				PlayerData[] rows = ServiceLocator<LeaderboardProvider>.GetService().GetScores(GameMode.Classic).GetAllInfo();
				Assert.DoesNotContain(rows, row => row.Name == "P1");
				Assert.Equal("best0", rows[0].Name);
			}
			finally { game.Dispose(); }
		}
	}
}
