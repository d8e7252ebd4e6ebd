/*
 * Counting achievement over the gray-squirrel-kill tally with a goal of 50. The tally is read from
 * RecordsProvider each time the prerequisite, amount text, progress or hide rule is evaluated.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_IAmBriralio : Achievement {
        private const int GOAL = 50;

        public Achievement_IAmBriralio(float offset) : base(AchievementID.KILL_GRAY_SQUIRREL, offset) { }

        public override bool IsPreReqsMets() {
            return GetTally() >= GOAL;
        }

        public override string GetDescription() {
            return string.Format(base.GetDescription(), GOAL);
        }

        public override string GetAmountValue() {
            // Once achieved, the base text replaces the "tally / 50" counter.
            if (HasAchieved) {
                return base.GetAmountValue();
            }

            return string.Format("{0} / {1}", GetTally(), GOAL);
        }

        public override int GetPerkValue() {
            return HasAchieved ? 1 : base.GetPerkValue();
        }

        private int GetTally() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.GRAY_SQUIRREL_KILLS);
        }
        public override bool ShouldHide => !HasAchieved && Progress01 <= 0;
        /// <summary>
        /// For example, 10 kills gives 0.2, and anything from 50 upward clamps to 1.
        /// </summary>
        public override float Progress01 => Mathf.Clamp01(GetTally() / (float)GOAL);
    }
}
