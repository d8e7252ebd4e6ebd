/*
 * On Start, instantiates each prefab under the optional parent, or under this object's transform
 * when no parent is assigned.
 */
using UnityEngine;

namespace Briralio
{
    public class SpawnPrefabs : MonoBehaviour
    {
        [Header("Optional")]
        [SerializeField]
        private Transform parent;
        [Space, SerializeField]
        private GameObject[] prefabs;

        private void Start()
        {
            for (int i = 0; i < prefabs.Length; i++)
            {
                Instantiate(prefabs[i], parent ? parent : transform);
            }
        }
    }
}
