using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// contains spawn positions for a cannon blast spawned from player ship
    /// </summary>

    [CreateAssetMenu(fileName = "Cannonfire Wave Data", menuName = "Cannonfire Wave Data", order = 1)]
    public sealed class CannonFireWaveData : BattleWaveData { }
}
