using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Swaps in Steam achievement, records and screenshot providers; everything else matches the
	/// base setup.
	/// </summary>
	public class GamePlatformController_Steam : GamePlatformController
	{
		private const string LOG_TAG = "Game Platform Controller_Steam";

		public GamePlatformController_Steam() { }

		/// <summary>
		/// Logs an error on every call yet still reports success, so Init goes on to register the
		/// services.
		/// </summary>
		protected override bool Initialize()
		{
			// This shouldn't be called because we already initialized upstream
			Debug.unityLogger.LogError(LOG_TAG, "Initializing a Steam platform controller in a non-Steam build!?");
			return true;
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}

		protected override void SetupMutableServiceProviders()
		{
			// Standard player input binding
			SetupService<PlayerProvider>(new PlayerProvider_Standard());
			
			// Binary save data
			SetupService<SerializationProvider>(new SerializationProvider_Standard(SerializationMethod.Binary));

			// Controller rumble
			SetupService<RumbleProvider>(new RumbleProvider_InControl());
			
			// Keeps the cursor lock/unlock events together
			SetupService<CursorProvider>(new CursorProvider_Standard());
			
			// We use a custom API access with Steam
			SetupService<AchievementProvider>(new AchievementProvider_Steam());
			
			// Need to submit score and load scoreboard seperately in Steam
			SetupService<RecordsProvider>(new RecordsProvider_Steam());
			
			// Screenshots are handled through Steam
			SetupService<ScreenshotProvider>(new ScreenshotProvider_Steam());
			
			// Only local leaderboard 
			SetupService<LeaderboardProvider>(new LeaderboardProvider_Standard());
			
			// Load INI before spawning any specific settings
			SetupService<IniProvider>(new IniProvider_Standard());
		}

		/// <summary>
		/// Same steps as the base; the Steam providers registered above do the saving.
		/// </summary>
		public override bool SaveData()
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

		public override void OnControllerDisconnected( int id )
		{
			
		}
	}
}
