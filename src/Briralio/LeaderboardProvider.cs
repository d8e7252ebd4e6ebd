/*
 * Keeps per-player session stats and per-game-mode leaderboards, and turns kills, deaths and
 * stages cleared into a score. PlayerData holds one player's stats and ranks itself against other
 * entries, taking its score from LeaderboardProvider.GetScore through the service locator. The
 * provider builds its boards from the virtual SetupLeaderboards during construction. Console
 * commands reset boards to placeholder entries and save them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
    [System.Serializable]
    public class PlayerData : IRankable, System.IComparable<IRankable>
    {
        public string m_name;
        public string id;

        public int kills;
        public int deaths;
        public int stagesCleared;
        public int score;

        #region Lifetime

        public PlayerData() { }
        public PlayerData(PlayerData data)
        {
            id = data.id;
            m_name = data.m_name;
            kills = data.kills;
            deaths = data.deaths;
            stagesCleared = data.stagesCleared;
            score = data.score;
        }

        /// <summary>
        /// Leaves stagesCleared and score at zero. The name starts as the id until UpdatePlayerName
        /// replaces it.
        /// </summary>
        public PlayerData(string id, int kills, int deaths)
        {
            this.id = id;
            this.m_name = id; // Copy ID for now to use as both name and ID
            this.kills = kills;
            this.deaths = deaths;
        }
        #endregion

        internal void UpdatePlayerName(string s)
        {
            m_name = s;
        }

        /// <summary>
        /// Stores the score in the serialized field, whereas Points below recomputes it on every
        /// read and ignores this field.
        /// </summary>
        internal void CalculateScore()
        {
            score = ServiceLocator<LeaderboardProvider>.GetService().GetScore(kills, deaths, stagesCleared);
        }

        #region IRankable implementation

        public string Name
        {
            get { return m_name; }
        }
        public string SpriteID
        {
            get { return id; }
        }
        public int Points
        {
            get { return ServiceLocator<LeaderboardProvider>.GetService().GetScore(kills, deaths, stagesCleared); }
        }

        #endregion

        /// <summary>
        /// Higher Points come first: with 50 against 30, 30.CompareTo(50) is -1, so this entry
        /// sorts ahead. Equal points fall back to reverse ordinal name order, so "B" comes before
        /// "A".
        /// </summary>
        public int CompareTo(IRankable other)
        {
            int result = other.Points.CompareTo(Points);
            if (result == 0)
            {
                result = string.Compare(other.Name, Name, System.StringComparison.Ordinal);
            }
            return result;
        }
    }

    public class LeaderboardProvider : Service, IService
    {
        protected const string FOLDER_NAME = "Leaderboards";
        protected const string FILE_NAME_FORMAT = "{0} Leaderboard";

        protected const int MAX_PLAYERS = 2;
        protected const int LEADERBOARD_LENGTH = 10;
        internal const string NO_NAME = "~";

        #region Public Properties and accessors
        public Dictionary<Actor, PlayerData> ScoresLookup { get; protected set; }
        public Dictionary<GameMode, Leaderboard<PlayerData>> LeaderboardLookup { get; protected set; }
        protected GameMode m_GameMode
        {
            get { return GameManager.m_GameMode; }
        }
        #endregion

        public LeaderboardProvider()
        {
            ScoresLookup = new Dictionary<Actor, PlayerData>();
            LeaderboardLookup = new Dictionary<GameMode, Leaderboard<PlayerData>>(new GameModeComparer());

            // This is a virtual call from the base constructor. A subclass override runs before
            // the subclass's own constructor body, so it can only use state that already exists at
            // this point.
            SetupLeaderboards();
        }

        public override void Cleanup()
        {

        }

        /// <summary>
        /// Set up leaderboards required for saving / serializing.
        /// </summary>
        protected virtual void SetupLeaderboards()
        {

        }

        public virtual void Save()
        {

        }

        public int GetScore(PlayerStats stats)
        {
            return GetScore(stats.kills, stats.deaths, stats.stagesCleared);
        }

        /// <summary>
        /// Negative deaths are raised to 0, and one is added so zero deaths never divides by zero.
        /// For 5 kills, 2 deaths and 1 stage: 5/3 = 1.67, times 10 rounds to 17, plus 100 gives
        /// 117. A placeholder with -1 kills and 0 deaths scores -10.
        /// </summary>
        public int GetScore(int kills, int deaths, int stagesCleared)
        {
            deaths = Mathf.Max(0, deaths);
            float kdr = (float)kills / (float)(deaths + 1);
            return Mathf.RoundToInt(kdr * 10.0f) + (stagesCleared * 100);
        }

        public string GetScoresString(GameMode mode)
        {
            Leaderboard<PlayerData> leaderboard;
            if (LeaderboardLookup.TryGetValue(mode, out leaderboard))
            {
                return string.Format("{0}\n{1}", mode, leaderboard.GetPrintedList());
            }
            else
            {
                return mode.ToString() + " leaderboard file not found!?";
            }
        }

        public Leaderboard<PlayerData> GetScores(GameMode mode)
        {
            Leaderboard<PlayerData> leaderboard;
            if (LeaderboardLookup.TryGetValue(mode, out leaderboard))
            {
                return leaderboard;
            }
            return null;
        }

        internal void EraseData()
        {
            // EraseData(mode) changes only the boards' contents, not the lookup itself, so the
            // keys can be enumerated while erasing.
            foreach (GameMode mode in LeaderboardLookup.Keys)
            {
                EraseData(mode);
            }
        }

        internal void EraseData(GameMode gameMode)
        {
            Leaderboard<PlayerData> leaderboard;
            if (LeaderboardLookup.TryGetValue(gameMode, out leaderboard))
            {
                // Ten placeholder entries named NO_NAME, each scoring -10, replace the board's
                // contents, which are then saved to the mode's file.
                PlayerData[] infos = new PlayerData[LEADERBOARD_LENGTH];
                for (int i = 0; i < LEADERBOARD_LENGTH; i++)
                {
                    infos[i] = new PlayerData(NO_NAME, -1, 0);
                }
                leaderboard.SetInfos(infos);
                leaderboard.SaveData(GetFileName(gameMode));
            }
        }

        /// <summary>
        /// For example, GameMode.Classic maps to "Classic Leaderboard".
        /// </summary>
        protected string GetFileName(GameMode mode)
        {
            return string.Format(FILE_NAME_FORMAT, mode);
        }

        /// <summary>
        /// Reads the current game mode on each call and returns false for Duel and Demo.
        /// </summary>
        protected bool IsInValidModeForSaving()
        {
            return m_GameMode != GameMode.Duel && m_GameMode != GameMode.Demo;
        }

        public virtual bool HasEntry(GameMode mode)
        {
            Leaderboard<PlayerData> leaderboard;
            if (LeaderboardLookup.TryGetValue(mode, out leaderboard))
            {
                // The threshold equals ten placeholders at -10 each, the contents EraseData
                // writes.
                return leaderboard.GetScoreSum() > -100;
            }
            return false;
        }

        #region CUDLR commands
        [CUDLR.Command("clear leaderboard", "erase specific leaderboard", true)]
        public static void ClearSpecificLeaderboard(string[] args)
        {
            // Takes the mode name from the first argument. Enum.Parse is case-sensitive here and
            // throws for a name that isn't a GameMode member.
            if (args.Length <= 0)
            {
                return;
            }
            string mode = args[0];
            GameMode gameMode = (GameMode)System.Enum.Parse(typeof(GameMode), mode);
            ServiceLocator<LeaderboardProvider>.GetService().EraseData(gameMode);
        }


        [CUDLR.Command("clear leaderboards", "erases all leaderboard", true)]
        public static void ClearLeaderboards()
        {
            ServiceLocator<LeaderboardProvider>.GetService().EraseData();
        }

        #endregion
    }
}
