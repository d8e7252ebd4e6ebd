/*
 * Follow-up template that adds an even-hit-count condition to the base rule: with hitCountReq 1,
 * hitCount 2 and 4 pass while 3 fails.
 */
using UnityEngine;

namespace Briralio
{
    [CreateAssetMenu(fileName = "Successive Attack Alt", menuName = "Attack Templates/Successive Attack Alt", order = 1)]
    public class SuccessiveAttack_Alt : AttackTemplate
    {
        public override bool IsValid(AttackInfo info, Entity hit)
        {
            return base.IsValid(info, hit) && (info.hitCount % 2 == 0);
        }

        public override bool IsKnockdown()
        {
            return false;
        }
    }
}
