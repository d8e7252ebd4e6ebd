using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Holds one Sprite, such as a calendar or map image.
    /// </summary>
    [CreateAssetMenu(fileName = "Sprite Holder", menuName = "Holders/Sprite", order = 1)]
    public class Holder_Sprite : Holder<Sprite>
    {
        
    }
}
