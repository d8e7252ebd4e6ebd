/*
 * Base class for spawners that keep what they spawn in a shared list. Subclasses fill spawns in
 * Execute, and the list backs Count and Contains. SpawnInfo describes one spawn entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Briralio
{
    public abstract class Spawner<T> : MonoBehaviour
    {
        protected List<T> spawns = new List<T>();

        #region Methods
        public int Count { get { return spawns.Count; } }

        public bool Contains(T test) { return spawns.Contains(test); }

        public abstract void Execute();
        #endregion
    }

    [System.Serializable]
    public class SpawnInfo
    {
        public Actor actor;
        public Vector2 startPos;
        public EnterStageType enterType;
        public float spawnCooldown = 0f;

        public bool showHealth = false;
        [Space] public string idEvent;
    }
}
