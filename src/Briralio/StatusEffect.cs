/*
 * Base for timed effects on an actor. Each instance gets a unique ID from an interlocked counter,
 * and m_Update counts the duration field down, calling End and returning false once it is at or
 * below zero. SetActor must run before anything uses Target, and ForceEnd zeroes the time so the
 * next update ends the effect.
 */
using System;
using System.Threading;
using UnityEngine;

namespace Briralio {
    [Serializable]
    public abstract class StatusEffect {

        protected const float FRAME_SKIP = 30;

        public int m_ID { get; private set; }
        public Actor Target { get; private set; }
        public virtual float Duration {
            get {
                return duration;
            }
        }

        private static int counter = 0;
        [SerializeField] protected float duration = 5f;

        protected StatusEffect(float duration) {
            m_ID = GetUniqueID();
            this.duration = duration;
        }

        public virtual bool m_Update(float deltaTime) {
            // The check comes before the subtraction. With 0.02 left and a deltaTime of 0.05, this
            // call returns true and leaves -0.03, and the next call ends the effect.
            if (duration <= 0) {
                End();
                return false;
            }
            duration -= deltaTime;
            return true;
        }

        public abstract void Begin();
        public virtual void End() {
            // A missing or dead target gets no recover sound or particle.
            if (!Target || !Target.IsAlive) {
                return;
            }
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.StatusRecover, Target.Position);
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.StatusRecover, Target.Position, 1, false);
        }

        public void ForceEnd() {
            duration = 0;
        }

        public void SetActor(Actor a) {
            Target = a;
        }

        public void AppendDuration(float f) {
            // Keeps the longer time, so reapplying never shortens it: with 3 left, an f of 2 keeps
            // 3 and an f of 5 gives 5.
            duration = Mathf.Max(f, duration);
        }

        public void SetDuration(float f) {
            duration = f;
        }

        private static int GetUniqueID() {
            return Interlocked.Increment(ref counter);
        }
    }
}
