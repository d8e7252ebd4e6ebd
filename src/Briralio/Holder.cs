using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Stores one object, usually a prefab, as an asset so code can load it from Resources by path.
    /// </summary>
    public class Holder<T> : ScriptableObject
    {
        public T m_Class;
    }
}
