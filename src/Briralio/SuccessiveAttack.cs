/*
 * Non-knockdown follow-up template that uses only the base hit-count rule: with hitCountReq 1, it
 * becomes valid from hitCount 2.
 */
using UnityEngine;

namespace Briralio
{
    [CreateAssetMenu(fileName = "Successive Attack", menuName = "Attack Templates/Successive Attack", order = 1)]
    public class SuccessiveAttack : AttackTemplate
    {
        public override bool IsValid(AttackInfo info, Entity hit)
        {
            return base.IsValid(info, hit);
        }

        public override bool IsKnockdown()
        {
            return false;
        }
    }
}
