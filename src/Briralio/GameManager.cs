/*
 * Runs as the persistent top-level manager that creates and drives the game instance and holds
 * global settings. On awake it builds the game instance, starts it with the desktop platform
 * controller and picks a language, falling back to English. Each Unity frame it passes unscaled
 * delta time to the game instance. Static setters and console commands change frame rate, vsync,
 * language, friendly fire, aspect and service providers. Directory helpers and application pause,
 * focus and quit callbacks go through the game instance, so they need awake setup to have run
 * first.
 */
using UnityEngine;
using System;


/// The top level manager for all other managers and the game.
namespace Briralio
{
	public sealed class GameManager : PersistentSingleton<GameManager>
	{
		/// <summary>
		/// Set once in AwakeSetup; the static members that read it without a null check throw if
		/// they run before that.
		/// </summary>
		public static GameInstance GameInstance { get; private set; }

		public static GameMode m_GameMode
		{
			get { return instance.gameMode; }
		}

		public static GameStateType m_GameState
		{
			// Reports None until AwakeSetup has created the game instance, so callers can read it
			// at any time.
			get { return (GameInstance != null) ? GameInstance.State : GameStateType.None; }
		}

		public static SystemLanguage CurrentLanguage { get; private set; }

		public static bool shouldDrawOnGui;

		public static bool friendlyFire = true;

		public static int DesiredStage;

		[SerializeField]
		private GameMode gameMode;

		private const string LOG_TAG = "Game Manager";
		private const string EMPTY = "";

		/// <summary>
		/// Number of frames queued to be skipped when the application resumes, regains focus or
		/// quits.
		/// </summary>
		private const int FRAME_SKIP = 1;

		public GameManager() { }

		protected override void AwakeSetup () 
		{
			base.AwakeSetup();

			GameInstance = new GameInstance_Briralio();
			GameInstance.Begin(new GamePlatformController_Desktop());

			// Only English is accepted, so on a system set to another language the first call
			// returns false and the English call then sets the language.
			if (!SetLanguage(Application.systemLanguage))
			{
				SetLanguage(SystemLanguage.English);
			}
		}

		protected override void Destroy () 
		{
		}

		private void Update()
		{
			float deltaTime = Time.unscaledDeltaTime;
			// Unscaled time keeps the game instance updating at real speed whatever Time.timeScale
			// is.
			GameInstance.Update(deltaTime);
		}
			
		public string GetFSMState()
		{
			return GameInstance.State.ToString();
		}

		protected override void Enable () { }
		protected override void Disable () { }

		public static void SetGameMode(GameMode mode)
		{
			// quit if no change needed
			if (mode == Singleton<GameManager>.instance.gameMode) return;

			// update and send feedback
			Singleton<GameManager>.instance.gameMode = mode;
			Debug.unityLogger.Log(LOG_TAG, string.Format("Game mode now {0}", mode));
		}
			
		private static bool SetLanguage(SystemLanguage lang)
		{
			// quit if no change needed
			if (!IsInited || CurrentLanguage == lang) return false;

			// give feedback if "unknown" received
			if (lang == SystemLanguage.Unknown)
			{
				Debug.unityLogger.Log("Unknown language...");
				return false;
			}

			// English is the only case that sets the language; every other value is logged and
			// rejected.
			switch (lang) {
			case SystemLanguage.English:
				CurrentLanguage = lang;
				break;
			default:
				Debug.unityLogger.Log(lang.ToString() + " is not supported.");
				return false;
			}

			// update and send feedback
			Debug.unityLogger.Log(LOG_TAG, string.Format("Current language now {0}.", lang.ToString()));
			// Listeners are told through a queued global event only after CurrentLanguage has
			// changed.
			EventManager.QueueGlobalEvent<LanguageChangeEvent>(new LanguageChangeEvent(Singleton<GameManager>.instance, 0f));
			return true;
		}

