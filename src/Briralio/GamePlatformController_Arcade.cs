using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Arcade differs from the base mainly by its cursor provider and by leaving out rumble; having
	/// this controller also makes the console available.
	/// </summary>
	public class GamePlatformController_Arcade : GamePlatformController
	{
		public GamePlatformController_Arcade() { }

		/// <summary>
		/// No rumble provider is registered here, yet the game instance updates RumbleProvider
		/// every frame, so that lookup must still resolve for this platform.
		/// </summary>
		protected override void SetupMutableServiceProviders()
		{
			// The player provider will vary for devices that have custom methods for binding player input
			SetupService<PlayerProvider>(new PlayerProvider_Standard());

			// Some devices might want to find a way to stream this from online or export it in a way that's platform agnostic
			SetupService<SerializationProvider>(new SerializationProvider_Standard(SerializationMethod.Binary));

			// Keeps the cursor lock/unlock events together and enables/disables it based on the default device
			SetupService<CursorProvider>(new CursorProvider_Arcade());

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

		protected override bool Initialize()
		{
			return base.Initialize();
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}

		/// <summary>
		/// Same steps as the base SaveData.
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
