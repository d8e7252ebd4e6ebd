/*
 * One-off achievements with no counting goal. Most prerequisites are a records tally above zero
 * for one clear type, while the on-the-board one needs a leaderboard entry in any of four game
 * modes. Progress01 is fixed at 0 for all of them. The perk value is 10 or 1 once achieved, and
 * the base 0 before that. The Plus variants stay hidden until achieved or until classic mode has
 * been beaten, and the Revengeance clear stays hidden until the on-the-board achievement is
 * unlocked.
 */
using UnityEngine;

namespace Briralio {
    public class Achievement_BalanceIsKey : Achievement {
        public Achievement_BalanceIsKey(float offset) : base(AchievementID.BALANCE_IS_KEY, offset) { }

        public override bool IsPreReqsMets() {
            // A single recorded grey classic clear is enough, and the tally is read fresh on every
            // call.
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CLASSIC_CLEARS_GREY) > 0;
        }

        public override int GetPerkValue() {
            // Before unlocking, this falls back to the base value of 0.
            return HasAchieved ? 10 : base.GetPerkValue();
        }

        /// <summary>
        /// Reports no partial progress; the base GetAmountValue gives only the complete or
        /// incomplete text.
        /// </summary>
        public override float Progress01 => 0;
    }

    public class Achievement_BalanceIsKeyPlus : Achievement {
        public Achievement_BalanceIsKeyPlus(float offset) : base(AchievementID.BALANCE_IS_KEY_PLUS, offset) { }

        public override bool IsPreReqsMets() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CLASSIC_PLUS_CLEARS_GREY) > 0;
        }

        public override int GetPerkValue() {
            return HasAchieved ? 10 : base.GetPerkValue();
        }

        /// <summary>
        /// Hidden only when both conditions fail: it is not achieved and the records do not report
        /// classic mode as beaten.
        /// </summary>
        public override bool ShouldHide => !HasAchieved && !ServiceLocator<RecordsProvider>.GetService().HasBeatenClassicMode();

        public override float Progress01 => 0;
    }

    public class Achievement_FireAndFury : Achievement {
        public Achievement_FireAndFury(float offset) : base(AchievementID.FIRE_AND_FURY, offset) { }

        public override bool IsPreReqsMets() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CLASSIC_CLEARS_RED) > 0;
        }

        public override int GetPerkValue() {
            return HasAchieved ? 10 : base.GetPerkValue();
        }

        public override float Progress01 => 0;
    }

    public class Achievement_FireAndFuryPlus : Achievement {
        public Achievement_FireAndFuryPlus(float offset) : base(AchievementID.FIRE_AND_FURY_PLUS, offset) { }

        public override bool IsPreReqsMets() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CLASSIC_PLUS_CLEARS_RED) > 0;
        }

        public override int GetPerkValue() {
            return HasAchieved ? 10 : base.GetPerkValue();
        }

        public override bool ShouldHide => !HasAchieved && !ServiceLocator<RecordsProvider>.GetService().HasBeatenClassicMode();

        public override float Progress01 => 0;
    }

    public class Achievement_OnTheBoard : Achievement {
        public Achievement_OnTheBoard(float offset) : base(AchievementID.ON_THE_BOARD, offset) { }

        public override bool IsPreReqsMets() {
            // Because of short-circuiting, later modes are queried only when earlier ones have no
            // entry; an entry in Classic alone satisfies the prerequisite.
            return ServiceLocator<LeaderboardProvider>.GetService().HasEntry(GameMode.Classic)
                || ServiceLocator<LeaderboardProvider>.GetService().HasEntry(GameMode.ClassicPlus)
                || ServiceLocator<LeaderboardProvider>.GetService().HasEntry(GameMode.Revengeance)
                || ServiceLocator<LeaderboardProvider>.GetService().HasEntry(GameMode.Onslaught);
        }

        public override int GetPerkValue() {
            return HasAchieved ? 1 : base.GetPerkValue();
        }

        public override float Progress01 => 0;
    }

    public class Achievement_RevengeanceClear : Achievement {
        public Achievement_RevengeanceClear(float offset) : base(AchievementID.REVENGEANCE_CLEAR, offset) { }

        public override bool IsPreReqsMets() {
            // Any one of the four Revengeance tallies above zero meets the prerequisite.
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.REVENGEANCE_CLEARS) > 0
                || ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.REVENGEANCE_CLEARS_GREY) > 0
                || ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.REVENGEANCE_CLEARS_CHEEKS) > 0
                || ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.REVENGEANCE_CLEARS_RED) > 0;
        }

        /// <summary>
        /// Depends only on whether ON_THE_BOARD is unlocked in the AchievementProvider, not on this
        /// achievement's own HasAchieved.
        /// </summary>
        public override bool ShouldHide => !ServiceLocator<AchievementProvider>.GetService().IsUnlocked(AchievementID.ON_THE_BOARD);

        public override int GetPerkValue() {
            return HasAchieved ? 1 : base.GetPerkValue();
        }

        public override float Progress01 => 0;
    }

    public class Achievement_SizeMatters : Achievement {
        public Achievement_SizeMatters(float offset) : base(AchievementID.SIZE_MATTERS, offset) { }

        public override bool IsPreReqsMets() {
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CLASSIC_CLEARS_CHEEKS) > 0;
        }

        public override int GetPerkValue() {
            return HasAchieved ? 10 : base.GetPerkValue();
        }

        public override float Progress01 => 0;
    }

    public class Achievement_SizeMattersPlus : Achievement {
        public Achievement_SizeMattersPlus(float offset) : base(AchievementID.SIZE_MATTERS_PLUS, offset) { }

        public override bool IsPreReqsMets() {
            // Needs a Plus-mode cheeks clear; unlike the non-Plus version, this one can also be
            // hidden by the ShouldHide rule below.
            return ServiceLocator<RecordsProvider>.GetService().GetTally(RecordType.CLASSIC_PLUS_CLEARS_CHEEKS) > 0;
        }

        public override int GetPerkValue() {
            return HasAchieved ? 10 : base.GetPerkValue();
        }

        public override bool ShouldHide => !HasAchieved && !ServiceLocator<RecordsProvider>.GetService().HasBeatenClassicMode();

        public override float Progress01 => 0;
    }
}
