/*
 * Counting achievement over the spear-rat-kill tally with a goal of 1500. It unlocks once the
 * tally reaches the goal, and until then reports "tally / 1500" and a clamped progress fraction.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_SwissCheese : Achievement {
        private const int GOAL = 1500;
        
        public Achievement_SwissCheese(float offset) : base(AchievementID.KILL_SPEAR_RATS, offset) { }

        public override bool IsPreReqsMets() {
            return GetTally() >= GOAL;
        }

        public override string GetDescription() {
            return string.Format(base.GetDescription(), GOAL);
        }

        public override string GetAmountValue() {
            // After achieving, this shows the base completion text instead of the counter.
            if (HasAchieved) {
                return base.GetAmountValue();
            }
            return string.Format("{0} / {1}", GetTally(), GOAL);
        }

        public override int GetPerkValue() {
            return HasAchieved ? 1 : base.GetPerkValue();
        }

        private int GetTally() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.SPEAR_RAT_KILLS);
        }

        public override bool ShouldHide => !HasAchieved && Progress01 <= 0;

        /// <summary>
        /// For example, 750 kills gives 0.5, and a tally of zero keeps it hidden.
        /// </summary>
        public override float Progress01 => Mathf.Clamp01(GetTally() / (float)GOAL);
    }
}
