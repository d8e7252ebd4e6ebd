/*
 * Gives an actor a timed 1.4x speed boost, added in Begin and cleared in End with this effect as
 * the key. Each update also flashes the target orange and spawns a particle on every 30th frame,
 * offset by m_ID, before the base class counts the time down.
 */
using System;
using UnityEngine;

namespace Briralio {
    [Serializable]
    public class Berserk : StatusEffect {

        private static readonly Color orange = new Color(1, 0.5f, 0, 1f);
        private const float SPEED_MULTIPLIER = 1.4f;

        public Berserk(float duration) : base(duration) { }

        public override bool m_Update(float deltaTime) {
            if ((m_ID + Time.frameCount) % FRAME_SKIP == 0) {
                Target.PunchScale(orange, 0.1f);
                ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Berserk, Target.GraphicPosition, 1, false);
            }

            return base.m_Update(deltaTime);
        }

        public override void Begin() {
            Target.AddSpeedModifier(this, SPEED_MULTIPLIER);
        }

        public override void End() {
            base.End();
            Target.ClearSpeedModifier(this);
        }

        public override float Duration {
            get {
                // The perk only lengthens the reported duration. The base countdown in m_Update
                // reads the stored field, not this property.
                float r = ServiceLocator<AchievementProvider>.GetService().GetPerkValue(AchievementID.COLLECT_CHERRIES);
                return base.Duration + r;
            }
        }
    }
}
