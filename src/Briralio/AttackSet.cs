/*
 * Asset naming an attack set by database ID; every read of m_AttackSetData looks the entry up
 * again through the DataProvider service.
 */
using UnityEngine;

namespace Briralio
{
    [CreateAssetMenu(fileName = "AttackSet", menuName = "AttackSet", order = 1)]
    public class AttackSet : ScriptableObject
    {
        [SerializeField] private string baseAttackDataID = "ATTACK_1";

        public AttackSetData m_AttackSetData
        {
            get
            {
                return ServiceLocator<DataProvider>.GetService().GetEntry<AttackSetData>(baseAttackDataID);
            }
        }

        private void OnValidate()
        {
            // Normalized in the editor so lookups always use the database ID form.
            baseAttackDataID = baseAttackDataID.ToDatabaseID();
        }
    }
}
