/*
 * Tracks the session's local players as a list of PlayerInfo records, with their per-run stats,
 * skin choices and a shared count of continues. The constructor hooks static InControl device
 * events and global game events, and Cleanup must remove those same listeners before the service
 * is dropped. Game events flow into the handlers, which update each player's stats and forward
 * lifetime tallies to RecordsProvider. Joining through CreatePlayerInfo adds a record, spends a
 * continue and moves the player's skin to a free choice, and RemovePlayer undoes this. Static
 * console commands at the end reach the live instance through the service locator.
 */
using CUDLR;
using System.Collections.Generic;
using UnityEngine;
using InControl;

namespace Briralio {
    /// <summary>
    /// <para> Use this to retrieve and set information related to players. </para>
    /// <para> This includes: lives, health, red towns, ability points, kills, deaths, inputs. </para>
    /// <para> To add or remove a new player, use AddPlayer() or RemovePlayer(). </para>
    /// <para> Use Players[i].id for id requests. </para>
    /// </summary>
    public class PlayerProvider : Service {
        // Private
        private List<PlayerInfo> players;
        private List<Color32> playerColors;
        private int continues;

        // Constants
        protected const int DEVICE_MESSAGE_DURATION = 5;
        protected const string UNKNOWN_DEVICE = "Unknown Device";
        protected const string NULL = "<color=red>NULL</color>";
        /// <summary>
        /// Continues start at six and Clear resets them to six; each joined player spends one.
        /// </summary>
        protected const int DEFAULT_CONTINUES = 6;
        /// <summary>
        /// This is only the list's starting capacity. A List keeps growing past it, so nothing here
        /// caps the number of players.
        /// </summary>
        protected const int MAX_PLAYERS = 2; // fixed at 2, for now
        /// <summary>
        /// Choice ids wrap within 0 to PLAYER_CHOICE_COUNT - 1, that is 0, 1 and 2.
        /// </summary>
        public const int PLAYER_CHOICE_COUNT = 3; // how many skins per player

        //
        // Public methods
        //

        public PlayerProvider() {
            players = new List<PlayerInfo>(MAX_PLAYERS);

            playerColors = new List<Color32>();
            playerColors.Add(new Color32(0, 155, 255, 255)); // blue
            playerColors.Add(new Color32(0, 255, 100, 255)); // green
            playerColors.Add(new Color32(255, 125, 0, 255)); // orange

            continues = DEFAULT_CONTINUES;

            // InControl's InputManager events are static, so these subscriptions keep this object
            // referenced until Cleanup removes them.
            InControl.InputManager.OnDeviceDetached += OnDeviceDetached;
            InControl.InputManager.OnDeviceAttached += OnDeviceAttached;

            // Every handler added here is removed again in Cleanup; keep both lists in step when
            // adding an event.
            EventManager.AddGlobalListener<StageCompleteEvent>(HandleOnLevelComplete);
            EventManager.AddGlobalListener<OnslaughtLoopCompleteEvent>(HandleOnOnslaughtComplete);
            EventManager.AddGlobalListener<DeathEvent>(HandleOnDeath);
            EventManager.AddGlobalListener<KillEvent>(HandleOnKill);
            EventManager.AddGlobalListener<GameCompleteEvent>(HandleOnVictory);
        }

        public override void Cleanup() {
            InControl.InputManager.OnDeviceDetached -= OnDeviceDetached;
            InControl.InputManager.OnDeviceAttached -= OnDeviceAttached;

            EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleOnLevelComplete);
            EventManager.RemoveGlobalListener<OnslaughtLoopCompleteEvent>(HandleOnOnslaughtComplete);
            EventManager.RemoveGlobalListener<DeathEvent>(HandleOnDeath);
            EventManager.RemoveGlobalListener<KillEvent>(HandleOnKill);
            EventManager.RemoveGlobalListener<GameCompleteEvent>(HandleOnVictory);
        }

