/*
 * Counting achievement over the special-fungi-collected tally with a goal of 2000, worth a perk
 * value of 10 once achieved. The count feeds the prerequisite, the "tally / 2000" text, the
 * progress fraction and the hide rule.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_MagicMushrooms : Achievement {
        private const int GOAL = 2000;
        
        public Achievement_MagicMushrooms(float offset) : base(AchievementID.COLLECT_SPECIAL_FUNGI, offset) { }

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
            return HasAchieved ? 10 : base.GetPerkValue();
        }

        private int GetTally() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.SPECIAL_FUNGI_COLLECTED);
        }
        public override bool ShouldHide => !HasAchieved && Progress01 <= 0;
        /// <summary>
        /// For example, 500 collected gives 0.25; the float cast keeps this from truncating to 0.
        /// </summary>
        public override float Progress01 => Mathf.Clamp01(GetTally() / (float)GOAL);
    }
}
