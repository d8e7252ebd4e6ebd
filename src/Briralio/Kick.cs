/*
 * Kick attack template that always knocks down. It needs a grounded attacker, then accepts enough
 * prior hits, a kickable entity type, or an actor in a kickable state.
 */
using UnityEngine;

namespace Briralio
{
    [CreateAssetMenu(fileName = "Kick", menuName = "Attack Templates/Kick", order = 1)]
    public class Kick : AttackTemplate
    {
        public override bool IsValid(AttackInfo info, Entity hit)
        {
            return info.attacker.IsGrounded && (base.IsValid(info, hit) ||
                        IsKickableType(hit) || 
                          IsActor(hit) && IsInKickState(hit as Actor));
        }

        public override bool IsKnockdown()
        {
            return true;
        }

        private bool IsActor(Entity e)
        {
            return e is Actor;
        }

        private bool IsInKickState(Actor a)
        {
            return a.GetCurrentState() != null && a.GetCurrentState().IsKickable;
        }

        private bool IsKickableType(Entity hit)
        {
            // Unity's bool conversion also rejects a destroyed entity.
            return hit && hit.m_EntityType.IsKickable();
        }
    }
}
