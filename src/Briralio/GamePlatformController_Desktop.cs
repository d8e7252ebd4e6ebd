using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Uses the base service setup and folders unchanged.
	/// </summary>
	public class GamePlatformController_Desktop : GamePlatformController
	{
		public GamePlatformController_Desktop() { }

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
