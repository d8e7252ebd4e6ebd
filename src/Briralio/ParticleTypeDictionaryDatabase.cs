using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Adds an asset menu entry for mapping ParticleType keys to ParticleSystemHandler prefabs.
    /// </summary>
    [CreateAssetMenu(fileName = "Particles", menuName = "Databases/Particles", order = 1)]
    public class ParticleTypeDictionaryDatabase : DictionaryDatabase<ParticleType, ParticleSystemHandler>
    {
        
    }
}
