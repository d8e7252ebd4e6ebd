using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Fixed-size pool of prefab clones parented under this object. The clones are made in Awake
    /// and start inactive; a clone is free while its GameObject is inactive. The pool never grows:
    /// when nothing is free the caller gets null.
    /// </summary>
    public abstract class ComponentPool<T> : MonoBehaviour where T : Component
    {
        [SerializeField] private T prefab = null;
        [SerializeField] private int poolSize = 10;

        private readonly List<T> pooledComponents = new List<T>();

        /// <summary>
        /// Every clone, free or in use, in creation order.
        /// </summary>
        public IEnumerable<T> PooledComponents { get { return pooledComponents; } }

        /// <summary>
        /// Number of free (inactive) clones.
        /// </summary>
        public int AvailableComponents
        {
            get
            {
                int count = 0;
                for (int i = 0; i < pooledComponents.Count; ++i)
                {
                    if (!pooledComponents[i].gameObject.activeSelf) count++;
                }
                return count;
            }
        }

        private void Awake()
        {
            for (int i = 0; i < poolSize; ++i)
            {
                T instance = Instantiate(prefab, transform);
                instance.gameObject.SetActive(false);
                pooledComponents.Add(instance);
            }
        }

        /// <summary>
        /// Returns a free clone, still inactive: the caller places it and activates it, and it
        /// stays free until then. index is the number of free clones passed over first, so callers
        /// that take several before activating any (a cannon volley) get different ones. Null when
        /// fewer than index + 1 clones are free.
        /// </summary>
        public T GetPooledComponent(int index = 0)
        {
            for (int i = 0; i < pooledComponents.Count; ++i)
            {
                if (pooledComponents[i].gameObject.activeSelf) continue;
                if (index-- == 0) return pooledComponents[i];
            }
            return null;
        }

        /// <summary>
        /// The first clone whatever its state, e.g. to read settings all clones share.
        /// </summary>
        public T GetFirstComponent()
        {
            return pooledComponents.Count > 0 ? pooledComponents[0] : null;
        }

        /// <summary>
        /// Returns every clone to the pool.
        /// </summary>
        public void DeactivateAllPoolables()
        {
            for (int i = 0; i < pooledComponents.Count; ++i)
            {
                pooledComponents[i].gameObject.SetActive(false);
            }
        }
    }
}
