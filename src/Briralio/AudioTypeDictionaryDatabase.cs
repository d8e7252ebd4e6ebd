/*
 * Asset that maps SoundType keys to AudioClipSet values in the parallel key and value lists of
 * DictionaryDatabase.
 */
using UnityEngine;

namespace Briralio
{
    [CreateAssetMenu(fileName = "Audio", menuName = "Databases/Audio", order = 1)]
    public class AudioTypeDictionaryDatabase : DictionaryDatabase<SoundType, AudioClipSet>
    {
        
    }
}
