/*
 * ScriptableObject asset that describes one scene: its SceneID, build index, an optional battle
 * layout prefab and other prefabs to spawn, all exposed through read-only properties. SceneName
 * returns the asset's own name, so renaming the asset changes it.
 */
using UnityEngine;

namespace Briralio
{
    [CreateAssetMenu(fileName = "Scene Info", menuName = "Scene Info", order = 1)]
    public class SceneInfo : ScriptableObject
    {
        [SerializeField]
        private SceneID id;

        [Space, SerializeField]
        private int buildIndex;

        [Space, SerializeField]
        private GameObject battleLayoutPrefab;

        [SerializeField]
        private GameObject[] prefabs;

        public string SceneName
        {
            get { return name; }
        }
        public SceneID m_SceneID
        {
            get { return id; }
        }
        public int BuildIndex
        {
            get { return buildIndex; }
        }
        public GameObject BattleLayoutPrefab
        {
            get { return battleLayoutPrefab; }
        }
        public GameObject[] ScenePrefabs
        {
            get { return prefabs; }
        }
    }
}
