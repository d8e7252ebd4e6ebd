/*
 * Keeps one static table that maps each AchievementID to an Achievement object, and pairs it with
 * a persisted AchievementsData record of unlocked IDs. The constructor runs Init only while that
 * table is still null, so every later provider, of any subclass, shares the same static state.
 * Init either loads the saved record and replays each stored unlock silently, or writes a new
 * save. m_Update calls the virtual UpdateAllAchievements each frame, and subclasses override it to
 * unlock achievements whose prerequisites are met. Queries for an ID that is not in the table
 * return 0 or false.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Briralio
{
    public class AchievementProvider : Service 
    {
        /// <summary>
        /// Shared by all providers because it is static. Init replaces it, so EraseData gives a new
        /// value that every rebuilt achievement receives.
        /// </summary>
        protected static SafeFloat offset;

        public AchievementProvider()
        {
            // Only the first provider that is constructed initializes; later ones find the table
            // already set and skip loading.
            if (AchievementLookup == null)
                Init(shouldLoad: true);
        }

		private void Init(bool shouldLoad)
		{
			// With int arguments, Random.Range excludes its upper bound, so the value lies in
			// -1000..999. Each achievement is built with this value, and Unlock passes the same
			// value again later.
			AchievementProvider.offset = new SafeFloat(Random.Range(-1000, 1000));
            //General
			var initializeInstances = new Dictionary<AchievementID, Achievement>()
			{
                { AchievementID.BALANCE_IS_KEY, new Achievement_BalanceIsKey(AchievementProvider.offset.GetValue()) },
                { AchievementID.SIZE_MATTERS, new Achievement_SizeMatters(AchievementProvider.offset.GetValue()) },
                { AchievementID.FIRE_AND_FURY, new Achievement_FireAndFury(AchievementProvider.offset.GetValue()) },
                { AchievementID.ON_THE_BOARD, new Achievement_OnTheBoard(AchievementProvider.offset.GetValue()) },
                { AchievementID.REVENGEANCE_CLEAR, new Achievement_RevengeanceClear(AchievementProvider.offset.GetValue()) },
                { AchievementID.BALANCE_IS_KEY_PLUS, new Achievement_BalanceIsKeyPlus(AchievementProvider.offset.GetValue()) },
                { AchievementID.SIZE_MATTERS_PLUS, new Achievement_SizeMattersPlus(AchievementProvider.offset.GetValue()) },
                { AchievementID.FIRE_AND_FURY_PLUS, new Achievement_FireAndFuryPlus(AchievementProvider.offset.GetValue()) },
                //Items
				{ AchievementID.COLLECT_SPECIAL_FUNGI, new Achievement_MagicMushrooms(AchievementProvider.offset.GetValue()) },
				{ AchievementID.COLLECT_CHERRIES, new Achievement_Yummy(AchievementProvider.offset.GetValue()) },
				{ AchievementID.COLLECT_CONFUSION_FUNGI, new Achievement_DazedAndConfused(AchievementProvider.offset.GetValue()) },
				{ AchievementID.COLLECT_EXTRA_LIVES, new Achievement_ExtraLives(AchievementProvider.offset.GetValue()) },
                //Kills
				{ AchievementID.KILL_MICE, new Achievement_MouseTrap(AchievementProvider.offset.GetValue()) },
				{ AchievementID.KILL_CLUB_RATS, new Achievement_Ratatatat(AchievementProvider.offset.GetValue()) },
				{ AchievementID.KILL_SPEAR_RATS, new Achievement_SwissCheese(AchievementProvider.offset.GetValue()) },
				{ AchievementID.KILL_PORCUPINES, new Achievement_ThornInMySide(AchievementProvider.offset.GetValue()) },
				{ AchievementID.KILL_BEAVERS, new Achievement_Timber(AchievementProvider.offset.GetValue()) },
				{ AchievementID.KILL_MOLES, new Achievement_WhackAMole(AchievementProvider.offset.GetValue()) },
				{ AchievementID.KILL_RACCOONS, new Achievement_EnGarde(AchievementProvider.offset.GetValue()) },
				{ AchievementID.KILL_FROSTYS, new Achievement_StayFrosty(AchievementProvider.offset.GetValue()) },
				{ AchievementID.KILL_RED_SQUIRRELS, new Achievement_NutsOfSteel(AchievementProvider.offset.GetValue()) },
                { AchievementID.KILL_GRAY_SQUIRREL, new Achievement_IAmBriralio(AchievementProvider.offset.GetValue()) }
			};
			// Replaces the whole table, so after EraseData any references to the old Achievement
			// objects are no longer looked up.
			AchievementProvider.AchievementLookup = initializeInstances;
            AchievementProvider.achievementsData = new AchievementsData();
			// Short-circuit: with shouldLoad false, RetrieveData is never called and the freshly
			// constructed data is saved over the file; a failed load also writes a fresh file.
			if(!shouldLoad || !AchievementProvider.achievementsData.RetrieveData())
			{
				AchievementProvider.achievementsData.SaveData();
			}
            else
            {
                // isDiscrete is true, so each replayed ID goes through SetUnlocked instead of
                // Unlock(offset). Because Unlock is virtual and called during construction, a
                // subclass override also runs here.
                foreach(AchievementID id in AchievementProvider.achievementsData.unlocked)
                {
                    Unlock(id, isDiscrete: true);
                }
            }
        }

		public override void Cleanup()
		{

		}

		/// <summary>
		/// Per-frame entry point; it delegates to the virtual pass so that platform subclasses
		/// decide how unlocks are detected.
		/// </summary>
		public void m_Update()
		{
            UpdateAllAchievements();
		}

        /// <summary>
        /// The base pass does nothing, so a plain AchievementProvider never unlocks anything by
        /// itself.
        /// </summary>
        virtual public void UpdateAllAchievements()
		{
			
		}

        public void Save()
        {
            // Guards the window before Init has assigned the data object.
            if (AchievementProvider.achievementsData != null)
            {
                AchievementProvider.achievementsData.SaveData();
            }
        }

        /// <summary>
        /// Rebuilds the table and offset without loading, which overwrites the saved file with new
        /// data.
        /// </summary>
        public void EraseData()
        {
            Init(shouldLoad: false);
        }

        public int GetPerkValue(AchievementID id)
        {
            // shouldUsePerks is a global switch; when it is off, every perk reads as 0 whatever
            // has been unlocked.
            if (!AchievementProvider.shouldUsePerks)
            {
                return 0;
            }
            Achievement achievement;
            if (!AchievementProvider.AchievementLookup.TryGetValue(id, out achievement))
            {
                return 0;
            }
            return achievement.GetPerkValue();
        }

        /// <summary>
        /// Removes only the persisted entry and saves right away; the in-memory Achievement object
        /// is not touched, so IsUnlocked still reads its HasAchieved.
        /// </summary>
        public void EraseData(AchievementID id)
        {
            Achievement achievement;
            if (!AchievementProvider.AchievementLookup.TryGetValue(id, out achievement))
            {
                return;
            }
            AchievementProvider.achievementsData.Remove(achievement);
            Save();
        }

        /// <summary>
        /// Answers from the Achievement object's own state, not from the saved record.
        /// </summary>
        public bool IsUnlocked(AchievementID id)
        {
            Achievement achievement;
            if(AchievementProvider.AchievementLookup.TryGetValue(id, out achievement))
            {
                return achievement.HasAchieved;
            }
            return false;
        }

        /// <summary>
        /// Adds the achievement to the saved record before changing the achievement itself, and
        /// does not call Save; callers that need it on disk must save afterwards.
        /// </summary>
        public virtual void Unlock(AchievementID iD, bool isDiscrete)
        {
            Achievement achievement;
            if (!AchievementProvider.AchievementLookup.TryGetValue(iD, out achievement))
            {
                return;
            }
            AddUnlocked(achievement);
            if(isDiscrete)
            {
                achievement.SetUnlocked ();
            }
            else
            {
                achievement.Unlock(AchievementProvider.offset.GetValue());
            }
        }

        /// <summary>
        /// Does nothing while the data object is null.
        /// </summary>
        protected void AddUnlocked(Achievement achievement)
        {
            if (AchievementProvider.achievementsData != null)
            {
                AchievementProvider.achievementsData.Add (achievement);
            }
        }

        /// <summary>
        /// Static, so every provider subclass reads and replaces the same table.
        /// </summary>
        public static Dictionary<AchievementID, Achievement> AchievementLookup { get; protected set; }
        public static AchievementsData achievementsData { get; private set; }
        /// <summary>
        /// Public and static, so any code can turn perk values off for all providers.
        /// </summary>
        public static bool shouldUsePerks = true;
    }
}
