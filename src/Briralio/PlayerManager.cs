/*
 * Tracks local players for a two-player game: it admits new players when they press a button,
 * hands a fresh input device to a player whose controller was unplugged, spawns their characters,
 * and raises game over from death counts. The PlayerProvider service holds the shared player list,
 * and this singleton reads and changes it. The static m_Update is driven from outside each frame
 * and forwards to LocalUpdate only in states where joining or recovery is allowed. The Start
 * coroutine subscribes to device attach and detach events, waits for any scene load to finish, and
 * then spawns characters for players who already joined. Global events feed the dead-player set
 * that the game-over checks read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CUDLR;
using InControl;

namespace Briralio
{
	public class PlayerManager : Singleton<PlayerManager> 
	{
		#region Constructor/Destructor
		/// <summary>
		/// Seeds four starting spots, one per quadrant around the origin, indexed by player slot.
		/// </summary>
		public PlayerManager()
		{
			playerPositions = new List<Vector3>
			{
				new Vector3(-1f, 1f, 0f),
				new Vector3(1f, 1f, 0f), 
				new Vector3(-1f, -1f, 0f), 
				new Vector3(1f, -1f, 0f)			
			};
			// Starting the timer at JOIN_DELAY means no join or recovery input counts during the
			// first 0.1 seconds of unscaled time.
			lastResetTimer = JOIN_DELAY;
			deadPlayers = new HashSet<Prop>();
		}
		#endregion

		#region Player Joining
		protected override void AwakeSetup()
		{
			EventManager.AddGlobalListener<GameOverCheckEvent>(HandleOnGameOverCheck);
			EventManager.AddGlobalListener<ResetInputDevicesEvent>(HandleOnResetInputDevices);
			
			EventManager.AddGlobalListener<DeathEvent>(HandleOnDeath);
			EventManager.AddGlobalListener<ReviveEvent>(HandleOnRevive);
			EventManager.AddGlobalListener<StageCompleteEvent>(HandleOnLevelComplete);
			// desktopDevice is static, so it is created once and shared across instances and with
			// the lazy DesktopInputDevice getter.
			if (desktopDevice == null) 
				desktopDevice = new InputDevice(DESKTOP);
		}
        /// <summary>
        /// Removes every listener added in AwakeSetup and the device callbacks attached in Start.
        /// </summary>
        protected override void Destroy()
		{
			EventManager.RemoveGlobalListener<GameOverCheckEvent>(HandleOnGameOverCheck);
			EventManager.RemoveGlobalListener<ResetInputDevicesEvent>(HandleOnResetInputDevices);
			EventManager.RemoveGlobalListener<DeathEvent>(HandleOnDeath);
			EventManager.RemoveGlobalListener<ReviveEvent>(HandleOnRevive);
			EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleOnLevelComplete);
			InControl.InputManager.OnDeviceDetached -= OnDeviceDetached;
			InControl.InputManager.OnDeviceAttached -= OnDeviceAttached;
		}
		IEnumerator Start()
		{
			switch (m_GameMode)
			{
				case GameMode.Duel:
					// A duel with one player or none ends at once.
					if (LocalPlayerCount <= 1)
						EventManager.QueueGlobalEvent(new GameOverEvent(this, 0));
					break;
			}
			// attach device events
			InControl.InputManager.OnDeviceDetached += OnDeviceDetached;
			InControl.InputManager.OnDeviceAttached += OnDeviceAttached;

			// a single frame must pass to allow gamemode changes to take place
			yield return YieldUtility.EndOfFrame;

			// wait for possible stage loads / gamemode changes
			while(SceneManager.IsLoading)
				yield return null;

			// player should be spawned in the place of the loaded scene
			switch (m_GameMode)
			{
				// Demo mode spawns a single desktop-driven character directly and skips the
				// per-slot spawning below.
				case GameMode.Demo:
					CreatePlayer(desktopDevice);
					yield break;
			}
			
			for (int i = 0; i < LocalPlayerCount; i++)
			{
				// Only slots that have no spawned character and have not retired get one, so
				// players kept across a scene load are not spawned twice.
				if(Players[i].m_Player == null && !Players[i].HasRetired)
					CreatePlayerFor(i);
			}
		}

		/// <summary>
		/// Static entry point for an external per-frame update; it returns before touching the
		/// instance while the singleton is still being set up.
		/// </summary>
		public static void m_Update(float unscaledDeltaTime)
		{
			// if we are setting up singleton return early
			if (!Singleton<PlayerManager>.IsInited)
				return;
			
			switch (m_GameState)
			{
				case GameStateType.Demo:
				case GameStateType.Console:
				case GameStateType.Pause:
				case GameStateType.Calendar:
				case GameStateType.GameOver:
				case GameStateType.Highscores:
				case GameStateType.SceneTransition:
					return;
			}
			
			Singleton<PlayerManager>.instance.LocalUpdate(unscaledDeltaTime);
		}
		/// <summary>
		/// Order matters: the join delay wins first, then device recovery, then joining. Recovery
		/// runs in the Special state, but the state switch below blocks joining there.
		/// </summary>
		void LocalUpdate(float unscaledDeltaTime)
		{
			if (lastResetTimer > 0)
			{
				lastResetTimer -= unscaledDeltaTime;
				return;
			}

			// When a slot has lost its device, a button press goes to that slot, and the frame
			// ends before any new join is tried.
			if (IsPlayerWithNoDevice() && RecoverUpdate())
				return;

			switch (m_GameState)
			{
				case GameStateType.Demo:
				case GameStateType.Console:
				case GameStateType.Special:
				case GameStateType.Pause:
				case GameStateType.Calendar:
				case GameStateType.GameOver:
				case GameStateType.Highscores:
				case GameStateType.SceneTransition:
					return;
			}
			
			// No new player can join once continues run out.
			if (Continues <= 0)
				return;

			if (LocalPlayerCount < MAX_PLAYERS)
			{
				if (InputManager.IsInArcade)
					JoinUpdate_Arcade();
				else
					JoinUpdate();	
			}
		}
		/// <summary>
		/// Desktop input is checked first and returns, so a desktop join and a pad join never
		/// happen in the same frame. Several pads can join in one pass, and CreatePlayerInfo stops
		/// them at MAX_PLAYERS.
		/// </summary>
		void JoinUpdate()
		{
			// JoinButton
			// if desktop button pressed
			// and desktop device is not already being used
			// create a player with the desktop device
			if (HasJoinableDesktopInput() && !IsPlayerUsingDevice(desktopDevice))
			{
				CreatePlayerInfo(desktopDevice);
				return;
			}
			
			// loop through all connected input devices in reverse order
			ReadOnlyCollection<InputDevice> inputDevices = InControl.InputManager.ActiveDevices;
			for (var i = inputDevices.Count - 1; i >= 0; i--)
			{
				if (JoinButtonWasPressedOnDevice(inputDevices[i]) && !IsPlayerUsingDevice(inputDevices[i]))
					CreatePlayerInfo(inputDevices[i]);
			}
		}
		/// <summary>
		/// Arcade seats join through synthetic devices named ARCADE_P1 and ARCADE_P2 when the keys
		/// 1 and 2 on the main row or keypad are pressed.
		/// </summary>
		void JoinUpdate_Arcade()
		{
			// join player is virtual devices
			
			// if player_0 is not occupied  
			if (!IsPlayerIDInUse(0))
			{
				// check for input from player_0
				// if keyboard 1 or numpad 1 is pressed
				if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
				{
					// instance player_0
					CreatePlayerInfo(new InputDevice(ARCADE_P1));
				}
			}
			
			// same as above (player_1)
			if (!IsPlayerIDInUse(1))
			{
				// Player two is pinned to id 1. Player one passes no id, so it takes the first
				// free slot, which is 0 whenever id 0 is unused.
				if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
					CreatePlayerInfo(new InputDevice(ARCADE_P2), 1);
			}
		}
		/// <summary>
		/// Returns true when a press was used to fill a device-less slot, which makes LocalUpdate
		/// skip joining for that frame.
		/// </summary>
		bool RecoverUpdate()
		{
			// if desktop button pressed
			// and desktop device is not already being used
			// fill a slot with a null device
			if (HasJoinableDesktopInput() && !IsPlayerUsingDevice(desktopDevice))
			{
				AssignDeviceToNull(desktopDevice);
				return true;
			}
			
			// otherwise check every input device
			// loop through all connected input devices in reverse order
			ReadOnlyCollection<InputDevice> inputDevices = InControl.InputManager.ActiveDevices;
			for (var i = inputDevices.Count - 1; i >= 0; i--)
			{
				if (JoinButtonWasPressedOnDevice(inputDevices[i]) && !IsPlayerUsingDevice(inputDevices[i]))
				{
					AssignDeviceToNull(inputDevices[i]);
					return true;
				}
			}
			return false;
		}
		bool RecoverUpdate_Switch()
		{
			for (int i = 0, count = LocalPlayerCount; i < count; i++)
			{
				PlayerInfo info = Players[i];
				if (info.inputDevice == InputDevice.Null)
					info.UpdateInputDevice(InControl.InputManager.Devices.Count <= i ? InputDevice.Null : InControl.InputManager.Devices[i]);
			}
			return true;
		}
		/// <summary>
		/// While unpaused, Space, Ctrl, Alt, Command, Return, keypad Enter, or the left or right
		/// mouse button count. While paused, only Space counts.
		/// </summary>
		bool HasJoinableDesktopInput()
		{
			// desktop player has pressed a button?
			return !ServiceLocator<TimescaleProvider>.GetService().IsPaused && (
			Input.GetKeyDown(KeyCode.Space) ||
			Input.GetKeyDown(KeyCode.LeftControl) ||
			Input.GetKeyDown(KeyCode.RightControl) ||
			Input.GetKeyDown(KeyCode.LeftAlt) ||
			Input.GetKeyDown(KeyCode.RightAlt) ||
			Input.GetKeyDown(KeyCode.LeftCommand) ||
			Input.GetKeyDown(KeyCode.RightCommand) ||
			Input.GetKeyDown(KeyCode.Return) ||
			Input.GetKeyDown(KeyCode.KeypadEnter) ||
			Input.GetMouseButtonDown(0) ||
			Input.GetMouseButtonDown(1)
			)
			||
			ServiceLocator<TimescaleProvider>.GetService().IsPaused && Input.GetKeyDown(KeyCode.Space)
			;
		}
		#endregion
		#region Player Access
		/// <summary>
		/// Matches by character reference and returns null when no player owns the actor.
		/// </summary>
		public static PlayerInfo GetPlayerInfo(Actor a)
		{
			for (int i = 0; i < Players.Count; i++)
			{
				if (a == Players[i].m_Player)
					return Players[i];
			}
			return null;
		}
		#endregion
		
		#region Event Methods
		/// <summary>
		/// Retired players who are not already counted as dead are left out of the total. Example:
		/// two players, one retired and alive and one dead gives 1 &gt;= 2 - 1, so game over is
		/// queued.
		/// </summary>
		void HandleOnGameOverCheck(GameOverCheckEvent e)
		{
			// if dead players count is at least one, and dead count is equal or greater than player count
			if (Singleton<PlayerManager>.instance.deadPlayers.Count > 0 && 
				Singleton<PlayerManager>.instance.deadPlayers.Count >= LocalPlayerCount - GetActiveRetiredPlayerCount())
			{
				// The game over is queued as an event, not raised at once.
				EventManager.QueueGlobalEvent(new GameOverEvent(Singleton<PlayerManager>.instance, 0));
			}
		}
		void HandleOnLevelComplete(GameEvent e)
		{
			for (int i = 0; i < LocalPlayerCount; i++)
				Players[i].UpdateStats();
		}
		void HandleOnResetInputDevices(ResetInputDevicesEvent e)
		{
			lastResetTimer = JOIN_DELAY;
			ServiceLocator<PlayerProvider>.GetService().ClearInputs();
		}
		/// <summary>
		/// deadPlayers is a set, so repeated deaths of one victim count once.
		/// </summary>
		void HandleOnDeath(DeathEvent e)
		{				
			if (e.Victim.IsPlayer)
			{
				switch (GameManager.m_GameMode)
				{
					case GameMode.Duel:
                        // add dead player to the hash set
                        deadPlayers.Add(e.Victim);

                        // one player remaining?
                        if (LocalPlayerCount - deadPlayers.Count <= 1)
                        {
                            EventManager.QueueGlobalEvent(new GameOverEvent(this, 0));
                        }
                        break;
					case GameMode.Onslaught:
						// add dead player to the hash set
						deadPlayers.Add(e.Victim);

						// no player remaining?
						if (LocalPlayerCount - deadPlayers.Count <= 0)
						{
							EventManager.QueueGlobalEvent(new GameOverEvent(this, 0));
						}
						break;
					default:
						deadPlayers.Add(e.Victim);
						break;
				}
			}
		}
		/// <summary>
		/// Removing the victim lets game-over checks count the revived player as alive again.
		/// </summary>
		void HandleOnRevive(ReviveEvent e)
		{
			if (e.Victim.IsPlayer)
				deadPlayers.Remove(e.Victim);
		}
		#endregion
		#region Input 
		
		bool JoinButtonWasPressedOnDevice(InputDevice inputDevice)
		{
			return inputDevice.AnyButtonWasPressed;
		}
		/// <summary>
		/// Scans only the first LocalPlayerCount entries. A match is rejected when the stored
		/// device is named DESKTOP but the one asked for is not.
		/// </summary>
		PlayerInfo FindPlayerUsingDevice(InputDevice inputDevice)
		{			
			for (int i = 0, count = LocalPlayerCount; i < count; ++i)
			{
				PlayerInfo player = Players[i];
				if (player.inputDevice == inputDevice && 
				    !(player.inputDevice.Name == DESKTOP && inputDevice.Name != DESKTOP))
					return player;
			}

			return null;
		}
		
		bool IsPlayerUsingDevice(InputDevice inputDevice)
		{
			return FindPlayerUsingDevice(inputDevice) != null;
		}
		bool IsDesktopPlayer()
		{
			return FindPlayerUsingDevice(desktopDevice) != null;
		}
		/// <summary>
		/// Rumbles the device at its index in InControl's device list to acknowledge the
		/// connection.
		/// </summary>
		void OnDeviceAttached(InputDevice inputDevice)
		{
			int id = InControl.InputManager.Devices.IndexOf(inputDevice);
			ServiceLocator<RumbleProvider>.GetService().Rumble(id, 0.5f, 1f);
		}
		/// <summary>
		/// Setting the device to InputDevice.Null marks the slot as device-less, so
		/// IsPlayerWithNoDevice turns true and the next press is routed through RecoverUpdate.
		/// </summary>
		void OnDeviceDetached(InputDevice inputDevice)
		{
			PlayerInfo player = FindPlayerUsingDevice(inputDevice);
			if (player != null)
			{
				// attach a null player so we can rejoin with the device.
				player.UpdateInputDevice(InputDevice.Null);
			}
		}
		/// <summary>
		/// Only the first device-less slot receives the device, and the join sound plays only when
		/// a slot was filled.
		/// </summary>
		void AssignDeviceToNull(InputDevice device)
		{
			// assign to newly joined player
			for (int i = 0; i < Players.Count; i++)
			{
				if (Players[i].inputDevice == InputDevice.Null)
				{
					Players[i].UpdateInputDevice(device);
					ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PlayerJoin, 1f, 1f);
					break;
				}
			}
		}
		/// <summary>
		/// Returns -1 when every player has a device.
		/// </summary>
		public static int GetFirstPlayerIdWithNoDevice()
		{
			for (int i = 0; i < Players.Count; i++)
			{
				if (Players[i].inputDevice == InputDevice.Null)
					return Players[i].id;
			}
			return -1;
		}
		#endregion
		#region Player Creation/Destruction
		/// <summary>
		/// Returns the lowest id from 0 up that no player uses, skipping retired players whose id
		/// is negative. Example: ids {1} returns 0; ids {0} returns 1; ids {0,1} runs the loop out
		/// and returns 2.
		/// </summary>
		int GetFirstAvailableSlot()
		{
			int playerCount = 0;
			for (int i = 0; i < MAX_PLAYERS; i++)
			{
                for (int j = 0; j < Players.Count; j++)
                {
                    // skip if retired
                	if (Players[j].id < 0) 
						continue;
					
                    if (Players[j].id == i)
                    {
                        playerCount++;
                        break;
                    }
                }
                if (playerCount == i) 
					return playerCount;
			}
			return playerCount;
		}
		
		bool IsPlayerWithNoDevice()
		{
			// if any player is not joined?
			for (int i = 0; i < Players.Count; i++)
			{
				if (Players[i].inputDevice == InputDevice.Null)
					return true;
			}
			return false;
		}
		bool IsPlayerIDInUse(int id)
		{
			for (int i = 0; i < Players.Count; i++)
			{
				if (Players[i].id == id)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// i indexes both the player list and the start positions, while the event carries the
		/// player's id.
		/// </summary>
		internal void CreatePlayerFor(int i)
		{
			// previous players have retired
			if (LocalPlayerCount <= i) 
				return;
			
			// subtle positional shifting of starting location
			Vector3 pos;
			switch (GameManager.m_GameMode) // special cases where we want the player to start elsewhere
			{
			case GameMode.Duel:
				pos = playerPositions[i];
				// Duel spreads the players apart horizontally. Example: slot 0 (-1,1,0) becomes
				// (-3.25,1,0).
				pos.x *= 3.25f;
				break;
			default:
				pos = playerPositions[i];
				break;
			}

			// instance the player
			Player newPlayer = InstancePlayer(pos, Players[i].playerChoiceId);

			// point the players in the specific direction based on gamemode
			switch (m_GameMode)
			{
				case GameMode.Duel:
					// Duel passes the negated x and Onslaught the raw x, so the two modes face
					// their players in opposite directions.
					newPlayer.UpdateSpriteFlip(-newPlayer.Position.x);
					break;
				case GameMode.Onslaught:
					newPlayer.UpdateSpriteFlip(newPlayer.Position.x);
					break;
				default:
					break;
			}
			
			// set the player color based on palette choice
			Avatar av = newPlayer.GetComponent<Avatar>();
			// The palette entry is chosen by the player's choice id, not by slot.
			av.SetDefaultColor(Color.white, PlayerColors[Players[i].playerChoiceId]);

			// attach inputs
			InputHandler_InControl ih = newPlayer.GetComponent<InputHandler_InControl>();
			if (!InputManager.IsInArcade)
				ih.SetInputDevice(Players[i].inputDevice);
			else
				ih.SetArcadeInputDevice(Players[i].inputDevice, Players[i].id);
			
			// add player to service
			ServiceLocator<PlayerProvider>.GetService().SetPlayer(i, newPlayer);

			// queue player added event
			EventManager.QueueGlobalEvent(new PlayerAddedEvent(this, Players[i].id, newPlayer));
		}
		
		/// <summary>
		/// Records a joined player without spawning a character. The character is created later by
		/// CreatePlayerFor from Start.
		/// </summary>
		void CreatePlayerInfo(InputDevice inputDevice, int playerId = -1)
		{
			if (LocalPlayerCount >= MAX_PLAYERS) 
				return;
            
			if (playerId < 0)
				playerId = GetFirstAvailableSlot();
			Vector3 pos = playerPositions[playerId];

            PlayerInfo playerInfo = new PlayerInfo(playerId, inputDevice);
			ServiceLocator<PlayerProvider>.GetService().AddPlayer(playerInfo);

			ServiceLocator<RumbleProvider>.GetService().Rumble(
				InControl.InputManager.Devices.IndexOf(inputDevice), 1f, 1f);
		}
		/// <summary>
		/// Used by Demo mode: it registers the player and spawns the character at once, using the
		/// same slot for position, provider entry and event id.
		/// </summary>
		void CreatePlayer(InputDevice inputDevice)
		{
			if (LocalPlayerCount >= MAX_PLAYERS) 
				return;
            
			int playerId = GetFirstAvailableSlot();
			Vector3 pos = playerPositions[playerId];

            PlayerInfo playerInfo = new PlayerInfo(playerId, inputDevice);
			ServiceLocator<PlayerProvider>.GetService().AddPlayer(playerInfo);

			// The prefab index is the first free choice for the slot, and the colour below reads
			// playerInfo.playerChoiceId.
			Player newPlayer = InstancePlayer(pos, ServiceLocator<PlayerProvider>.GetService().GetFirstFreeChoice(playerId));
			// add player to service
			ServiceLocator<PlayerProvider>.GetService().SetPlayer(playerId, newPlayer);

			// set the player color based on palette choice
			Avatar av = newPlayer.GetComponent<Avatar>();
			av.SetDefaultColor(Color.white, PlayerColors[playerInfo.playerChoiceId]);
			
			InputHandler_InControl ih = newPlayer.GetComponent<InputHandler_InControl>();
			if (InputManager.IsInArcade)
				ih.SetArcadeInputDevice(inputDevice, playerId);
			else
				ih.SetInputDevice(inputDevice);

			// set player stats
			switch (GameManager.m_GameMode)
			{
				// Duel and Onslaught start every character with 0 lives, full health and 0 ability
				// points. Other modes restore the values kept on the PlayerInfo.
				case GameMode.Duel:
				case GameMode.Onslaught:
					newPlayer.SetStats(0, 1f, 0);
					break;
				default:
					newPlayer.SetStats(playerInfo.Lives, playerInfo.Health01, playerInfo.AbilityPoints);
					break;
			}
			

			// queue player added event
			EventManager.QueueGlobalEvent(new PlayerAddedEvent(this, playerId, newPlayer));
		}
		/// <summary>
		/// index selects from playerPrefab. Demo mode ignores it and always uses demoPlayerPrefab.
		/// </summary>
		Player InstancePlayer(Vector3 pos, int index)
		{
			switch (GameManager.m_GameMode)
			{
				case GameMode.Demo:
					return Instantiate(demoPlayerPrefab, pos, Quaternion.identity) as Player;
				default:
					return Instantiate(playerPrefab[index], pos, Quaternion.identity) as Player;
			}
		}
		void RemovePlayer(PlayerInfo playerInfo)
		{
			// The leaving player's current position goes to the front of the list, which shifts
			// every later slot's start spot back by one.
			playerPositions.Insert(0, playerInfo.m_Player.transform.position);
			ServiceLocator<PlayerProvider>.GetService().RemovePlayer(playerInfo);
		}
		#endregion
		#region Info Queries

		/// <summary>
		/// Returns true as soon as one player's character lacks a full special meter.
		/// </summary>
		public static bool IsPlayerLackingSpecial()
		{
			for (int i = 0; i < Players.Count; i++)
			{
				if (!Players[i].m_Player.HasMaxSpecial)
					return true;
			}
			return false;
		}
		public static bool IsPlayerLackingHealth()
		{
			for (int i = 0; i < Players.Count; i++)
			{
				if (Players[i].m_Player.Health01 < 1f)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Counts players who retired and are not in the dead set; a retired player whose character
		/// is gone also counts. Subtracting this from the player count keeps a retired dead player
		/// from being counted twice.
		/// </summary>
		int GetActiveRetiredPlayerCount()
		{
			int retired = 0;
			for (int i = 0; i < Players.Count; i++)
			{
				if (!Players[i].HasRetired || Players[i].m_Player && deadPlayers.Contains(Players[i].m_Player))
					continue;

				retired++;
			}

			return retired;
		}
		#endregion
		#region Accessors
		static GameMode m_GameMode { get { return GameManager.m_GameMode; } }
		static GameStateType m_GameState { get { return GameManager.m_GameState; } }
		public static List<PlayerInfo> Players { get { return ServiceLocator<PlayerProvider>.GetService().Players; } }
		
		public static int LocalPlayerCount { get { return ServiceLocator<PlayerProvider>.GetService().Players.Count; } }		
		/// <summary>
		/// Created on first read if AwakeSetup has not made it yet.
		/// </summary>
		public static InputDevice DesktopInputDevice
		{ 
			get { return desktopDevice ?? (desktopDevice = new InputDevice(DESKTOP)); } 
		}
		public List<Color32> PlayerColors
		{
			get { return ServiceLocator<PlayerProvider>.GetService().PlayerColors; }
		}
		public static int Continues 
		{ 
			get { return ServiceLocator<PlayerProvider>.GetService().Continues; }
		}
		#endregion
		#region Components

		[Space]
		[SerializeField]
		Player[] playerPrefab;
		[SerializeField]
		Player demoPlayerPrefab;
		[Space]
		[SerializeField]
		List<Vector3> playerPositions;
		
		/// <summary>
		/// Seconds of unscaled time left before join and recovery input is accepted; it is reset to
		/// JOIN_DELAY on ResetInputDevicesEvent.
		/// </summary>
		float lastResetTimer;
		const float JOIN_DELAY = 0.1f; 
		
		/// <summary>
		/// Characters counted as dead for game-over checks; filled by DeathEvent and emptied by
		/// ReviveEvent.
		/// </summary>
		HashSet<Prop> deadPlayers;

		#region Instance Components
		static InputDevice desktopDevice = null;
		#endregion
		#endregion
		#region Constants
		const string ARCADE_P1 = "Arcade P1";
		const string ARCADE_P2 = "Arcade P2";
		public const int MAX_PLAYERS = 2;
		public const string DESKTOP = "Desktop";
		#endregion
	}
	
	/// <summary>
	/// Health is clamped into 0..1 (1.4 becomes 1), and kills, deaths and the two flags always
	/// start cleared.
	/// </summary>
	[System.Serializable]
	public struct PlayerStats
	{
		#region Constructor/Destructor
		public PlayerStats(int lives, float health01, int ability, int stagesCleared)
		{
			this.lives = lives;
			this.health01 = Mathf.Clamp01(health01);
			this.ability = ability;
			this.kills = 0;
			this.deaths = 0;
			this.stagesCleared = stagesCleared;
			this.isHighscore = false;
			this.hasClearedGame = false;
		}
		#endregion
		
		#region Instance Components
		[Space]
		public int lives;
		public float health01;
		public int ability;
		[Space]
		public int kills;
		public int deaths;
		[Space]
		public int stagesCleared;
		[Space]
		public bool isHighscore;
		public bool hasClearedGame;
		#endregion
	}
}
