/*
 * Pickup that applies a Confusion status. On top of the base pickup checks, it refuses Mole and
 * Fly actors and any actor that is currently thrown, slammed or knocked down.
 */
namespace Briralio
{
    public sealed class ConfusionPickup : StatusEffectPickup<Confusion>
    {
        override protected bool IsAbleToPickup(Actor a)
        {
            return  base.IsAbleToPickup(a) &&
                    a is not Mole &&
                    a is not Fly &&
                    !a.IsInState(ActionType.Thrown) &&
                    !a.IsInState(ActionType.Slammed) &&
                    !a.IsInState(ActionType.KnockedDown);
        }

        protected override SoundType m_PickupSoundType => SoundType.ConfusionPickup;
        protected override RecordType m_PickupRecordType => RecordType.CONFUSION_FUNGI_COLLECTED;
    }
}