		public static void SetTargetFPS(int value)
		{
			// only set between 16 (8-9FPS) and 120
			value = Mathf.Clamp(value, 16, 120);
			Application.targetFrameRate = value;

			// send feedback
			Debug.unityLogger.Log(LOG_TAG, string.Format("Target Framerate now {0}.", value.ToString()));
		}

		public static void SetVSyncCount(int value)
		{
			// Values outside 0 to 2 are clamped, so -1 gives 0, which turns vsync off.
			value = Mathf.Clamp(value, 0, 2);
			QualitySettings.vSyncCount = value;

			// send feedback
			Debug.unityLogger.Log(LOG_TAG, string.Format("VSync Count now {0}.", value.ToString()));
		}

		[CUDLR.Command("target fps", "sets the target frames per second", isCheat:true)]
		public static void SetTargetFPS(string[] args)
		{
			if (args.Length < 1) { CUDLR.Console.Log("expected : object print <Target FPS int>"); return; }

			int param;
			// A failed parse leaves 0, which the int overload clamps to 16.
			int.TryParse(args[0], out param);
			SetTargetFPS(param);
		}

		[CUDLR.Command("vsync", "sets the vsync count (0-2)", isCheat:true)]
		public static void SetVSyncCount(string[] args)
		{
			if (args.Length < 1) { CUDLR.Console.Log("expected : object print <int>"); return; }

			int param;
			// A failed parse leaves 0, so bad input turns vsync off.
			int.TryParse(args[0], out param);
			SetVSyncCount(param);
		}

