using System.IO;
using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Base for per-platform controllers: sets up shared services, then the platform-specific ones,
	/// and chooses save and load folders.
	/// </summary>
	public abstract class GamePlatformController
	{	
		protected const float SAVE_DATA_MESSAGE_DURATION = 3f;
		
		// Version dir to save and load from
		private const string VERSION_DIR = "Vanilla";
		
		// Logging
		private const string LOG_TAG = "Game Platform Controller";

		public abstract void OnControllerDisconnected(int id);

		protected GamePlatformController() { }

		/// <summary>
		/// Services are registered only when Initialize succeeds; the shared ones go first so
		/// platform setup can rely on them.
		/// </summary>
		public bool Init()
		{
			bool status = Initialize();
			if(status)
			{
				SetupPerpetualServiceProviders();
				SetupMutableServiceProviders();
			}
			
			return status;
		}
		
		protected virtual bool Initialize()
		{
			return true;
		}

		public virtual void Cleanup()
		{
			// Timescale applies to the runtime, so kill it when the game is finished.
			ServiceLocator<TimescaleProvider>.GetService().Cleanup();
		}

		/// <summary>
		/// Always reports success; it does not check whether the providers actually wrote anything.
		/// </summary>
		public virtual bool SaveData()
		{
			// Achievement data. Porting this between devices
			// should be a manual process unless it is handled online.
			ServiceLocator<AchievementProvider>.GetService().Save();

			// Save the record data so the player can partake after restarting
			ServiceLocator<RecordsProvider>.GetService().Save();

			// Notify game saved
			ServiceLocator<NotificationProvider>.GetService().EnqueueMessage(MessageType.GameSaved, SAVE_DATA_MESSAGE_DURATION, 0f);
			return true;
		}

		// Providers that are usually shared amongst cross platform environments
		private void SetupPerpetualServiceProviders()
		{
			SetupService<LogProvider>(new LogProvider_Standard());
			SetupService<TimescaleProvider>(new TimescaleProvider_Standard());
			SetupService<SFXProvider>(new SFXProvider_Standard());
			// 1f is passed straight to the music provider constructor.
			SetupService<MusicProvider>(new MusicProvider_Standard(1f));
			SetupService<ParticleFXProvider>(new ParticleFXProvider_Standard());
			SetupService<PopupProvider>(new PopupProvider_Standard());
			SetupService<SettingsProvider>(new SettingsProvider_Standard());
			SetupService<DataProvider>(new DataProvider_Standard());
			SetupService<ResolutionProvider>(new ResolutionProvider());

			// The provider has a scaling speed, disable it by default for devices that don't want anything to kill usability.
			SetupService<NotificationProvider>(new NotificationProvider_Standard());
		}

		protected virtual void SetupMutableServiceProviders()
		{
			// The player provider will vary for devices that have custom methods for binding player input
			SetupService<PlayerProvider>(new PlayerProvider_Standard());

			// Some devices might want to find a way to stream this from online or export it in a way that's platform agnostic
			SetupService<SerializationProvider>(new SerializationProvider_Standard(SerializationMethod.Binary));

			// Controller rumble
			SetupService<RumbleProvider>(new RumbleProvider_InControl());

			// Keeps the cursor lock/unlock events together and enables/disables it based on the default device
			SetupService<CursorProvider>(new CursorProvider_Standard());

			// Enables storing and reading from an online service. The online access can be disabled on a per-device level.
			SetupService<AchievementProvider>(new AchievementProvider_Standard());

			// Records extraction depends on the device when storing the game data
			SetupService<RecordsProvider>(new RecordsProvider_Standard());

			// Screenshots are handled differently on a per-device basis
			SetupService<ScreenshotProvider>(new ScreenshotProvider_Standard());

			// Leaderboard data are local
			SetupService<LeaderboardProvider>(new LeaderboardProvider_Standard());
			
			// Load INI before spawning any specific settings
			SetupService<IniProvider>(new IniProvider_Standard());
		}

		/// <summary>
		/// Registering a second provider for the same type goes through the same Provide call, so
		/// later setup calls decide the final provider.
		/// </summary>
		protected void SetupService<T>( T serviceProvider ) where T : Service, new()
		{
			ServiceLocator<T>.Provide(serviceProvider);
		}

		public virtual bool HasConsoleInput()
		{
			// Standard has input
			return Input.GetKeyDown(KeyCode.BackQuote);
		}

		/// <summary>
		/// Ensures and creates the save directory associated with platform and version to store an append dir
		/// </summary>
		public virtual string GetSaveDirectory( params string[] appendDir )
		{
			// This is our one save directory, regardless of the version
			string result = Application.persistentDataPath;
			
			// Add version identifier to the save structure, but preserve all other records to be future consistant
			result = Path.Combine(result, VERSION_DIR);
			// Null or empty parts are skipped, so ("a", "", "b") gives <persistent>/Vanilla/a/b.
			foreach(string dir in appendDir)
			{
				// Append data local to this savecode
				if(!dir.IsNullOrEmpty())
				{
					result = Path.Combine(result, dir);
				}
			}
			
			// Ensure directory
			if(!Directory.Exists(result))
			{
				// CreateDirectory builds every missing parent, so nested parts need no separate
				// checks.
				Directory.CreateDirectory(result);
			}

			return result;
		}
		
		/// <summary>
		/// Unlike the other two, this one does not create the folder and takes one part only.
		/// </summary>
		public virtual string GetLegacyLoadDirectory( string appendDir )
		{
			// Legacy saves live directly under the persistent data path
			string result = Application.persistentDataPath;
			if(!appendDir.IsNullOrEmpty())
			{
				result = Path.Combine(result, appendDir);
			}
			return result;
		}

		public virtual string GetLoadDirectory( params string[] appendDir )
		{
			// Prefer the versioned directory when it exists
			string result = Application.persistentDataPath;
			
			// Add version identifier to the save structure, but preserve all other records to be future consistant
			string path = result;
			path = Path.Combine(path, VERSION_DIR);
			// Falls back to the bare persistent path when the Vanilla folder is absent, so older
			// saves still load; with it, the same parts resolve under Vanilla.
			if(Directory.Exists(path))
			{
				result = path;
			}
			
			foreach(string dir in appendDir)
			{
				// Append data local to this savecode
				if(!dir.IsNullOrEmpty())
				{
					result = Path.Combine(result, dir);
				}
			}
			
			// Ensure directory
			if(!Directory.Exists(result))
			{
				// Creates the folder even when only loading, so callers always get an existing
				// path.
				Directory.CreateDirectory(result);
			}

			return result;
		}
	}
}
