/*
 * Shows a paged records screen: four leaderboard pages, a stats page and an achievements page, all
 * drawn into one shared pool of UIRecordTally rows. The parameterless UpdateDisplay picks a data
 * source for currentPanel and hands it to a typed overload. Each overload writes one row per
 * entry, hides leftover rows, and is followed by a refresh of the page counter. NextPanel and
 * PreviousPanel, reached from outside or through a global MenuPageFlipEvent, step currentPanel
 * with wraparound. They skip the ClassicPlus and Revengeance pages while those are locked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
	public class UIRecords : MonoBehaviour
	{
		[SerializeField]
		private Text titleText = null;
		[SerializeField]
		private Transform recordTallyParent = null;

		[Space]
		[SerializeField]
		private UIRecordTally recordTallyPrefab = null;
		/// <summary>
		/// Row pool shared by every page. It grows on demand and is never shrunk, so surplus rows
		/// are hidden rather than destroyed.
		/// </summary>
		private List<UIRecordTally> recordTallyInstances = new List<UIRecordTally>();

		[Space]
		[SerializeField]
		private Transform pageDisplayParent = null;
		[SerializeField]
		private HUDPageDisplay pageDisplayPrefab = null;
		private HUDPageDisplay pageDisplayInstance = null;

		[SerializeField]
		private GameObject leftArrowGO = null;
		[SerializeField]
		private GameObject rightArrowGO = null;

		[Header("Icon Database")]
		[SerializeField]
		private SpriteTypeDictionaryDatabase spriteDatabase = null;

		/// <summary>
		/// Page shown now, stored as a ScorePage but stepped and wrapped as a plain int.
		/// </summary>
		private ScorePage currentPanel = ScorePage.ClassicLeaderboard;
		private int enumLength = 0;

		/// <summary>
		/// Maps a leaderboard entry's SpriteID string to the icon drawn on its row.
		/// </summary>
		static readonly Dictionary<string, SpriteType> spriteTypeLookup = new Dictionary<string, SpriteType>()
		{
			{ "Grey", SpriteType.Grey },
			{ "Cheeks", SpriteType.Cheeks },
			{ "Red", SpriteType.Red },
			{ "Chuckles", SpriteType.Chuckles },
		};

		/// <summary>
		/// Icon for each stats record; several record types share the same icon.
		/// </summary>
		static readonly Dictionary<RecordType, SpriteType> recordSpriteTypeLookup = new Dictionary<RecordType, SpriteType>()
		{
			{ RecordType.CLASSIC_CLEARS, SpriteType.ClassicCleared },
			{ RecordType.ClassicGoldenWin, SpriteType.ClassicCleared },
			{ RecordType.CLASSIC_PLUS_CLEARS, SpriteType.ClassicPlusCleared },
			{ RecordType.CLASSIC_CLEARS_GREY, SpriteType.Grey },
			{ RecordType.CLASSIC_CLEARS_CHEEKS, SpriteType.Cheeks },
			{ RecordType.ChucklesClassicWins, SpriteType.Chuckles },
			{ RecordType.CLASSIC_CLEARS_RED, SpriteType.Red },
			{ RecordType.GreyClassicPlusWins, SpriteType.Grey },
			{ RecordType.CheeksClassicPlusWins, SpriteType.Cheeks },
			{ RecordType.ChucklesClassicPlusWins, SpriteType.Chuckles },
			{ RecordType.RedClassicPlusWins, SpriteType.Red },
			{ RecordType.CLASSIC_PLUS_CLEARS_GREY, SpriteType.ClassicPlusClears_Grey },
			{ RecordType.CLASSIC_PLUS_CLEARS_CHEEKS, SpriteType.ClassicPlusClears_Cheeks },
			{ RecordType.CLASSIC_PLUS_CLEARS_RED, SpriteType.ClassicPlusClears_Red },
			{ RecordType.ChucklesClassicPlusClears, SpriteType.ClassicPlusClears_Chuckles },
			{ RecordType.REVENGEANCE_CLEARS, SpriteType.VengeanceIsMine },
			{ RecordType.REVENGEANCE_CLEARS_GREY, SpriteType.Grey },
			{ RecordType.REVENGEANCE_CLEARS_CHEEKS, SpriteType.Cheeks },
			{ RecordType.REVENGEANCE_CLEARS_RED, SpriteType.Red },
			{ RecordType.ACORNS_COLLECTED, SpriteType.Acorn },
			{ RecordType.CHERRIES_COLLECTED, SpriteType.Cherry },
			{RecordType.SPECIAL_FUNGI_COLLECTED, SpriteType.SpecialFungi },
			{ RecordType.CONFUSION_FUNGI_COLLECTED, SpriteType.ConfusionFungi },
			{ RecordType.EXTRA_LIVES_COLLECTED, SpriteType.ExtraLife },
			{ RecordType.KILLS, SpriteType.Kills },
			{ RecordType.DEATHS, SpriteType.Deaths },
			{ RecordType.SPECIALS_USED, SpriteType.SpecialsUsed },
			{ RecordType.MOUSE_KILLS, SpriteType.Mouse },
			{ RecordType.CLUB_RAT_KILLS, SpriteType.ClubRat },
			{ RecordType.SPEAR_RAT_KILLS, SpriteType.SpearRat },
			{ RecordType.BEAVER_KILLS, SpriteType.Beaver },
			{ RecordType.MOLE_KILLS, SpriteType.Mole },
			{ RecordType.RACCOON_KILLS, SpriteType.Raccoon },
			{ RecordType.PORCUPINE_KILLS, SpriteType.Porcupine },
			{ RecordType.FROSTY_KILLS, SpriteType.Frosty },
			{ RecordType.RED_SQUIRREL_KILLS, SpriteType.RedSquirrel },
			{ RecordType.GRAY_SQUIRREL_KILLS, SpriteType.GraySquirrel },
		};

		/// <summary>
		/// Game mode whose scores LeaderboardProvider.GetScores returns for each leaderboard page.
		/// </summary>
		static readonly Dictionary<ScorePage, GameMode> modes = new Dictionary<ScorePage, GameMode>()
		{
			{ScorePage.ClassicLeaderboard, GameMode.Classic },
			{ScorePage.ClassicPlusLeaderboard, GameMode.ClassicPlus },
			{ScorePage.RevengeanceLeaderboard, GameMode.Revengeance },
			{ScorePage.OnslaughtLeaderboard, GameMode.Onslaught },
		};

		private void Awake()
		{
			// Counted once here so EnumLengthMinusRecords is ready before Start or any page flip
			// uses it.
			enumLength = System.Enum.GetNames(typeof(ScorePage)).Length;
		}

		private void Start()
		{
			// Created in Start, but OnEnable runs before Start on first activation, which is why
			// UpdatePageDisplay checks for null.
			pageDisplayInstance = Instantiate(pageDisplayPrefab, pageDisplayParent);

			SubscribeLifetimeEvents(true);
			UpdateDisplay();
		}

		private void OnDestroy()
		{
			// Unsubscribes so the global event manager stops calling into a destroyed component.
			SubscribeLifetimeEvents(false);
		}

		private void SubscribeLifetimeEvents(bool value)
		{
			if (value)
			{
				EventManager.AddGlobalListener<MenuPageFlipEvent>(HandlePageFlipEvent);
			}
			else
			{
				EventManager.RemoveGlobalListener<MenuPageFlipEvent>(HandlePageFlipEvent);
			}
		}

		private void OnEnable()
		{
			UpdateDisplay();
		}

		private void Update()
		{
			// Eases the arrows back to normal size after Animate enlarges them to 1.2. Unscaled
			// time keeps this working while timeScale is zero.
			leftArrowGO.transform.localScale = Vector3.Lerp(leftArrowGO.transform.localScale, Vector3.one, 10f * Time.unscaledDeltaTime);
			rightArrowGO.transform.localScale = Vector3.Lerp(rightArrowGO.transform.localScale, Vector3.one, 10f * Time.unscaledDeltaTime);
		}

		private void UpdateDisplay()
		{
			titleText.SetLocalizedText(currentPanel.ToString());

			switch (currentPanel)
			{
				case ScorePage.ClassicLeaderboard:
				case ScorePage.ClassicPlusLeaderboard:
				case ScorePage.RevengeanceLeaderboard:
				case ScorePage.OnslaughtLeaderboard:
					LeaderboardProvider leaderboards = ServiceLocator<LeaderboardProvider>.GetService();
					// A missing leaderboard is drawn as an empty array, so every row is hidden
					// instead of old rows staying visible.
					Leaderboard<PlayerData> leaderboard = leaderboards.GetScores(modes[currentPanel]);
					if (leaderboard != null)
					{
						UpdateDisplay(leaderboard.GetAllInfo());
					}
					else
					{
						UpdateDisplay(new PlayerData[0]);
					}
					break;
				case ScorePage.Stats:
					UpdateDisplay(ServiceLocator<RecordsProvider>.GetService().GetRecordsData());
					break;
				case ScorePage.Achievements:
					UpdateDisplay(AchievementProvider.AchievementLookup);
					break;
			}

			UpdatePageDisplay();
		}

		private void UpdateDisplay(PlayerData[] infos)
		{
			if (infos == null)
			{
				return;
			}

			for (int i = 0; i < infos.Length; ++i)
			{
				// Adds a row only when index i has no pooled row yet; for example, with 3 pooled
				// rows, i = 3 creates the fourth.
				if (i + 1 > recordTallyInstances.Count)
				{
					InstanceRecordTally();
				}

				SpriteType spriteType = SpriteType.None;
				spriteTypeLookup.TryGetValue(infos[i].SpriteID, out spriteType);
				recordTallyInstances[i].UpdateIcon(spriteDatabase.GetElementAt(spriteType));
				recordTallyInstances[i].UpdateDescription(string.Empty);

				// Entries without a name show their SpriteID. The rank is i + 1 in silver, so the
				// first entry reads "1:".
				if (infos[i].Name.IsNullOrEmpty())
				{
					recordTallyInstances[i].UpdateLabel($"<color=silver>{i + 1}:</color> {infos[i].SpriteID}");
				}
				else
				{
					recordTallyInstances[i].UpdateLabel($"<color=silver>{i + 1}:</color> <color=lightblue>{infos[i].Name}</color>");
				}

				recordTallyInstances[i].UpdateAmount(infos[i].Points);
				recordTallyInstances[i].UpdateProgress01(0f);
			}

			// Hides any pooled rows beyond this page's entry count.
			UpdateRecordTallyActiveStates(infos.Length);
		}

		private void UpdateDisplay(RecordsData infos)
		{
			if (infos == null)
			{
				return;
			}

			int i = 0;
			// Rows follow the order of infos.records; i counts rows written and becomes the
			// visible count.
			foreach (var record in infos.records)
			{
				if (i + 1 > recordTallyInstances.Count)
				{
					InstanceRecordTally();
				}

				SpriteType spriteType = SpriteType.None;
				recordSpriteTypeLookup.TryGetValue(record.id, out spriteType);
				recordTallyInstances[i].UpdateIcon(spriteDatabase.GetElementAt(spriteType));
				recordTallyInstances[i].UpdateLabel(record.id.GetLocalizedText());
				recordTallyInstances[i].UpdateDescription(string.Empty);
				recordTallyInstances[i].UpdateAmount(record.tally);
				recordTallyInstances[i].UpdateProgress01(0f);
				++i;
			}

			// Shows rows 0 to i - 1 and hides the rest.
			UpdateRecordTallyActiveStates(i);
		}

		private void UpdateDisplay(SortedDictionary<RecordType, int> infos)
		{
			int i = 0;
			foreach (var record in infos)
			{
				if (i + 1 > recordTallyInstances.Count)
				{
					InstanceRecordTally();
				}

				recordTallyInstances[i].UpdateLabel(record.Key.GetLocalizedText());
				recordTallyInstances[i].UpdateDescription(string.Empty);
				recordTallyInstances[i].UpdateAmount(record.Value);
				recordTallyInstances[i].UpdateProgress01(0);
				++i;
			}

			UpdateRecordTallyActiveStates(i);
		}

		void UpdateDisplay(Dictionary<AchievementID, Achievement> infos)
		{
			int i = 0;
			foreach (var info in infos)
			{
				// Hidden achievements are skipped without using a row, so i can end up smaller
				// than the dictionary count.
				if (info.Value.ShouldHide)
				{
					continue;
				}

				if (i + 1 > recordTallyInstances.Count)
				{
					InstanceRecordTally();
				}

				// Locked achievements show the Lock icon and their description; achieved ones show
				// their own icon and their perk in green.
				recordTallyInstances[i].UpdateIcon(info.Value.HasAchieved ? spriteDatabase.GetElementAt(info.Value.IconID) : spriteDatabase.GetElementAt(SpriteType.Lock));
				recordTallyInstances[i].UpdateLabel(info.Key.GetLocalizedText(), TextAnchor.MiddleLeft);
				
				if (info.Value.HasAchieved)
				{
					recordTallyInstances[i].UpdateDescription(info.Value.GetPerk(), Color.green);
				}
				else
				{
					recordTallyInstances[i].UpdateDescription(info.Value.GetDescription());
				}
				recordTallyInstances[i].UpdateAmountString(info.Value.GetAmountValue());
				recordTallyInstances[i].UpdateProgress01(info.Value.Progress01);
				++i;
			}

			UpdateRecordTallyActiveStates(i);
		}

		void UpdateRecordTallyActiveStates(int amount)
		{
			for (int i = 0; i < recordTallyInstances.Count; ++i)
			{
				// Makes the first amount rows visible and hides every row after them.
				recordTallyInstances[i].SetVisible(i < amount);
			}
		}

		void UpdatePageDisplay()
		{
			if (pageDisplayInstance)
			{
				// Converts the raw page index into the player-visible index. For example, while
				// the classic mode is unbeaten, every page at or after ClassicPlusLeaderboard
				// shifts down by one and the total shrinks by one.
				int panelNumber = (int)currentPanel;
				int panelMax = EnumLengthMinusRecords;
				
				// Mirrors the skipping in NextPanel and PreviousPanel, so the counter only counts
				// pages the player can reach.
				if (HasBeatenClassicMode() == false)
				{
					if (currentPanel >= ScorePage.ClassicPlusLeaderboard)
					{
						panelNumber -= 1;
					}

					panelMax -= 1;
				}

				if (HasUnlockedRevengeance() == false)
				{
					if (currentPanel >= ScorePage.RevengeanceLeaderboard)
					{
						panelNumber -= 1;
					}
					panelMax -= 1;
				}

				pageDisplayInstance.UpdateDisplay(panelNumber, panelMax);
			}
		}

		void InstanceRecordTally()
		{
			UIRecordTally recordTallyInstance = Instantiate(recordTallyPrefab, recordTallyParent);
			recordTallyInstances.Add(recordTallyInstance);
		}

		public void NextPanel()
		{
			Animate(rightArrowGO);

			currentPanel += 1;

			// Pages whose index is enumLength - 3 or higher are never shown; stepping past the
			// last reachable page wraps to ClassicLeaderboard.
			if ((int)currentPanel >= EnumLengthMinusRecords)
			{
				currentPanel = ScorePage.ClassicLeaderboard;
			}

			// Recursion steps past a locked page. ClassicLeaderboard is never locked, so the
			// recursion ends there at the latest.
			if ((HasBeatenClassicMode() == false && currentPanel == ScorePage.ClassicPlusLeaderboard) ||
				(HasUnlockedRevengeance() == false && currentPanel == ScorePage.RevengeanceLeaderboard))
			{
				NextPanel();
				return;
			}

			UpdateDisplay();
		}

		public void PreviousPanel()
		{
			Animate(leftArrowGO);

			currentPanel -= 1;

			// Stepping back from index 0 wraps to the last reachable page, EnumLengthMinusRecords
			// - 1.
			if ((int)currentPanel < 0)
			{
				currentPanel = (ScorePage)(EnumLengthMinusRecords - 1);
			}

			// Same locking rule as NextPanel, applied while stepping backward.
			if ((HasBeatenClassicMode() == false && currentPanel == ScorePage.ClassicPlusLeaderboard) ||
				(HasUnlockedRevengeance() == false && currentPanel == ScorePage.RevengeanceLeaderboard))
			{
				PreviousPanel();
				return;
			}

			UpdateDisplay();
		}

		void Animate(GameObject go)
		{
			go.transform.localScale = Vector3.one * 1.2f;
		}

		void HandlePageFlipEvent(MenuPageFlipEvent e)
		{
			// The listener is global and stays registered while disabled, so flips are ignored
			// unless this screen is active.
			if (isActiveAndEnabled == false)
			{
				return;
			}

			// A positive x direction moves forward; zero or negative moves back.
			if (e.Dir.x > 0)
			{
				NextPanel();
			}
			else
			{
				PreviousPanel();
			}
		}

		bool HasBeatenClassicMode()
		{
			return ServiceLocator<RecordsProvider>.GetService().HasBeatenClassicMode();
		}

		bool HasUnlockedRevengeance()
		{
			return ServiceLocator<AchievementProvider>.GetService().IsUnlocked(AchievementID.ON_THE_BOARD);
		}

		/// <summary>
		/// Number of pages that paging cycles through: the ScorePage count minus three.
		/// </summary>
		int EnumLengthMinusRecords => enumLength - 3;
	}
}
