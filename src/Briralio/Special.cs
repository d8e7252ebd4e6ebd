/*
 * Base component for special abilities: Unity's Awake, OnEnable, OnDisable and Update call the
 * four abstract hooks that subclasses supply, with shared behaviour around them. Enabling queues
 * an ambient begin event carrying ambientColor and plays the child particle systems, and disabling
 * queues the matching end event and stops them. Engage plays every configured start sound, and
 * damage, damage type and rising particle are read-only views of serialized fields.
 */
using UnityEngine;

namespace Briralio {
    public abstract class Special : MonoBehaviour {
        [Space, SerializeField] private ParticleType risingParticle;
        [Space, SerializeField] private SoundType[] startSound;
        [Space, SerializeField] private ParticleSystem[] childParticleSystems;
        public int Damage {
            get {
                return damage;
            }
        }

        public DamageType m_DamageType {
            get {
                return damageType;
            }
        }

        public ParticleType m_ParticleType {
            get {
                return risingParticle;
            }
        }

        [Space, SerializeField] private int damage = 1;
        [SerializeField] private DamageType damageType = DamageType.Standard;

        protected abstract void AwakeSetup();
        protected abstract void m_Update(float deltaTime);
        protected abstract void Enable();
        protected abstract void Disable();

        private void Awake() {
            // Child particles are stopped before subclass setup, so they first play in OnEnable,
            // which Unity runs after Awake.
            EnableChildParticleSystems(false);
            AwakeSetup();
        }

        private void OnEnable() {
            EventManager.QueueGlobalEvent<AmbientAffectorBeginEvent>(new AmbientAffectorBeginEvent(this, ambientColor, 0f));
            Enable();
            EnableChildParticleSystems(true);
        }

        private void OnDisable() {
            EventManager.QueueGlobalEvent<AmbientAffectorEndEvent>(new AmbientAffectorEndEvent(this, 0f));
            Disable();
            EnableChildParticleSystems(false);
        }

        private void Update() {
            // Unscaled delta time keeps the ability ticking at real speed even when Time.timeScale
            // is slowed or zero.
            m_Update(Time.unscaledDeltaTime);
        }

        public virtual void Engage() {

            PlayStartSound();
        }

        private void PlayStartSound() {
            for (int i = 0; i < startSound.Length; i++) {
                ServiceLocator<SFXProvider>.GetService().EnqueueSound(startSound[i], 1f, 1f);
            }
        }

        [SerializeField] protected Color ambientColor;

        private void EnableChildParticleSystems(bool value) {
            for (int i = 0; i < childParticleSystems.Length; i++) {
                if (value) {
                    childParticleSystems[i].Play();
                }
                else {
                    childParticleSystems[i].Stop();
                }
            }
        }
    }
}
