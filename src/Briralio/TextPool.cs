using UnityEngine.UI;

namespace Briralio
{
    /// <summary>
    /// Pool of console lines (see Console).
    /// </summary>
    public class TextPool : ComponentPool<Text>
    {
    }
}
