/*
 * Opening-hit template: valid only while hitCount is 1 or less, whatever the target, and it never
 * knocks down.
 */
using UnityEngine;

namespace Briralio
{
    [CreateAssetMenu(fileName = "Standard Attack", menuName = "Attack Templates/Standard Attack", order = 1)]
    public class StandardAttack : AttackTemplate
    {
        public override bool IsValid(AttackInfo info, Entity hit)
        {
            return (info.hitCount - 1) <= 0;
        }

        public override bool IsKnockdown()
        {
            return false;
        }
    }
}
