using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Pool of particle systems that ParticleSystemHandler_Pool emits from.
    /// </summary>
    public class ParticleSystemPool : ComponentPool<ParticleSystem>
    {
    }
}
