/*
 * Abstract base for particle emitters: Start calls the subclass's Setup, which must create the
 * emitter and set InstanceTransform before Emit is used.
 */
using UnityEngine;

namespace Briralio
{
    public abstract class ParticleSystemHandler : MonoBehaviour
    {
        protected Transform InstanceTransform { get; set; }
        public abstract float StartSpeed { get; }

        private void Start()
        {
            Setup();
        }

        protected abstract void Setup();
        public abstract void Emit(int count);
        public abstract void Emit(Vector3 pos, int count);
        public abstract void Emit(ParticleSystem.EmitParams p, int count);
    }
}
