/*
 * Counting achievement over the mole-kill tally with a goal of 350 and a perk value of 2. The
 * records tally drives the prerequisite, "tally / 350" text, progress fraction and hiding.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_WhackAMole : Achievement {
        private const int GOAL = 350;

        public Achievement_WhackAMole(float offset) : base(AchievementID.KILL_MOLES, offset) { }

        public override bool IsPreReqsMets() {
            return GetTally() >= GOAL;
        }

        public override string GetAmountValue() {
            if (HasAchieved) {
                return base.GetAmountValue();
            }
            return string.Format("{0} / {1}", GetTally(), GOAL);
        }

        public override int GetPerkValue() {
            return HasAchieved ? 2 : base.GetPerkValue();
        }

        private int GetTally() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.MOLE_KILLS);
        }

        public override string GetDescription() {
            // GOAL fills any {0} placeholder in the localized description.
            return string.Format(base.GetDescription(), GOAL);
        }
        public override bool ShouldHide => !HasAchieved && Progress01 <= 0;
        /// <summary>
        /// For example, 70 kills gives 0.2, and 350 or more clamps to 1.
        /// </summary>
        public override float Progress01 => Mathf.Clamp01(GetTally() / (float)GOAL);
    }
}
