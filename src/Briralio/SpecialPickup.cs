/*
 * Pickup that only GreySquirrel or a player can take. It grants amount ability points and heals by
 * an amount scaled from amount plus a perk bonus.
 */
namespace Briralio
{
    public sealed class SpecialPickup : Pickup
    {
        private const int HEAL_MULTIPLIER = 10;
        [UnityEngine.SerializeField] private int amount = 1;

        protected override bool IsAbleToPickup(Actor a)
        {
            return a != null && (a is GreySquirrel || a.IsPlayer) && base.IsAbleToPickup(a);
        }

        public override void PickupEffect(Actor a)
        {
            a.AddAbilityPoint(amount);
            a.ReplenishHealth(GetHealAmount());
        }

        protected override SoundType m_PickupSoundType => SoundType.SpecialPickup;
        protected override SoundType m_RevealSoundType => SoundType.FungiReveal;
        protected override RecordType m_PickupRecordType => RecordType.SPECIAL_FUNGI_COLLECTED;

        /// <summary>
        /// Heal is amount times 10 plus the perk value for COLLECT_SPECIAL_FUNGI; for example,
        /// amount 1 and perk 5 heal 15.
        /// </summary>
        private int GetHealAmount()
        {
            int perkValue = ServiceLocator<AchievementProvider>.GetService().GetPerkValue(AchievementID.COLLECT_SPECIAL_FUNGI);

            return amount * HEAL_MULTIPLIER + perkValue;
        }
    }
}
