using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;

namespace Briralio
{
	// This class creates a global game object which controls the high-level workings of the game
	// It maintains a Game State Machine, which controls what is updated and how. This is 
	// paired with persistent object management to wipe non-persistant objects at the end of a session
	// It also provides a means to save and load persistent data.
	public class GameInstance_Briralio : GameInstance
	{
		/// <summary>
		/// The state machine is a stack: pause, console, special and transition states are pushed
		/// over the running state and popped to return to it.
		/// </summary>
		private FSM<float> fsm;
		private float stateTimer;
		/// <summary>
		/// Maps each game state type to the one FSMState instance built for it; the state and
		/// handler checks compare instances by reference against this table.
		/// </summary>
		private Dictionary<GameStateType, FSMState<float>> fsmStateLookup;
		
		public static bool isConsoleAvailable;

		public GameMode m_GameMode { get { return GameManager.m_GameMode; } }
		public override GameStateType State
		{
			get
			{
				// Find the fsm state that matches the current fsm state
				if(fsmStateLookup != null)
				{
					foreach(var pair in fsmStateLookup)
					{
						// Reference comparison against the table, so a state pushed from outside
						// the table reports as None.
						if(pair.Value == fsm.Peek())
						{
							return pair.Key;
						}
					}
				}

				// Default
				return GameStateType.None;
			}
		}
		/// <summary>
		/// Stays false until SetupFSM has built the table and pushed a first state.
		/// </summary>
		public override bool IsInitialized { get { return State != GameStateType.None; } }

		/// <summary>
		/// The cheat flag is static, so once set it stays set for every instance until the process
		/// ends.
		/// </summary>
		public override bool IsConsoleAvailable => Application.isEditor || Debug.isDebugBuild || platformController is GamePlatformController_Arcade || isConsoleAvailable;

		// Controller
		private const int DEVICE_CHANGE_FRAME_SKIPS = 2;
		
		// Providers
		private NotificationProvider MessageProvider { get { return ServiceLocator<NotificationProvider>.GetService(); } }

		// Database
		private const string DATABASES_DIRECTORY = "Databases";
		
		// Logging
		private const string LOG_TAG = "Game Instance_Briralio";

		public GameInstance_Briralio() : base() { }

		// Get the Database, load components, prepare game
		public override bool Begin( GamePlatformController platform )
		{
			// Prepare the game manager to initialize and store the systems being implemented
			platformController = platform;

			// The platform controller provides access to required services
			if(!platform.Init())
			{
				// A failed platform init leaves the databases unloaded, the events unsubscribed
				// and no state machine, so IsInitialized stays false.
				return false;
			}
			Debug.unityLogger.Log(LOG_TAG, "Successfully initialized " + platform);

			// Load the databases locally
			SetupDatabase();

			// Subscribe to game events
			SubscribeLifetimeEvents(true);

			// Set up the state machine with the initial state
			SetupFSM();

			// Success
			return true;
		}

		/// <summary>
		/// Subscribe and unsubscribe must stay mirror images; a handler left out of the removal
		/// branch keeps firing after End.
		/// </summary>
		private void SubscribeLifetimeEvents( bool shouldSubscribe )
		{
			if(shouldSubscribe)
			{
				InControl.InputManager.OnDeviceAttached += InputManager_OnDeviceAttached;
				InControl.InputManager.OnDeviceDetached += InputManager_OnDeviceDetached;
				InputManager.OnCheat += InputManager_OnCheat;
				
				// Persistent events
				EventManager.AddGlobalListener<SaveGameEvent>(HandleSaveGame);
				EventManager.AddGlobalListener<StageCompleteEvent>(HandleOnStageCleared);
				EventManager.AddGlobalListener<GameOverEvent>(HandleOnGameOver);
				EventManager.AddGlobalListener<GameAbortedEvent>(HandleOnGameAborted);

				// Game events
				EventManager.AddGlobalListener<PauseEvent>(HandleOnPause);
				EventManager.AddGlobalListener<ResumeEvent>(HandleOnResume);

				EventManager.AddGlobalListener<SceneChangeBeginEvent>(HandleOnSceneChangeBegin);
				EventManager.AddGlobalListener<SceneChangeEndEvent>(HandleOnSceneChangeEnd);
				
				EventManager.AddGlobalListener<SpecialBeginEvent>(HandleOnSpecialBegin);
				EventManager.AddGlobalListener<SpecialEndEvent>(HandleOnSpecialEnd);
			}
			else
			{
				InControl.InputManager.OnDeviceAttached -= InputManager_OnDeviceAttached;
				InControl.InputManager.OnDeviceDetached -= InputManager_OnDeviceDetached;
				InputManager.OnCheat -= InputManager_OnCheat;
				
				// Persistent events
				EventManager.RemoveGlobalListener<SaveGameEvent>(HandleSaveGame);
				EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleOnStageCleared);
				EventManager.RemoveGlobalListener<GameOverEvent>(HandleOnGameOver);
				EventManager.RemoveGlobalListener<GameAbortedEvent>(HandleOnGameAborted);
				
				// Game events
				EventManager.RemoveGlobalListener<PauseEvent>(HandleOnPause);
				EventManager.RemoveGlobalListener<ResumeEvent>(HandleOnResume);
				
				EventManager.RemoveGlobalListener<SceneChangeBeginEvent>(HandleOnSceneChangeBegin);
				EventManager.RemoveGlobalListener<SceneChangeEndEvent>(HandleOnSceneChangeEnd);
				
				EventManager.RemoveGlobalListener<SpecialBeginEvent>(HandleOnSpecialBegin);
				EventManager.RemoveGlobalListener<SpecialEndEvent>(HandleOnSpecialEnd);
			}
		}