		[CUDLR.Command("language", "sets the current language", isCheat:true)]
		public static void SetLanguage(string[] args)
		{
			if (args.Length < 1) { CUDLR.Console.Log("expected : object print <Language>"); return; }
			string param = args[0];
			try
			{
				// Enum.Parse is case-sensitive here and also accepts numeric strings. Any unknown
				// name throws and is logged by the catch below.
				SystemLanguage language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), param);
				SetLanguage (language);
			}
			catch { Debug.unityLogger.LogError(LOG_TAG, param + " is not a valid SystemLanguage"); }
		}

		[CUDLR.Command("print game mode", "prints current game mode", isCheat:true)]
		public static void PrintGameMode()
		{
			CUDLR.Console.Log("Game Mode = " + m_GameMode.ToString());
		}

		[CUDLR.Command("print friendly fire", "prints friendly fire setting", isCheat:true)]
		public static void PrintFriendlyFire()
		{
			CUDLR.Console.Log("Friendly Fire = " + friendlyFire.ToString());
		}

		[CUDLR.Command("friendly fire", "toggles friendly fire", isCheat:true)]
		public static void ToggleFriendlyFire()
		{
			SetFriendlyFire(!friendlyFire);
		}
			
		[CUDLR.Command("sfx", "toggle soundfx", isCheat:true)]
		public static void ToggleSFX()
		{
			// Any volume above zero mutes; a muted provider is restored to full volume 1.
			if (ServiceLocator<SFXProvider>.GetService().GetVolumeLevel() > 0)
			{
				ServiceLocator<SFXProvider>.GetService().SetVolume01(0.0f);;
			}
			else
			{
				ServiceLocator<SFXProvider>.GetService().SetVolume01(1.0f);;
			}
		}
			
		[CUDLR.Command("popups", "toggle popups", isCheat:true)]
		public static void TogglePopups()
		{
			// When the locator reports a null or default popup service, the standard provider is
			// installed. Otherwise the plain PopupProvider replaces it.
			if (ServiceLocator<PopupProvider>.IsNullOrDefaultService())
			{
				SetPopups(true);
			}
			else
			{
				SetPopups(false);
			}
		}

		[CUDLR.Command("particlefx", "toggle particlefx", isCheat:true)]
		public static void ToggleParticleFX()
		{
			// Same toggle pattern as popups, switching between the standard and plain particle
			// providers.
			if (ServiceLocator<ParticleFXProvider>.IsNullOrDefaultService())
			{
				SetVFX(true);
			}
			else
			{
				SetVFX(false);
			}
		}
			
		[CUDLR.Command("music", "toggle music", isCheat:true)]
		public static void ToggleMusic()
		{
			if (ServiceLocator<MusicProvider>.GetService().GetVolumeLevel() > 0)
			{
				ServiceLocator<MusicProvider>.GetService().SetVolume01(0.0f);;
			}
			else
			{
				ServiceLocator<MusicProvider>.GetService().SetVolume01(1.0f);;
			}
		}

		[CUDLR.Command("ongui", "toggles OnGUI debug display", isCheat:true)]
		public static void ToggleOnGUI()
		{
			shouldDrawOnGui = !shouldDrawOnGui;
		}

		public static void SetFriendlyFire(bool value)
		{
			// The log entry from PrintFriendlyFire happens only on an actual change.
			if (friendlyFire == value) { return; }
			friendlyFire = value;
			PrintFriendlyFire();
		}

		public static void SetEnforceAspect(bool value)
		{
			if (ResolutionManager.FixedAspectRatio == value) { return; }

			ResolutionManager.FixedAspectRatio = value;

			// Only the first GameCamera found is updated. If there is none, only the flag changes.
			GameCamera cam = FindObjectOfType<GameCamera>();

			if (cam != null) { cam.SetFixedAspect(ResolutionManager.ASPECT_VECTOR);}
			Debug.unityLogger.Log(LOG_TAG, "Fixed Aspect now " + value);
		}

		public static void SetVFX(bool value)
		{
			// Either branch replaces the registered particle service with a new instance.
			if (value)
			{ 
				ParticleFXProvider provider = new ParticleFXProvider_Standard();
				ServiceLocator<ParticleFXProvider>.Provide(provider);
			}
			else 
			{ 
				ParticleFXProvider provider = new ParticleFXProvider();
				ServiceLocator<ParticleFXProvider>.Provide(provider);
			}
		}

		public static void SetPopups(bool value)
		{
			if (value)
			{ 
				PopupProvider provider = new PopupProvider_Standard();
				ServiceLocator<PopupProvider>.Provide(provider);
			}
			else 
			{ 
				PopupProvider provider = new PopupProvider();
				ServiceLocator<PopupProvider>.Provide(provider);
			}
		}

		public static string GetLegacyLoadDirectory(string appendDir="")
		{
			// The directory helpers delegate to the platform controller that was given to the game
			// instance in AwakeSetup.
			return GameInstance.PlatformController.GetLegacyLoadDirectory (appendDir);
		}

		public static string GetLoadDirectory(params string[] appendDir)
		{
			return GameInstance.PlatformController.GetLoadDirectory(appendDir);
		}

		public static string GetSaveDirectory(params string[] appendDir)
		{
			return GameInstance.PlatformController.GetSaveDirectory (appendDir);
		}

		private void UpdateCursorState()
		{
			ServiceLocator<CursorProvider>.GetService().UpdateCursorState();
		}

		public void OnApplicationPause(bool isPaused)
		{
			// Frame skips are queued only on resume. A large delta from the pause is likely to be
			// skipped, and the cursor is refreshed.
			if (!isPaused)
			{
				GameInstance.QueueFrameSkips(FRAME_SKIP);
				UpdateCursorState();
			}
		}

		public void OnApplicationFocus(bool hasFocus)
		{
			if (hasFocus)
			{
				GameInstance.QueueFrameSkips(FRAME_SKIP);
				UpdateCursorState();
			}
		}

		public void OnApplicationQuit()
		{
			GameInstance.QueueFrameSkips(FRAME_SKIP);
			// The game instance is ended before any behaviours are disabled.
			GameInstance.End();

			// disable all behaviors
			MonoBehaviour[] behaviors = FindObjectsOfType<MonoBehaviour>();
			// FindObjectsOfType returns only active objects, so inactive ones are left as they
			// are.
			foreach (MonoBehaviour b in behaviors) { b.enabled = false; }
		}
	}
}
