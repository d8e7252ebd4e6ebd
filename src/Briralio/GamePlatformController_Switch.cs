using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Registers only input, rumble and cursor providers, and turns off saving and the save
	/// folders.
	/// </summary>
	public class GamePlatformController_Switch : GamePlatformController
	{
		private const string LOG_TAG = "Game Platform Controller_Switch";

		public GamePlatformController_Switch() { }

		protected override bool Initialize()
		{
			// This shouldn't be called because we already initialized upstream
			Debug.unityLogger.LogError(LOG_TAG, "Initializing a Switch platform controller in a non-Switch build!?");
			// Reports success after logging, so service setup still runs.
			return true;
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}
		
		/// <summary>
		/// Providers the game instance updates each frame, such as screenshots and achievements,
		/// are not registered here.
		/// </summary>
		protected override void SetupMutableServiceProviders()
		{
			// For Switch, do not instantiate any providers that requires a save file
			SetupService<PlayerProvider>(new PlayerProvider_Switch());
			SetupService<RumbleProvider>(new RumbleProvider_InControl());
			SetupService<CursorProvider>(new CursorProvider_Switch());
		}

		// Saving is not supported on this platform
		public override bool SaveData()
		{
			// Returns false and saves nothing, and no save notice is shown.
			return false;
		}

		// Not used in Switch since we don't save per user
		public override string GetLoadDirectory( string[] appendDir )
		{
			// Empty string instead of a path, and no folder is created; callers must not combine
			// it into a path.
			return string.Empty;
		}
		
		// Not used in Switch since we don't save per user
		public override string GetLegacyLoadDirectory( string appendDir )
		{
			return string.Empty;
		}
		
		// Not used in Switch since we don't save per user
		public override string GetSaveDirectory( string[] appendDir )
		{
			return string.Empty;
		}

		public override void OnControllerDisconnected( int id )
		{
			
		}
	}
}