		// Load database files
		void SetupDatabase()
		{
			// Loads every text asset in the folder in whatever order Resources returns; each file
			// is fed to the same database instance.
			TextAsset[] files = Resources.LoadAll<TextAsset>(DATABASES_DIRECTORY);
			for (int i = 0; i < files.Length; ++i)
			{
				Databases.Database.Instance.ReadDatabaseFileText(files[i].text);
			}
		}

		// Kill the game
		public override void End()
		{
			SubscribeLifetimeEvents(false);
			if(platformController != null)
			{
				platformController.Cleanup();
			}
		}

		/* Game States *//////////////////////////
		/*/////////////////////////////////////*/
		/*/////////////////////////////////////*/
		/*/////////////////////////////////////*/
		/*/////////////////////////////////////*/
		// Create state machine
		void SetupFSM()
		{
			// Instantiate FSM and give it an initial game state
			fsm = new FSM<float>();
			
			// Create lookup for game mode -> fsm state
			fsmStateLookup = new Dictionary<GameStateType, FSMState<float>>(new GameStateTypeComparer())
			{
				// Runtime
				{ GameStateType.Game, new FSMState<float>(GameSession_State, GameSession_Enter, null) },
				{ GameStateType.Special, new FSMState<float>(Special_State, Special_Enter, Special_Exit) },
				{ GameStateType.Demo, new FSMState<float>(DemoSession_State, null, null) },
				
				// Navigation
				{ GameStateType.MenuScene, new FSMState<float>(MenuScene_State, MenuScene_Enter, null) },
				{ GameStateType.SceneTransition, new FSMState<float>(SceneTransition_State, SceneTransition_Enter, null) },
				
				// End states
				{ GameStateType.Calendar, new FSMState<float>(Calendar_State, null, null) },
				{ GameStateType.GameOver, new FSMState<float>(GameOver_State, null, null) },
				{ GameStateType.Pause, new FSMState<float>(Pause_State, Pause_Enter, Pause_Exit) },
				{ GameStateType.Console, new FSMState<float>(Console_State, Console_Enter, Console_Exit) },
			};

			// The first state depends on the scene already open, so starting the game from a
			// gameplay scene skips the menu.
			if(IsInGameplayScene())
			{
				fsm.PushState(fsmStateLookup[GameStateType.Game]);
			}
			else
			{
				fsm.PushState(fsmStateLookup[GameStateType.MenuScene]);
			}
		}

		// Update the relevant subsystems
		public override void Update( float unscaledDeltaTime )
		{
			// Clear inputs if the device has changed
			if(CalculateFrameSkips())
			{
				// While the frame skips run, inputs are cleared and the frame gets zero delta
				// time, so a new or removed device cannot trigger stale presses or a time jump.
				InControl.InputManager.ClearInputState();
				unscaledDeltaTime = 0f;
			}

			// Process events
			EventManager.m_Update();

			// Update current game state
			fsm.m_Update(unscaledDeltaTime);

			// Update global service providers
			UpdateServiceProviders(unscaledDeltaTime);
		}

