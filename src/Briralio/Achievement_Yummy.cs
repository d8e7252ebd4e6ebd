/*
 * Counting achievement over the cherries-collected tally with a goal of 300 and a perk value of 6.
 * It unlocks once the tally reaches 300, and until then reports "tally / 300" and a clamped
 * progress fraction.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_Yummy : Achievement {
        private const int GOAL = 300;
        
        public Achievement_Yummy(float offset) : base(AchievementID.COLLECT_CHERRIES, offset) { }

        public override bool IsPreReqsMets() {
            return GetTally() >= GOAL;
        }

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
            // 6 applies only once achieved; before that the base value is 0.
            return HasAchieved ? 6 : base.GetPerkValue();
        }

        private int GetTally() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CHERRIES_COLLECTED);
        }
        public override bool ShouldHide => !HasAchieved && Progress01 <= 0;
        /// <summary>
        /// For example, 150 cherries gives 0.5, and a zero tally keeps it hidden.
        /// </summary>
        public override float Progress01 => Mathf.Clamp01(GetTally() / (float)GOAL);
    }
}
