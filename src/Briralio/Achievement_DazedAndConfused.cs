/*
 * Counting achievement for confusion fungi collected. The records tally is compared with a goal of
 * 50 for the prerequisite, shown as "tally / 50" until achieved, and turned into a clamped
 * progress fraction.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_DazedAndConfused : Achievement {
        private const int GOAL = 50;

        public Achievement_DazedAndConfused(float offset) : base(AchievementID.COLLECT_CONFUSION_FUNGI, offset) { }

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
            return HasAchieved ? 5 : base.GetPerkValue();
        }

        private int GetTally() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CONFUSION_FUNGI_COLLECTED);
        }
        public override bool ShouldHide => !HasAchieved && Progress01 <= 0;
        /// <summary>
        /// The float cast avoids integer division: 20 collected gives 0.4, and 75 clamps to 1. A
        /// tally of zero keeps it hidden via ShouldHide.
        /// </summary>
        public override float Progress01 => Mathf.Clamp01(GetTally() / (float)GOAL);
    }
}