		/// <summary>
		/// Empty; the base class requires an override.
		/// </summary>
		public override void LateUpdate()
		{

		}

		#region Service Providers

		/// <summary>
		/// Runs after the state update every frame, including frames whose delta was zeroed by
		/// device frame skips.
		/// </summary>
		private void UpdateServiceProviders( float unscaledDeltaTime )
		{
			// Screenshot handling is told whether the console is available, so it follows the same
			// debug or cheat gate.
			ServiceLocator<ScreenshotProvider>.GetService().m_Update(IsConsoleAvailable);
			ServiceLocator<SFXProvider>.GetService().m_Update();
			ServiceLocator<MusicProvider>.GetService().m_Update();
			ServiceLocator<ParticleFXProvider>.GetService().m_Update();
			ServiceLocator<PopupProvider>.GetService().m_Update();
			ServiceLocator<TimescaleProvider>.GetService().m_Update();
			ServiceLocator<AchievementProvider>.GetService().m_Update();
			ServiceLocator<NotificationProvider>.GetService().m_Update(unscaledDeltaTime);
			ServiceLocator<RumbleProvider>.GetService().m_Update(unscaledDeltaTime);
			ServiceLocator<CursorProvider>.GetService().Update();
		}

		#endregion

		#region Event Handlers

		private void InputManager_OnDeviceAttached( InputDevice obj )
		{
			// A device change zeroes the next 2 frames of input and delta time, and also clears
			// input straight away.
			QueueFrameSkips(DEVICE_CHANGE_FRAME_SKIPS);
			InControl.InputManager.ClearInputState();
		}

		private void InputManager_OnDeviceDetached( InputDevice obj )
		{
			QueueFrameSkips(DEVICE_CHANGE_FRAME_SKIPS);
			InControl.InputManager.ClearInputState();
		}

		// Receive save game event
		void HandleSaveGame( SaveGameEvent e )
		{
			Save();
		}

		// Receive event of a special starting
		void HandleOnSpecialBegin( GameEvent e )
		{
			// Guards against stacking a second special state when begin events repeat.
			if(fsm.Peek() != fsmStateLookup[GameStateType.Special])
			{
				fsm.PushState(fsmStateLookup[GameStateType.Special]);
			}
		}

