/*
 * Console command that saves achievement data through the AchievementProvider taken from the
 * service locator.
 */
namespace Briralio
{
	public static class Console_AchievementProvider
	{
		#region CUDLR Commands

		#region Debug
		[CUDLR.Command("save achievements", "saves achievement data", true)]
		public static void SaveAchievementData()
		{
			ServiceLocator<AchievementProvider>.GetService().Save();
		}
		#endregion

		#endregion
	}
}
