/*
 * Runs one pass over every achievement per update. Each achievement whose prerequisites are met is
 * passed the shared offset through Unlock; when Unlock returns true it is recorded in the saved
 * data. A single Save runs after the loop, and only if at least one achievement returned true.
 */
namespace Briralio
{
    public class AchievementProvider_Standard : AchievementProvider 
    {
        public AchievementProvider_Standard()
        {

        }

        public override void UpdateAllAchievements()
        {
            bool hasAchievement = false;
            var enumerator = AchievementProvider.AchievementLookup.GetEnumerator();
            while(enumerator.MoveNext ())
            {
                Achievement achievement = enumerator.Current.Value;
                if (achievement.IsPreReqsMets())
                {
                    // Only a true result records the achievement and marks that a save is needed,
                    // so repeated passes over already-handled achievements do not cause writes.
                    if(achievement.Unlock(AchievementProvider.offset.GetValue()))
                    {
                        AddUnlocked(achievement);
                        hasAchievement = true;
                    }
                }
            }
            if(hasAchievement)
            {
                Save();
            }
        }
    }
}