		// Receive cheat input that unlocks the console
		void InputManager_OnCheat( object sender, System.EventArgs e )
		{
			if(!isConsoleAvailable)
			{
				// The sound plays only on the first unlock; later cheat inputs are silent.
				ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.BerserkPickup, 1f, 1f);
			}
			isConsoleAvailable = true;
		}

		// Finished with special
		void HandleOnSpecialEnd( GameEvent e )
		{
			// Do nothing. The special state pops itself once no special is active.
		}

		// Stage win
		void HandleOnStageCleared( GameEvent e )
		{
			// On the last stage of the current mode the game-complete event goes out in addition
			// to the calendar and save steps below.
			if(SceneManager.GetCurrentSceneID() == GetLastStageID())
			{
				EventManager.QueueGlobalEvent(new GameCompleteEvent(this, 0f));
			}
			
			// This is called either when the run is finished, or when we die
			fsm.PushState(fsmStateLookup[GameStateType.Calendar]);
			
			// Save that we were here
			EventManager.QueueGlobalEvent(new SaveGameEvent(this, 0f));
		}

		/// <summary>
		/// Revengeance ends on stage 8; every other mode, Demo included, ends on classic stage 4-2.
		/// </summary>
		private SceneID GetLastStageID()
		{
			switch(m_GameMode)
			{
				case GameMode.Revengeance: return SceneID.RevengeanceStage8;
				default: return SceneID.ClassicStage4_2;
			}
		}

		// Finished with game completely
		void HandleOnGameAborted( GameEvent e )
		{
			// Save that we were here
			Save();
		}

		// Receive event of player dying
		void HandleOnGameOver( GameOverEvent e )
		{
			// The player might die while the player is waiting for the calendar screen to transition into another scene
			if(!IsInGameplayScene()) { return; }
			
			// Save the game record here
			Save();
			
			// Start transition into the record screen that shows player's performance
			fsm.PushState(fsmStateLookup[GameStateType.GameOver]);
		}

		// Receive event to pause the game
		void HandleOnPause( GameEvent e )
		{
			// Pushes unconditionally, so two pause events stack two pause states and one resume
			// pops only one.
			fsm.PushState(fsmStateLookup[GameStateType.Pause]);
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PauseEnter, 1f, 1f);
		}

		// Receive event to resume the game
		void HandleOnResume( GameEvent e )
		{
			// Resume only acts when pause is on top; a resume sent while the console or another
			// state is above it is ignored.
			if(fsm.Peek() == fsmStateLookup[GameStateType.Pause])
			{
				ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PauseExit, 1f, 1f);
				fsm.PopState(1);
			}
		}

		/// <summary>
		/// Pushed over the current state; the end handler clears the whole stack, so what was under
		/// it does not come back.
		/// </summary>
		void HandleOnSceneChangeBegin( GameEvent e )
		{
			fsm.PushState(fsmStateLookup[GameStateType.SceneTransition]);
		}

		/// <summary>
		/// Rebuilds the stack from scratch for the new scene; Exit callbacks of every popped state
		/// run, so a pending pause resumes time and relocks the cursor.
		/// </summary>
		void HandleOnSceneChangeEnd( SceneChangeEndEvent e )
		{
			// Pop everything so we can push a new state
			while(fsm.StateCount > 0)
			{
				fsm.PopState(1);
			}
			
			// Valid gameplay scene
			if(IsInGameplayScene())
			{
				// Demo mode gets the demo state, which runs no input or player update.
				if(m_GameMode == GameMode.Demo)
				{
					fsm.PushState(fsmStateLookup[GameStateType.Demo]);
				}
				else
				{
					fsm.PushState(fsmStateLookup[GameStateType.Game]);
				}
			}
			// Invalid gameplay scene
			else
			{
				fsm.PushState(fsmStateLookup[GameStateType.MenuScene]);
			}
		}
		#endregion

		/* Scene Specific States *//////////////////////////
		/*/////////////////////////////////////*/
		/*/////////////////////////////////////*/
		/*/////////////////////////////////////*/
		/*/////////////////////////////////////*/
		#region Main Menu System
		// Enter
		void MenuScene_Enter()
		{
		}

		// Controls what is enabled/disabled in the current run state
		void MenuScene_State( float deltaTime )
		{
			// Console
			if(HasConsoleInput())
			{
				fsm.PushState(fsmStateLookup[GameStateType.Console]);
				return;
			}

			// Menus run on scaled time, so a paused timescale also freezes menu entities.
			deltaTime *= Time.timeScale;
			InputManager.m_Update(deltaTime);
			EntityManager.m_Update(deltaTime);
			ShaderManager.m_Update();
		}
		#endregion

		#region Game System
		void GameSession_Enter()
		{
		}

		// Controls what is enabled/disabled in the current run state
		void GameSession_State( float deltaTime )
		{
			// Console
			if(HasConsoleInput())
			{
				// The console pushes on top and returns at once, so no gameplay systems update on
				// the frame it opens.
				fsm.PushState(fsmStateLookup[GameStateType.Console]);
				return;
			}

			// Replace input delta time with scaled value for any animating inputs happening at the moment
			float playerDeltaTime = deltaTime;
			// Player and lighting keep unscaled time while input and entities use scaled time, so
			// slow motion does not slow the player.
			deltaTime *= Time.timeScale;
			
			InputManager.m_Update(deltaTime);
			
			PlayerManager.m_Update(playerDeltaTime);
			EntityManager.m_Update(deltaTime);
			
			// Battle sequences
			BattleManager.m_Update();
			LightManager.m_Update(playerDeltaTime);
			ShaderManager.m_Update();
		}

		/// <summary>
		/// Leaves after 30 seconds since the scene loaded or on any key press, by asking for a
		/// change to the title scene.
		/// </summary>
		void DemoSession_State( float deltaTime )
		{
			// This should automatically transition back to the menu screen after x amount of seconds
			if(Time.timeSinceLevelLoad > 30f || Input.anyKeyDown)
			{
				// The scene change is only requested here, so this state keeps running and may
				// queue the request on more than one frame.
				EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, SceneID.Title, 0f));
				return;
			}

			float playerDeltaTime = deltaTime;
			deltaTime *= Time.timeScale;
			EntityManager.m_Update(deltaTime);
			
			// Battle sequences
			BattleManager.m_Update();
			LightManager.m_Update(playerDeltaTime);
			ShaderManager.m_Update();
		}

		void Special_Enter()
		{
		}

		void Special_Exit()
		{
		}
			
		void Special_State( float deltaTime )
		{
			// Console
			if(HasConsoleInput())
			{
				fsm.PushState(fsmStateLookup[GameStateType.Console]);
				return;
			}

			// Entities get zero delta, so they are refreshed but do not advance while the special
			// plays.
			EntityManager.m_Update(0f); // Use the delta time to run a frame even while the game is passing through a pause state
			ShaderManager.m_Update();
			LightManager.m_Update(deltaTime);
			if(!SpecialsManager.HasActiveSpecial)
			{
				// The special state removes itself once no special is active, which is why the end
				// event handler does nothing.
				fsm.PopState(1);
			}
		}
		#endregion
			
		#region Navigation System
		#region Transition System
		void SceneTransition_Enter()
		{
		}

		// Update the haze animation
		void SceneTransition_State( float deltaTime )
		{
			ShaderManager.m_Update();
		}
		#endregion
		#endregion
		/* End States *//////////////////////////
		/*/////////////////////////////////////*/
		/*/////////////////////////////////////*/
		/*/////////////////////////////////////*/
		/*/////////////////////////////////////*/
		#region Calendar System

		// Entities are still allowed to update inside the record state to extract the records
		void Calendar_State( float deltaTime )
		{
			// Only the players are updated during the record state
			deltaTime *= Time.timeScale;
			// Only players advance here, on scaled time; other entities are frozen.
			EntityManager.m_PlayersUpdate(deltaTime);
		}
		#endregion
		#region GameOver States
		void GameOver_State( float deltaTime )
		{
			// Zero delta keeps entities refreshed without advancing them.
			EntityManager.m_Update(0);
		}
		#endregion
		#region Pause System

		// Enter pause system
		void Pause_Enter()
		{
			// Pause_Exit reverses both calls; they pass this instance, so the providers can pair
			// the lock and unlock by owner.
			ServiceLocator<CursorProvider>.GetService().UnlockCursor(this);
			ServiceLocator<TimescaleProvider>.GetService().Pause(this);
		}

		// Controls what is enabled/disabled in the current run state
		void Pause_State( float deltaTime )
		{
			// Console
			if(HasConsoleInput())
			{
				fsm.PushState(fsmStateLookup[GameStateType.Console]);
				return;
			}
		
			deltaTime *= Time.timeScale;
			InputManager.m_Update(deltaTime);
			// Player update uses scaled time here; under a paused timescale the delta is zero.
			PlayerManager.m_Update(deltaTime);
		}

		// Exit pause system
		void Pause_Exit()
		{
			ServiceLocator<CursorProvider>.GetService().LockCursor(this);
			ServiceLocator<TimescaleProvider>.GetService().Resume(this);
		}
		#endregion

		#region Console System

		// Enter console system
		void Console_Enter()
		{
			// Enter and exit both toggle, so the console is only shown while this state is on the
			// stack.
			Console.ToggleConsole();
		}

		// Controls what is enabled/disabled in the current run state
		void Console_State( float deltaTime )
		{
			// Break out
			if(HasConsoleInput() || !Console.IsOpen)
			{
				// The same key that opened the console closes it, as does the "exit" command;
				// popping runs Console_Exit, which toggles it off if still open.
				fsm.PopState(1);
			}
		}

		// Exit console system
		void Console_Exit()
		{
			if(Console.IsOpen) Console.ToggleConsole();
		}
		#endregion

		private bool HasConsoleInput()
		{
			// The platform controller is asked only when the console is enabled, so platforms
			// without a console key are never queried otherwise.
			return IsConsoleAvailable && platformController.HasConsoleInput();
		}

		// Get the current FSM state as a string
		public string GetFSMState()
		{
			// Find the fsm state that matches the current fsm state
			foreach(var pair in fsmStateLookup)
			{
				if(pair.Value == fsm.Peek())
				{
					return pair.Key.ToString();
				}
			}

			// Default
			return "<color=red>NULL</color>";
		}

		// Current scene is in gameplay
		private bool IsInGameplayScene()
		{
			// Every scene not listed counts as gameplay, so a new menu scene must be added here or
			// it will run the game state.
			switch(SceneManager.GetCurrentSceneID())
			{
				case SceneID.Title:
				case SceneID.PlayerSelect:
				case SceneID.ScoreTally:
				case SceneID.Splash: return false;
			}
			return true;
		}
	}
}
