using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Adds an asset menu entry for mapping MusicType keys to AudioClipSet values.
    /// </summary>
    [CreateAssetMenu(fileName = "Music", menuName = "Databases/Music", order = 1)]
    public class MusicTypeDictionaryDatabase : DictionaryDatabase<MusicType, AudioClipSet>
    {
        
    }
}
