using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Adds an asset menu entry for mapping SpriteType keys to Sprite values.
    /// </summary>
    [CreateAssetMenu(fileName = "Sprites", menuName = "Databases/Sprites", order = 1)]
    public class SpriteTypeDictionaryDatabase : DictionaryDatabase<SpriteType, Sprite>
    {
        
    }
}
