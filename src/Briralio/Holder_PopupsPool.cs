using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Holds the damage popups pool prefab that PopupProvider_Standard instantiates.
    /// </summary>
    [CreateAssetMenu(fileName = "Popups Pool Holder", menuName = "Holders/Popups Pool", order = 1)]
    public class Holder_PopupsPool : Holder<DamagePopupsPool>
    {
        
    }
}
