/*
 * Base asset for attack kinds, storing timings, reach bonus, animation ID and follow-up attack
 * options. Subclasses decide whether the attack is valid against a target and whether it knocks
 * down.
 */
using UnityEngine;

namespace Briralio
{
    public abstract class AttackTemplate : ScriptableObject
    {
        [SerializeField, Space] private int id;
        [SerializeField] private string animationID;
        [SerializeField, Space] private float attackReachBonus;
        /// <summary>
        /// Follow-ups are further templates, so a chain of attacks is built by linking template
        /// assets.
        /// </summary>
        [SerializeField, Header("Subsequent attacks options")] private AttackTemplate[] attacks;

        [SerializeField] private float windupDuration = 0.3f;
        [SerializeField] private float attackComboWindow = 0.3f;
        [SerializeField] private float attackCooldownDuration = 0.5f;

        [SerializeField, Space] private int hitCountReq;

        public abstract bool IsKnockdown();

        protected AttackTemplate()
        { }

        public virtual bool IsValid(AttackInfo info, Entity target)
        {
            // Passes only when the hit count exceeds the requirement: with hitCountReq 2, hitCount
            // 3 passes and 2 fails.
            return info.hitCount - 1 >= hitCountReq;
        }

        #region Getters
        public int m_ID { get { return id; } }
        public string m_AnimationID { get { return animationID;  } }
        public float ReachBonus { get { return attackReachBonus; } }
        public float WindupDuration { get { return windupDuration; } }
        public float ComboWindow { get { return attackComboWindow; } }
        public float CooldownDuration { get { return attackCooldownDuration; } }
        public int HitCountReq { get { return hitCountReq; } }
        public AttackTemplate[] SubsequentAttackOptions { get { return attacks; } }
        #endregion
    }
}
