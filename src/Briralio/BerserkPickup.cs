/*
 * Pickup that applies the Berserk status, with its own sound and cherries-collected record.
 */
namespace Briralio
{
    public sealed class BerserkPickup : StatusEffectPickup<Berserk>
    {
        protected override SoundType m_PickupSoundType => SoundType.BerserkPickup;
        protected override RecordType m_PickupRecordType => RecordType.CHERRIES_COLLECTED;
    }
}
