/*
 * Keeps lifetime records, which are counters keyed by RecordType, plus a global game data set.
 * Both are loaded from storage on first construction and held in static fields shared by every
 * instance. Other services call TallyRecord and TallyKillStat to add to the counters, and Save or
 * EraseData to write both sets back. On its own, the service listens only for GameCompleteEvent,
 * to count a per-mode clear.
 */
using System;
using CUDLR;

namespace Briralio {
    [System.Serializable]
    public class RecordsProvider : Service {
        //
        // Fields
        //

        protected static BriralioData globalData;
        protected static RecordsData recordsData;

        private const string FILE_NAME_FORMAT = "Records";
        private const int MAX_PLAYERS = 2; // fixed at 2, for now
        private const string NO_NAME = "~";
        private const string LOG_TAG = "Records Provider";

        //
        // Virtual Methods
        //

        public RecordsProvider() {
            // Static data is loaded only while still null, so a later provider reuses what is
            // already in memory instead of reading storage again.
            if (globalData == null)
                SetupGlobalData();
            if (recordsData == null)
                SetupRecordsData();
            // Paired with Cleanup, which removes the same listener.
            SubscribeEvents(true);
        }

        public override void Cleanup() {
            SubscribeEvents(false);
        }

        private void SubscribeEvents(bool value) {
            if (value) {
                EventManager.AddGlobalListener<GameCompleteEvent>(HandleOnVictory);
            } else {
                EventManager.RemoveGlobalListener<GameCompleteEvent>(HandleOnVictory);
            }
        }

        private void HandleOnVictory(GameCompleteEvent e) {
            // Counts one overall clear per game completion in the three story modes;
            // PlayerProvider tallies per-character clears.
            switch (m_GameMode) {
                case GameMode.Classic:
                TallyRecord(RecordType.CLASSIC_CLEARS);
                break;

                case GameMode.ClassicPlus:
                TallyRecord(RecordType.CLASSIC_PLUS_CLEARS);
                break;

                case GameMode.Revengeance:
                TallyRecord(RecordType.REVENGEANCE_CLEARS);
                break;

                default:
                break;
            }
        }

        /// <summary> Loads saved data, or creates and saves new data. Used in the constructor. </summary>
        private void SetupGlobalData() {
            globalData = new BriralioData();
            // When stored data can't be retrieved, a fresh object replaces the one the failed load
            // touched and is written out at once.
            if (!globalData.RetrieveData()) {
                globalData = new BriralioData();
                globalData.SaveData();
            }
        }

        /// <summary> Loads saved data, or creates and saves new data. Used in the constructor. </summary>
        private void SetupRecordsData() {
            recordsData = new RecordsData();
            if (!recordsData.RetrieveData()) {
                recordsData = new RecordsData();
                recordsData.SaveData();
            }
        }

        public virtual int GetTally(RecordType type) {
            return recordsData.GetTally(type);
        }

        /// <summary>
        /// Every tally in this class goes through here, so a subclass overriding it sees them all.
        /// </summary>
        public virtual void TallyRecord(RecordType type, int tally = 1) {
            recordsData.TallyStat(type, tally);
        }

        /// <summary>
        /// True when the global data marks Classic as completed, or when any overall or
        /// per-character clear counter for Classic or ClassicPlus, or the overall Revengeance
        /// counter, is above zero. Per-character Revengeance counters are not checked.
        /// </summary>
        public virtual bool HasBeatenClassicMode() {
            // intentionally dumb, yeah i know :/
            return
                globalData.HasCompletedClassic()
                || GetTally(RecordType.CLASSIC_CLEARS) > 0
                || GetTally(RecordType.CLASSIC_CLEARS_GREY) > 0
                || GetTally(RecordType.CLASSIC_CLEARS_CHEEKS) > 0
                || GetTally(RecordType.CLASSIC_CLEARS_RED) > 0
                || GetTally(RecordType.CLASSIC_PLUS_CLEARS) > 0
                || GetTally(RecordType.CLASSIC_PLUS_CLEARS_GREY) > 0
                || GetTally(RecordType.CLASSIC_PLUS_CLEARS_CHEEKS) > 0
                || GetTally(RecordType.CLASSIC_PLUS_CLEARS_RED) > 0
                || GetTally(RecordType.REVENGEANCE_CLEARS) > 0;
        }

        /// <summary>
        /// Maps victim entity types to kill counters. Snowman goes to FROSTY_KILLS, and any
        /// unlisted type adds nothing.
        /// </summary>
        public virtual void TallyKillStat(EntityType type) {
            // fountain kill stats
            switch (type) {
                case EntityType.Beaver:
                TallyRecord(RecordType.BEAVER_KILLS, 1);
                break;

                case EntityType.ClubRat:
                TallyRecord(RecordType.CLUB_RAT_KILLS, 1);
                break;

                case EntityType.GraySquirrel:
                TallyRecord(RecordType.GRAY_SQUIRREL_KILLS, 1);
                break;

                case EntityType.Mole:
                TallyRecord(RecordType.MOLE_KILLS, 1);
                break;

                case EntityType.MouseThief:
                TallyRecord(RecordType.MOUSE_KILLS, 1);
                break;

                case EntityType.Porcupine: // too cute for this game
                TallyRecord(RecordType.PORCUPINE_KILLS, 1);
                break;

                case EntityType.Raccoon:
                TallyRecord(RecordType.RACCOON_KILLS, 1);
                break;

                case EntityType.RedSquirrel:
                TallyRecord(RecordType.RED_SQUIRREL_KILLS, 1);
                break;

                case EntityType.Snowman:
                TallyRecord(RecordType.FROSTY_KILLS, 1);
                break;

                case EntityType.SpearRat:
                TallyRecord(RecordType.SPEAR_RAT_KILLS, 1);
                break;

                default:
                break;
            }
        }

        public virtual void Save() {
            globalData.SaveData();
            recordsData.SaveData();
        }

        public virtual void EraseData() {
            // Replaces both sets with fresh objects and writes them, wiping all stored progress.
            globalData = new BriralioData();
            recordsData = new RecordsData();

            globalData.SaveData();
            recordsData.SaveData();
        }

        public virtual void EraseData(RecordType type) {
            // Clears one counter only and does not call Save.
            recordsData.ClearStat(type);
        }

        //
        // Get Methods 
        //

        public RecordsData GetRecordsData() { return recordsData; }
        private bool IsInValidModeForSaving() {
            // False only in Demo mode.
            switch (m_GameMode) {
                case GameMode.Demo:
                return false;

                default:
                return true;
            }
        }

        //
        // Properties
        //

        protected GameMode m_GameMode {
            get { return GameManager.m_GameMode; }
        }
    }
}