        /// <summary>
        /// Virtual so a platform subclass can react to controller changes in its own way; the base
        /// only plays a sound.
        /// </summary>
        protected virtual void OnDeviceAttached(InputDevice inputDevice) {
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.DeviceConnected, 1f, 1f);
        }

        protected virtual void OnDeviceDetached(InputDevice inputDevice) {
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.DeviceDisconnected, 1f, 1f);
        }

        void HandleOnLevelComplete(StageCompleteEvent e) {
            for (int i = 0; i < players.Count; i++) {
                // Retired players get no stage credit; every other listed player does, alive or
                // not.
                if (players[i].HasRetired)
                    continue;
                players[i].stats.stagesCleared++;
            }
        }

        void HandleOnOnslaughtComplete(GameEvent e) {
            // Loop completions count as cleared stages only in Onslaught mode, and only for
            // players still alive.
            if (m_GameMode != GameMode.Onslaught)
                return;

            for (int i = 0; i < players.Count; i++) {
                if (players[i].HasRetired || !players[i].m_Player.IsAlive)
                    continue;
                players[i].stats.stagesCleared++;
            }
        }

        void HandleOnVictory(GameEvent e) {
            for (int i = 0; i < players.Count; i++) {
                // A player who has retired or has no health left when the game completes is not
                // marked as having cleared it.
                if (players[i].HasRetired || players[i].Health01 <= 0f)
                    continue;
                players[i].stats.hasClearedGame = true;
                // Adds a per-character clear tally; RecordsProvider counts the overall per-mode
                // clear on the same event.
                TallyCharacterClearRecord(players[i].playerChoiceId);
            }
        }

        /// <summary>
        /// Maps game mode and choice id to a record: choices 0, 1 and 2 go to the GREY, CHEEKS and
        /// RED record of Classic, ClassicPlus or Revengeance. Any other mode or choice id tallies
        /// nothing.
        /// </summary>
        void TallyCharacterClearRecord(int characterID) {
            // this is such ass. who fucking cares. its fine.
            switch (m_GameMode) {
                case GameMode.Classic:
                switch (characterID) {
                    case 0:
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.CLASSIC_CLEARS_GREY, 1);
                    break;

                    case 1:
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.CLASSIC_CLEARS_CHEEKS, 1);
                    break;

                    case 2:
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.CLASSIC_CLEARS_RED, 1);
                    break;

                    default:
                    break;
                }
                break;

                case GameMode.ClassicPlus:
                switch (characterID) {
                    case 0:
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.CLASSIC_PLUS_CLEARS_GREY, 1);
                    break;

                    case 1:
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.CLASSIC_PLUS_CLEARS_CHEEKS, 1);
                    break;

                    case 2:
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.CLASSIC_PLUS_CLEARS_RED, 1);
                    break;

                    default:
                    break;
                }
                break;

                case GameMode.Revengeance:
                switch (characterID) {
                    case 0:
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.REVENGEANCE_CLEARS_GREY, 1);
                    break;

                    case 1:
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.REVENGEANCE_CLEARS_CHEEKS, 1);
                    break;

                    case 2:
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.REVENGEANCE_CLEARS_RED, 1);
                    break;

                    default:
                    break;
                }
                break;

                default:
                break;
            }
        }

        void HandleOnKill(KillEvent e) {
            switch (m_GameMode) {
                // Demo mode never changes stats or records.
                case GameMode.Demo:
                return;

                default:
                break;
            }

            // Only NPC deaths count as kills.
            if (e.Victim == null || !(e.Victim is NPC))
                return;

            // The lifetime KILLS and per-type records must rise once per event even when several
            // players are credited; this flag guards that.
            bool fountainTallyDone = false;
            for (int i = 0; i < players.Count; i++) {
                switch (e.m_KillType) {
                    case KillType.Cheat:
                    break;

                    case KillType.Cliff:
                    // A cliff kill with no killer credits every player; one with a killer credits
                    // only that player. With two players and a killer-less cliff kill, both
                    // players' kills go from 0 to 1 while KILLS rises by 1.
                    if (e.Killer == null || players[i].m_Player == e.Killer) {
                        if (!fountainTallyDone) {
                            TallyKillStat(e.Victim);
                            fountainTallyDone = true;
                        }

                        players[i].stats.kills += 1;
                    }
                    break;

                    default:
                    // A kill by a falling hazard or rolling boulder credits every listed player,
                    // in the same way as a killer-less cliff kill.
                    if (players[i].m_Player == e.Killer || e.Killer is FallingHazard || e.Killer is RollingBoulder) {
                        if (!fountainTallyDone) {
                            TallyKillStat(e.Victim);
                            fountainTallyDone = true;
                        }

                        players[i].stats.kills += 1;
                    }
                    break;
                }
            }
        }

        void HandleOnDeath(DeathEvent e) {
            switch (m_GameMode) {
                case GameMode.Demo:
                return;

                default:
                break;
            }

            // Uses Unity's object truth test, so a destroyed victim also returns early.
            if (!e.Victim || !e.Victim.IsPlayer)
                return;

            for (int i = 0; i < players.Count; i++) {
                if (players[i].m_Player == e.Victim) {
                    // Each matching record adds one death to the player's stats and one lifetime
                    // DEATHS tally.
                    players[i].stats.deaths++;
                    ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.DEATHS, 1);
                }
            }
        }

        // HELPERS

        public bool HasPlayerClearedGame() {
            for (int i = 0; i < players.Count; i++) {
                if (players[i].stats.hasClearedGame) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Searches by id, not by index; returns null when no player has that id.
        /// </summary>
        public PlayerInfo GetPlayerInfoOfID(int id) {
            for (int i = 0; i < players.Count; i++) {
                if (players[i].id == id) {
                    return players[i];
                }
            }

            return null;
        }

        public PlayerInfo GetPlayerInfoOfPlayer(Entity e) {
            for (int i = 0; i < players.Count; i++) {
                if (players[i].m_Player == e) {
                    return players[i];
                }
            }

            return null;
        }

        //
        // Public methods
        //

        public void CreatePlayerInfo(int i, InputDevice inputDevice) {
            // The player's index doubles as the starting choice id.
            CreatePlayerInfo(i, i, inputDevice);
        }

        public void CreatePlayerInfo(int i, int playerChoiceId, InputDevice inputDevice) {
            // Builds the record, inserts it, then runs the choice step with zero input so a clash
            // is resolved by moving forward. If player 0 holds choice 1 and player 1 is created
            // with choice 1, player 1 moves to 2.
            PlayerInfo playerInfo = new PlayerInfo(i, playerChoiceId, inputDevice);
            AddPlayer(playerInfo);
            IncrementPlayerChoiceId(i, 0f);
        }

        // PlayerInfos indices are the players[i].id
        public void AddPlayer(PlayerInfo playerInfo) {
            // An id greater than the current count is appended; any other id is inserted at index
            // id, shifting later entries up. With an empty list, id 0 goes to index 0 and then id
            // 1 to index 1, but id 2 in an empty list is appended at index 0.
            if (players.Count < playerInfo.id) {
                players.Add(playerInfo);
            } else {
                players.Insert(playerInfo.id, playerInfo);
            }
            // Each join spends one continue and queues a PlayerInfoAddedEvent carrying the id.
            RemoveContinue();
            EventManager.QueueGlobalEvent(new PlayerInfoAddedEvent(null, playerInfo.id));
        }

        public void SetPlayer(int i, Player player) {
            // Indexes the list directly rather than looking up by id.
            PlayerInfo playerInfo = Players[i];
            playerInfo.UpdatePlayer(player);

            // Duel and Onslaught start each player with 0 lives, full health and no ability
            // points; other modes carry over the values stored in PlayerInfo.
            switch (m_GameMode) {
                case GameMode.Duel:
                case GameMode.Onslaught:
                player.SetStats(0, 1, 0);
                break;
                
                default:
                player.SetStats(playerInfo.Lives, playerInfo.Health01, playerInfo.AbilityPoints);
                break;
            }

            // A player who is placed with no health and has not retired is revived at once.
            if (player.Health01 <= 0f && !playerInfo.HasRetired) {
                player.Revive_Discrete();
            }
        }

        public void SetPlayerChoiceId(int i, int id) {
            Players[i].UpdatePlayerChoiceID(id);
        }

        /// <summary> Returns the updated choice id for player i </summary>
        public int IncrementPlayerChoiceId(int playerID, float input) {
            PlayerInfo playerInfo = Players.Find(obj => obj.id == playerID);
            // An unknown id returns -1 and changes nothing.
            if (playerInfo == null)
                return -1;

            // The float input is truncated toward zero, so 0.9 adds nothing and -1.5 steps back
            // one.
            playerInfo.UpdatePlayerChoiceID(playerInfo.playerChoiceId + (int)input);

            // Players[i].playerChoiceId must be between 0 and PLAYER_CHOICE_COUNT
            if (playerInfo.playerChoiceId < 0) {
                // Wraps around: stepping back from 0 lands on 2, and stepping forward from 2 lands
                // on 0.
                playerInfo.UpdatePlayerChoiceID(PLAYER_CHOICE_COUNT - 1);
            } else if (playerInfo.playerChoiceId >= PLAYER_CHOICE_COUNT) {
                playerInfo.UpdatePlayerChoiceID(0);
            }

            // check for a match for i player and then every other player that is active
            while(IsChoiceTaken(playerID, playerInfo.playerChoiceId)) {
                // An input that truncates to zero would never move, so it is forced to a whole
                // step in its direction (forward for zero) while searching for a free pick.
                if ((int)input == 0) {
                    input = input < 0f ? -1f : 1f;
                }

                // Repeats the same step and wrap until IsChoiceTaken finds no other player holding
                // the choice. With input -1 from choice 0 the choice becomes 2, and if 2 is taken
                // it steps on to 1.
                playerInfo.UpdatePlayerChoiceID(playerInfo.playerChoiceId + (int)input);

                // Players[i].playerChoiceId must be between 0 and PLAYER_CHOICE_COUNT
                if (playerInfo.playerChoiceId < 0) {
                    playerInfo.UpdatePlayerChoiceID(PLAYER_CHOICE_COUNT - 1);
                } else if (playerInfo.playerChoiceId >= PLAYER_CHOICE_COUNT) {
                    playerInfo.UpdatePlayerChoiceID(0);
                }
            }

            return playerInfo.playerChoiceId;
        }

        public void RemovePlayer(PlayerInfo playerInfo) {
            // Everything below runs only when the record was actually in the list, so a second
            // removal does nothing.
            if (Players.Remove(playerInfo)) {
                // Detaches the device, destroys the player's scene object if it still exists,
                // drops the reference and returns the continue spent on joining.
                playerInfo.UpdateInputDevice(InputDevice.Null);
                if (playerInfo.m_Player) {
                    UnityEngine.Object.Destroy(playerInfo.m_Player.gameObject);
                }
                playerInfo.UpdatePlayer(null);
                AddContinue();
            }
        }

        public void RemovePlayer(int i) {
            // Looks up by id; an unknown id passes null on.
            RemovePlayer(GetPlayerInfoOfID(i));
        }

        /// <summary>
        /// True when any other player, matched by id, already holds choiceID; the asking player's
        /// own entry is skipped.
        /// </summary>
        bool IsChoiceTaken(int playerId, int choiceID) {
            for (int i = 0; i < Players.Count; i++) {
                if (Players[i].id == playerId)
                    continue;

                if (Players[i].playerChoiceId == choiceID) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Steps the player's choice forward by one, wrapping, until no other player holds it, then
        /// returns it. The id must belong to a listed player.
        /// </summary>
        public int GetFirstFreeChoice(int playerId) {
            PlayerInfo playerInfo = GetPlayerInfoOfID(playerId);
            while(IsChoiceTaken(playerId, playerInfo.playerChoiceId)) {
                playerInfo.UpdatePlayerChoiceID(playerInfo.playerChoiceId + 1);

                // Players[i].playerChoiceId must be between 0 and PLAYER_CHOICE_COUNT
                if (playerInfo.playerChoiceId < 0) {
                    playerInfo.UpdatePlayerChoiceID(PLAYER_CHOICE_COUNT - 1);
                } else if (playerInfo.playerChoiceId >= PLAYER_CHOICE_COUNT) {
                    playerInfo.UpdatePlayerChoiceID(0);
                }
            }

            return playerInfo.playerChoiceId;
        }

        public void RemoveContinue() {
            // No bound is checked here, so the count can drop below zero.
            Continues--;
        }

        public void AddContinue() {
            Continues++;
        }

        public virtual void ClearInputs() {
            const bool PLAY_DEVICE_DISCONNECTED_SOUND = true;
            if (PLAY_DEVICE_DISCONNECTED_SOUND) {
                // Plays the leave sound once, then detaches every listed player's input device
                // while keeping their records.
                ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PlayerLeave, 1f, 1f);
            }

            for (int i = 0; i < LocalPlayerCount; i++) {
                PlayerInfo pi = Players[i];
                if (pi == null)
                    continue;

                pi.UpdateInputDevice(InputDevice.Null);
            }
        }

        public void Clear() {
            // Empties the list and resets continues to six. Unlike RemovePlayer, it neither
            // destroys player objects nor queues an event.
            Players.Clear();
            Continues = DEFAULT_CONTINUES;
        }

        private void TallyKillStat(Entity victim) {
            // Adds one to the lifetime KILLS record and one to the record for the victim's entity
            // type.
            ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.KILLS, 1);
            ServiceLocator<RecordsProvider>.GetService().TallyKillStat(victim.m_EntityType);
        }

        /// <summary> This command allows you to print player stats of all players. </summary>
        [Command("print players", "print player info", true)]
        public static void PrintPlayers() {
            // Console commands are static, so each one fetches the live service instance.
            PlayerProvider ps = ServiceLocator<PlayerProvider>.GetService();
            string s = $"PLAYER INFO: ({ps.LocalPlayerCount})";
            for (int i = 0; i < ps.LocalPlayerCount; i++) {
                // A missing player object prints as red NULL rich text.
                s += "" +
                    $"\n  •ID = {ps.Players[i].id}, Player = {(ps.Players[i].m_Player ? ps.Players[i].m_Player.PlayerName : NULL)}" +
                    $"\n   InputDevice = {ps.Players[i].inputDevice.Name}" +
                    $"\n   Kills = {ps.Players[i].stats.kills}, Deaths = {ps.Players[i].stats.deaths}, Stages Cleared = {ps.Players[i].stats.stagesCleared}";
            }

            CUDLR.Console.Log(s);
        }

        [Command("continue+", "adds a continue", true)]
        public static void Console_AddContinue() {
            PlayerProvider ps = ServiceLocator<PlayerProvider>.GetService();
            ps.AddContinue();
            CUDLR.Console.Log("Continues now " + ps.Continues);
        }

        [Command("continue-", "removes a continue", true)]
        public static void Console_RemoveContinue() {
            PlayerProvider ps = ServiceLocator<PlayerProvider>.GetService();
            ps.RemoveContinue();
            CUDLR.Console.Log("Continues now " + ps.Continues);
        }

        [Command("entity hp", "sets entity of id's hp", true)]
        public static void SetPropHealth(string[] args) {
            // Needs an id and a value; any further arguments are ignored.
            if (args.Length < 2) {
                CUDLR.Console.Log("expected : object print <ID : int> <HP : int>");
                return;
            }

            int id;
            if (!int.TryParse(args[0], out id)) {
                Debug.LogError("Invalid input for Entity ID!");
                return;
            }

            int hp;
            if (!int.TryParse(args[1], out hp)) {
                Debug.LogError("Invalid input for HP value!");
                return;
            }

            // Only a Prop can have its health set this way; any other entity type is logged as an
            // error.
            Entity entity = EntityManager.GetEntityByID(id);
            if (entity) {
                Prop prop = entity as Prop;
                if (prop) {
                    prop.SetHealth(hp);
                    CUDLR.Console.Log($"Set {prop}'s hp to {hp}");
                } else {
                    Debug.LogError("Entity at ID " + id + " is not a Prop!");
                }
            } else {
                Debug.LogError("Entity at ID " + id + " not found!");
            }
        }

        [Command("entity lives", "sets entity of id's lives", true)]
        public static void SetPlayerLives(string[] args) {
            if (args.Length < 2) {
                CUDLR.Console.Log("expected : object print <ID : int> <Lives : int>");
                return;
            }

            int id;
            if (!int.TryParse(args[0], out id)) {
                Debug.LogError("Invalid input for Entity ID!");
                return;
            }

            int lives;
            if (!int.TryParse(args[1], out lives)) {
                Debug.LogError("Invalid input for Lives value!");
                return;
            }

            Entity entity = EntityManager.GetEntityByID(id);
            if (entity) {
                // Only a Player entity takes lives; other entity types are logged as errors.
                Player player = entity as Player;
                if (player) {
                    player.SetLives(lives);
                    CUDLR.Console.Log($"Set {player}'s lives to {lives}");
                } else {
                    Debug.LogError("Entity at ID " + id + " is not a Player!");
                }
            } else {
                Debug.LogError("Entity at ID " + id + " not found!");
            }
        }

        //
        // Properties
        //

        public int LocalPlayerCount {
            // Counts every record in the list.
            get { return Players.Count; }
        }

        public List<PlayerInfo> Players {
            get { return players; }
            protected set { players = value; }
        }

        public List<Color32> PlayerColors {
            get { return playerColors; }
        }

        protected GameMode m_GameMode {
            // Reads the mode statically from GameManager on each access, so the handlers always
            // see the current mode.
            get { return GameManager.m_GameMode; }
        }

        public int Continues {
            get { return continues; }
            protected set { continues = value; }
        }
    }
}
