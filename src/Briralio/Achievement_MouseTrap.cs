/*
 * Counting achievement over the mouse-kill tally with a goal of 800. It unlocks once the tally
 * reaches the goal, and stays hidden while unachieved and the tally is still zero.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_MouseTrap : Achievement {
        private const int GOAL = 800;
        
        public Achievement_MouseTrap(float offset) : base(AchievementID.KILL_MICE, offset) { }

        public override bool IsPreReqsMets() {
            return GetTally() >= GOAL;
        }

        /// <summary>
        /// GOAL fills any {0} placeholder in the localized description text.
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
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.MOUSE_KILLS);
        }

        public override bool ShouldHide => !HasAchieved && Progress01 <= 0;

        /// <summary>
        /// For example, 200 kills gives 0.25, and a tally past 800 clamps to 1.
        /// </summary>
        public override float Progress01 => Mathf.Clamp01(GetTally() / (float)GOAL);
    }
}
