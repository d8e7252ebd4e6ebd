/*
 * Runs the same update pass as the standard provider and also hands each achievement newly
 * unlocked there to SetSteamAchievement. It also overrides Unlock so that direct unlocks are
 * reported the same way. Because the base constructor calls Unlock to replay saved IDs, those
 * replayed unlocks are reported too.
 */
using Debug = UnityEngine.Debug;

namespace Briralio
{
	public class AchievementProvider_Steam : AchievementProvider 
	{
		public AchievementProvider_Steam()
		{
            
		}

        public override void UpdateAllAchievements()
        {
            bool hasAchievement = false;
            var enumerator = AchievementProvider.AchievementLookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Achievement achievement = enumerator.Current.Value;
                if (achievement.IsPreReqsMets())
                {
                    if (achievement.Unlock(AchievementProvider.offset.GetValue()))
                    {
                        hasAchievement = true;
                        AddUnlocked(achievement);
                        // Reported only after AddUnlocked, so the saved record already contains
                        // the achievement when it is passed on.
                        SetSteamAchievement(achievement);
                    }
                }
            }
            if (hasAchievement)
            {
                Save();
            }
        }

		private void SetSteamAchievement(Achievement achievement)
		{

		}

		/// <summary>
		/// Base first, so the saved data and the achievement are updated before reporting. An
		/// unknown ID makes the base return early and fails the lookup below, so nothing is
		/// reported.
		/// </summary>
		public override void Unlock(AchievementID iD, bool isDiscrete)
		{
			base.Unlock(iD, isDiscrete);

			Achievement achievement;
			if (AchievementProvider.AchievementLookup.TryGetValue(iD, out achievement)) 
			{
				SetSteamAchievement(achievement);
			}
		}
	}
}
