/*
 * A Pickup whose effect replenishes the given actor's health by the inspector-set healAmount, and
 * which supplies its own sound and record types.
 */
using UnityEngine;

namespace Briralio
{
    public class HealthPickup : Pickup
    {
        [Space]

        [SerializeField]
        private int healAmount = 1;

        public override void PickupEffect(Actor a)
        {
            a.ReplenishHealth(healAmount);
        }

        protected override SoundType m_PickupSoundType => SoundType.HealthPickup;

        protected override RecordType m_PickupRecordType => RecordType.ACORNS_COLLECTED;
    }
}
