/*
 * Generic pickup that applies its serialized status effect of type T to the collecting actor.
 */
namespace Briralio
{
    public abstract class StatusEffectPickup<T> : Pickup where T : StatusEffect
    {
        [UnityEngine.Space]
        [UnityEngine.SerializeField] private T statusEffect;

        public override void PickupEffect(Actor a)
        {
            a.ApplyStatusEffect(statusEffect);
        }
    }
}
