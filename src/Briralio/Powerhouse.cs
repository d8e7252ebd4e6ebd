/*
 * Gives an actor a timed 2x speed modifier, keyed on this effect, plus periodic healing. On every
 * 30th frame, offset by m_ID, the target regains 10 health, flashes light blue and emits the
 * Berserk particle.
 */
using System;
using UnityEngine;

namespace Briralio {
    [Serializable]
    public class Powerhouse : StatusEffect {

        private static readonly Color blue = new Color(0.75f, 0.95f, 1, 1f);
        private const float SPEED_MULTIPLIER = 2f;

        public Powerhouse(float duration) : base(duration) { }

        public override bool m_Update(float deltaTime) {
            if ((m_ID + Time.frameCount) % FRAME_SKIP == 0) {
                Target.ReplenishHealth(1 * 10);
                Target.PunchScale(blue, 0.1f);
                ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Berserk, Target.GraphicPosition, 1, false);
            }

            return base.m_Update(deltaTime);
        }

        public override void Begin() {
            Target.AddSpeedModifier(this, SPEED_MULTIPLIER);
        }

        public override void End() {
            base.End();
            // base.End runs first, but the modifier is still cleared when base.End returns early
            // because the target is missing or dead.
            Target.ClearSpeedModifier(this);
        }

        public override float Duration {
            get {
                return base.Duration;
            }
        }
    }
}
