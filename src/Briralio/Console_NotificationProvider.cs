/*
 * Console command that builds a notification message from its arguments and queues it on the
 * NotificationProvider from the service locator, shown with the Acorn sprite and a 5.0 value.
 */
namespace Briralio
{
	public static class Console_NotificationProvider
	{
		#region CUDLR Commands

		#region Debug
		[CUDLR.Command("notify", "display a notification", true)]
		public static void DisplayNotification(string[] args)
		{
            // With no arguments, an empty message is still queued, using SpriteType.None instead
            // of the Acorn sprite.
            if (args.Length <= 0)
            {
                ServiceLocator<NotificationProvider>.GetService().EnqueueMessage(string.Empty, string.Empty, SpriteType.None, 5.0f, 0.0f);
                return;
            }

            string fullMessage = string.Empty;

            for (int i = 0; i < args.Length; i++)
            {
                // Arguments are joined with no separator, so {"a", "b"} becomes "ab".
                fullMessage += args[i];
            }

            ServiceLocator<NotificationProvider>.GetService().EnqueueMessage(fullMessage, string.Empty, SpriteType.Acorn, 5.0f, 0.0f);
		}
		#endregion

		#endregion
	}
}
