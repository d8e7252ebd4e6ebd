/*
 * Records each added player's stats during a session. When the game ends in defeat or victory, it
 * flags new high scores and stores qualifying results in the current mode's leaderboard file.
 * Boards for Classic, ClassicPlus, Revengeance and Onslaught are loaded or created from the base
 * constructor. Event handlers are subscribed in this constructor and removed in Cleanup. At
 * session end UpdateHighscoreStatuses runs before Save, and both first copy the players' current
 * stats into their PlayerData through UpdateData.
 */
namespace Briralio
{
    public class LeaderboardProvider_Standard : LeaderboardProvider
    {
        #region Lifetime

        public LeaderboardProvider_Standard()
        {
            // Subscribes only after the base constructor has already built the boards.
            SubscribeLifetimeEvents(true);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            SubscribeLifetimeEvents(false);
        }

        private void SubscribeLifetimeEvents(bool shouldSubscribe)
        {
            if (shouldSubscribe)
            {
                EventManager.AddGlobalListener<PlayerAddedEvent>(HandleOnPlayerAdded);
                EventManager.AddGlobalListener<GameOverEvent>(HandleOnGameOver);
                // Game over and victory both end the session through the same EndSessionLogic.
                EventManager.AddGlobalListener<GameCompleteEvent>(HandleOnVictory);
            }
            else
            {
                EventManager.RemoveGlobalListener<PlayerAddedEvent>(HandleOnPlayerAdded);
                EventManager.RemoveGlobalListener<GameOverEvent>(HandleOnGameOver);
                EventManager.RemoveGlobalListener<GameCompleteEvent>(HandleOnVictory);
            }
        }
        #endregion

        protected override void SetupLeaderboards()
        {
            SetupLeaderboard(GameMode.Classic);
            SetupLeaderboard(GameMode.ClassicPlus);
            SetupLeaderboard(GameMode.Revengeance);
            SetupLeaderboard(GameMode.Onslaught);
        }

        private void SetupLeaderboard(GameMode mode)
        {
            // Depends on the game mode current at construction. If that mode is Duel or Demo, no
            // board is created for any mode, and later lookups find none.
            if (!IsInValidModeForSaving())
            {
                return;
            }

            var leaderboard = new Leaderboard<PlayerData>();
            // A board whose file can't be retrieved is filled with ten placeholders and saved at
            // once, so the file exists on the next run.
            if (!leaderboard.RetrieveData(string.Format(FILE_NAME_FORMAT, mode)))
            {
                PlayerData[] infos = new PlayerData[LEADERBOARD_LENGTH];
                for (int i = 0; i < LEADERBOARD_LENGTH; i++)
                {
                    infos[i] = new PlayerData(NO_NAME, -1, 0);
                }
                leaderboard.SetInfos(infos);
                leaderboard.SaveData(GetFileName(mode));
            }

            // Add throws if this mode is already present, so SetupLeaderboards must run only on an
            // empty lookup.
            LeaderboardLookup.Add(mode, leaderboard);
        }

        public override void Save()
        {
            if (!IsInValidModeForSaving())
            {
                return;
            }
            // Stats are refreshed first so the entries added below carry the final kills, deaths
            // and stages.
            UpdateData();
            for (int i = 0; i < ServiceLocator<PlayerProvider>.GetService().LocalPlayerCount; i++)
            {
                PlayerData data;
                Leaderboard<PlayerData> leaderboard;
                if (ScoresLookup.TryGetValue(ServiceLocator<PlayerProvider>.GetService().Players[i].m_Player, out data)
                    && LeaderboardLookup.TryGetValue(m_GameMode, out leaderboard))
                {
                    // A successful add marks the player's stats as a high score. Later players are
                    // tried against the in-memory board, which already holds earlier players'
                    // additions, and the board is saved after each attempt.
                    if (leaderboard.AttemptAddingRankable(data))
                    {
                        ServiceLocator<PlayerProvider>.GetService().Players[i].stats.isHighscore = true;
                    }
                    leaderboard.SaveData(GetFileName(m_GameMode));
                }
            }
        }

        void HandleOnPlayerAdded(PlayerAddedEvent e)
        {
            // Dictionary.Add throws if the same Actor is added twice during this provider's life.
            // Each entry starts with zero kills and deaths.
            ScoresLookup.Add(e.m_Player, new PlayerData(e.m_Player.PlayerName, 0, 0));
        }

        void HandleOnGameOver(GameOverEvent e)
        {
            EndSessionLogic();
        }

        void HandleOnVictory(GameCompleteEvent e)
        {
            EndSessionLogic();
        }

        void EndSessionLogic()
        {
            // Duel and Demo have no board; their players may not have spawned when the game ends.
            if (!IsInValidModeForSaving()) { return; }
            UpdateHighscoreStatuses();
            Save();
        }

        /// <summary>
        /// Runs before Save, so IsHighscore compares against the board without this session's
        /// entries. Flags are only ever set to true here.
        /// </summary>
        void UpdateHighscoreStatuses()
        {
            UpdateData();
            for (int i = 0; i < ServiceLocator<PlayerProvider>.GetService().LocalPlayerCount; i++)
            {
                PlayerData data;
                Leaderboard<PlayerData> leaderboard;
                if (ScoresLookup.TryGetValue(ServiceLocator<PlayerProvider>.GetService().Players[i].m_Player, out data)
                    && LeaderboardLookup.TryGetValue(m_GameMode, out leaderboard)
                    && leaderboard.IsHighscore(data))
                {
                    ServiceLocator<PlayerProvider>.GetService().Players[i].stats.isHighscore = true;
                }
            }
        }

        /// <summary>
        /// Players with no ScoresLookup entry are skipped. The score itself isn't stored here,
        /// because Points computes it from these fields.
        /// </summary>
        void UpdateData()
        {
            for (int i = 0; i < ServiceLocator<PlayerProvider>.GetService().LocalPlayerCount; i++)
            {
                PlayerData data;
                if (ScoresLookup.TryGetValue(ServiceLocator<PlayerProvider>.GetService().Players[i].m_Player, out data))
                {
                    data.UpdatePlayerName(ServiceLocator<PlayerProvider>.GetService().Players[i].m_name);
                    data.kills = ServiceLocator<PlayerProvider>.GetService().Players[i].stats.kills;
                    data.deaths = ServiceLocator<PlayerProvider>.GetService().Players[i].stats.deaths;
                    data.stagesCleared = ServiceLocator<PlayerProvider>.GetService().Players[i].stats.stagesCleared;
                }
            }
        }
    }
}
