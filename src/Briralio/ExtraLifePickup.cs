/*
 * Pickup that adds lives to a collecting player and heals whichever actor collects it.
 */
using UnityEngine;

namespace Briralio
{
    public class ExtraLifePickup : Pickup
    {
        [Space]
        [SerializeField] private int lives = 1;
        [SerializeField] private int healAmount = 1;

        public override void PickupEffect(Actor a)
        {
            Player p;

            // The assigned Player converts to true only when the collector is a Player. Other
            // actors skip the lives change but are still healed and get the sparkle effect.
            if (p = a as Player)
            {
                p.SetLives(p.Lives + lives);
            }

            a.ReplenishHealth(healAmount);

            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Sparkles, a.Position, 3, true);
        }

        protected override SoundType m_PickupSoundType => SoundType.ExtraLifePickup;
        protected override RecordType m_PickupRecordType => RecordType.EXTRA_LIVES_COLLECTED;
        protected override SoundType m_RevealSoundType => SoundType.ExtraLifeReveal;
    }
}
