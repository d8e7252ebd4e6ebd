/*
 * Counting achievement over the club-rat-kill tally with a goal of 1000. The tally is compared for
 * the prerequisite, shown as "tally / 1000" until achieved, and divided for a clamped progress
 * fraction.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_Ratatatat : Achievement {
        private const int GOAL = 1000;

        public Achievement_Ratatatat(float offset) : base(AchievementID.KILL_CLUB_RATS, offset) { }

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
            return HasAchieved ? 1 : base.GetPerkValue();
        }

        private int GetTally() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CLUB_RAT_KILLS);
        }

        /// <summary>
        /// Visible as soon as one kill is recorded, or once achieved.
        /// </summary>
        public override bool ShouldHide => !HasAchieved && Progress01 <= 0;

        /// <summary>
        /// For example, 250 kills gives 0.25; the float cast avoids integer division.
        /// </summary>
        public override float Progress01 => Mathf.Clamp01(GetTally() / (float)GOAL);
    }
}
