/*
 * Marks an actor as confused for a time, with no setup or teardown of its own. On every 30th
 * frame, offset by m_ID, it punches the target's scale inward in purple and queues a global
 * ConfusionEffectActiveEvent.
 */
using System;
using UnityEngine;

namespace Briralio {
    [Serializable]
    public class Confusion : StatusEffect {

        private static readonly Color purple = new Color(1, 0.0f, 0.9f, 1f);

        public Confusion(float duration) : base(duration) { }

        public override bool m_Update(float deltaTime) {
            if ((m_ID + Time.frameCount) % FRAME_SKIP == 0) {
                Target.PunchScale(purple, -0.1f);
                EventManager.QueueGlobalEvent<ConfusionEffectActiveEvent>(new ConfusionEffectActiveEvent(this, Target.GraphicPosition, 0));
            }

            return base.m_Update(deltaTime);
        }

        public override void Begin() {

        }

        public override void End() {

            base.End();
        }

        public override float Duration {
            get {
                float r = ServiceLocator<AchievementProvider>.GetService().GetPerkValue(AchievementID.COLLECT_CONFUSION_FUNGI);
                // Here the perk shortens the reported duration rather than lengthening it.
                return base.Duration - r;
            }
        }
    }
}
