/*
 * Wraps one instantiated particle system and emits bursts from it directly. Setup turns off
 * looping and play-on-awake and stops the system, so particles appear only through Emit. Emitting
 * at a position moves the whole instance there first, and the instance then stays at that position
 * for later calls.
 */
using UnityEngine;

namespace Briralio
{
    public class ParticleSystemHandler_Single : ParticleSystemHandler
    {
        [SerializeField]
        private ParticleSystem particleSystemPrefab;

        private ParticleSystem particleSystemInstance;

        protected override void Setup()
        {
            particleSystemInstance = Instantiate(particleSystemPrefab, transform);
            InstanceTransform = particleSystemInstance.transform;

            ParticleSystem.MainModule main = particleSystemInstance.main;
            main.loop = false;
            main.playOnAwake = false;
            particleSystemInstance.Stop();
        }

        public override void Emit(int count)
        {
            Emit(InstanceTransform.position, count);         
        }

        public override void Emit(ParticleSystem.EmitParams p, int count)
        {
            // The EmitParams carry their own overrides, and the instance's position is left
            // unchanged.
            particleSystemInstance.Emit(p, count);
        }

        public override void Emit(Vector3 pos, int count)
        {
            InstanceTransform.position = pos;
            particleSystemInstance.Emit(count);
        }

        public override float StartSpeed
        {
            get
            {
                // Start speed is evaluated at time 0, so for a curve or random range only that
                // sample is returned.
                return particleSystemInstance.main.startSpeed.Evaluate(0f);
            }
        }
    }
}
