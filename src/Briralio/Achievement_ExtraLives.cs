/*
 * Counting achievement over the extra-lives-collected tally with a goal of 100. It unlocks once
 * the tally reaches the goal and grants a perk value of 1.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_ExtraLives : Achievement {
        private const int GOAL = 100;
        
        public Achievement_ExtraLives(float offset) : base(AchievementID.COLLECT_EXTRA_LIVES, offset) { }

        public override bool IsPreReqsMets() {
            return GetTally() >= GOAL;
        }

        /// <summary>
        /// GOAL is passed as the format argument, so a {0} placeholder in the localized description
        /// shows 100.
        /// </summary>
        public override string GetDescription() {
            return string.Format(base.GetDescription(), GOAL);
        }

        public override string GetAmountValue() {
            if (HasAchieved) {
                return base.GetAmountValue();
            }
            return string.Format("{0} / {1}", GetTally(), GOAL);
        }

        public override int GetPerkValue() {
            return HasAchieved ? 1 : base.GetPerkValue();
        }

        private int GetTally() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.EXTRA_LIVES_COLLECTED);
        }
        public override bool ShouldHide => !HasAchieved && Progress01 <= 0;
        /// <summary>
        /// For example, 30 lives gives 0.3, and 0 lives leaves it hidden unless already achieved.
        /// </summary>
        public override float Progress01 => Mathf.Clamp01(GetTally() / (float)GOAL);
    }
}
