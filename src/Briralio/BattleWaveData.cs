/*
 * Asset that holds one wave's type and spawn list, which the battle area spawn loop reads.
 */
using UnityEngine;

namespace Briralio
{
    [CreateAssetMenu(fileName = "Battle Wave Data", menuName = "Battle Wave Data", order = 1)]
    public class BattleWaveData : ScriptableObject
    {
        [SerializeField] private WaveType type = WaveType.Default;
        [SerializeField] private SpawnInfo[] spawns = null;

        public WaveType m_WaveType { get { return type; } }
        public SpawnInfo[] m_SpawnInfos { get { return spawns; } }

        /// <summary>
        /// In the editor, each non-empty idEvent is trimmed of spaces and upper-cased, so " boss "
        /// becomes "BOSS".
        /// </summary>
        private void OnValidate()
        {
            for (int i = 0; i < spawns.Length; ++i)
            {
                if (spawns[i].idEvent.IsNullOrEmpty()) { continue; }
                spawns[i].idEvent = spawns[i].idEvent.Trim(' ');
                spawns[i].idEvent = spawns[i].idEvent.ToUpper();
            }
        }
    }
}
