/*
 * Knockdown template that needs the base hit count, an Actor target, a grounded attacker, and a
 * distance01 no greater than maxDistanceReq, which is 0 unless set.
 */
using UnityEngine;

namespace Briralio
{
    [CreateAssetMenu(fileName = "Throw", menuName = "Attack Templates/Throw", order = 1)]
    public class Throw : AttackTemplate
    {
        [SerializeField] private float maxDistanceReq;

        public override bool IsValid(AttackInfo info, Entity hit)
        {
            return base.IsValid(info, hit) && hit is Actor && info.attacker.IsGrounded &&
                    hit != null && info.distance01 <= maxDistanceReq;
        }

        public override bool IsKnockdown()
        {
            return true;
        }
    }
}
