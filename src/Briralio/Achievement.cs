/*
 * Base class for achievements. Each instance pairs an AchievementID with a float offset, and
 * subclasses supply the prerequisite test, the progress value and an optional hiding rule. Unlock
 * checks a key against the offset. The first time the key matches, it queues a notification and
 * marks the achievement achieved. The name, description and perk text come from localization keys
 * built from the ID, and the icon comes from a static ID-to-sprite table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Briralio {
    public abstract class Achievement {
        protected const string DESC_FORMAT = "{0}_DESC";
        protected const string PERK_FORMAT = "{0}_PERK";

        /// <summary>
        /// Value that Unlock compares its key against; it is set once, in the constructor.
        /// </summary>
        private readonly float offset;

        public AchievementID ID { get; private set; }
        public bool HasAchieved { get; protected set; }
        public SpriteType IconID {
            get {
                // IDs missing from the lookup table get SpriteType.None instead of throwing.
                if (spriteTypeLookup.TryGetValue(ID, out SpriteType result)) {
                    return result;
                }
                return SpriteType.None;
            }
        }

        protected Achievement(AchievementID id, float offset) {
            this.offset = offset;
            ID = id;
        }

        internal bool Unlock(float key) {
            // float.Epsilon is the smallest positive float, so this is in effect exact equality:
            // an offset of 3 accepts a key of 3 but rejects 3.0001.
            if (Mathf.Abs(key - offset) > float.Epsilon) {
                return false;
            }
            // A second matching call after unlocking returns false and sends no further
            // notification.
            if (!HasAchieved) {
                // The notification provider receives this achievement while HasAchieved is still
                // false, because SetUnlocked runs after it.
                ServiceLocator<NotificationProvider>.GetService().EnqueueMessage(this);
                SetUnlocked();
            } else {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the flag directly, with no offset check and no notification.
        /// </summary>
        internal void SetUnlocked() {
            HasAchieved = true;
        }

        public string GetName() {
            // Formatting the enum with "{0}" yields its member name, so BALANCE_IS_KEY is looked
            // up under the key BALANCE_IS_KEY.
            return string.Format("{0}", ID).GetLocalizedText();
        }

        public virtual string GetDescription() {
            // For BALANCE_IS_KEY this builds the key BALANCE_IS_KEY_DESC, and GetPerk builds
            // BALANCE_IS_KEY_PERK the same way.
            return string.Format(DESC_FORMAT, ID).GetLocalizedText();
        }

        public virtual string GetPerk() {
            return string.Format(PERK_FORMAT, ID).GetLocalizedText();
        }

        public virtual int GetPerkValue() {
            return 0;
        }

        public virtual string GetAmountValue() {
            return HasAchieved ? "Complete!" : "Incomplete";
        }

        public abstract bool IsPreReqsMets();

        public virtual bool ShouldHide => false;

        public abstract float Progress01 { get; }

        private static readonly Dictionary<AchievementID, SpriteType> spriteTypeLookup = new Dictionary<AchievementID, SpriteType> {
            {AchievementID.BALANCE_IS_KEY,SpriteType.Grey},
            {AchievementID.SIZE_MATTERS,SpriteType.Cheeks},
            {AchievementID.FIRE_AND_FURY,SpriteType.Red},
            {AchievementID.BALANCE_IS_KEY_PLUS,SpriteType.ClassicPlusClears_Grey},
            {AchievementID.SIZE_MATTERS_PLUS,SpriteType.ClassicPlusClears_Cheeks},
            {AchievementID.FIRE_AND_FURY_PLUS,SpriteType.ClassicPlusClears_Red},
            {AchievementID.REVENGEANCE_CLEAR,SpriteType.VengeanceIsMine},
            {AchievementID.ON_THE_BOARD,SpriteType.OnTheBoard},
            {AchievementID.KILL_MICE,SpriteType.Mouse},
            {AchievementID.KILL_CLUB_RATS,SpriteType.ClubRat},
            {AchievementID.KILL_SPEAR_RATS,SpriteType.SpearRat},
            {AchievementID.KILL_BEAVERS,SpriteType.Beaver},
            {AchievementID.KILL_PORCUPINES,SpriteType.Porcupine},
            {AchievementID.KILL_RACCOONS,SpriteType.Raccoon},
            {AchievementID.KILL_MOLES,SpriteType.Mole},
            {AchievementID.KILL_FROSTYS,SpriteType.Frosty},
            {AchievementID.KILL_RED_SQUIRRELS,SpriteType.RedSquirrel},
            {AchievementID.KILL_GRAY_SQUIRREL,SpriteType.GraySquirrel},
            {AchievementID.COLLECT_CHERRIES,SpriteType.Cherry},
            {AchievementID.COLLECT_SPECIAL_FUNGI,SpriteType.SpecialFungi},
            {AchievementID.COLLECT_CONFUSION_FUNGI,SpriteType.ConfusionFungi},
            {AchievementID.COLLECT_EXTRA_LIVES,SpriteType.ExtraLife},
        };
    }
}
