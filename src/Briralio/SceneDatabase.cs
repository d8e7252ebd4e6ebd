using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Maps each SceneID to its SceneInfo. The list order is the build order, so an index is a
    /// build index.
    /// </summary>
    [CreateAssetMenu(fileName = "Scenes", menuName = "Databases/Scenes", order = 1)]
    public class SceneDatabase : DictionaryDatabase<SceneID, SceneInfo>
    {
        
    }
}
