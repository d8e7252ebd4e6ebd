using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;

namespace Briralio.AI
{
    /// <summary>
    /// Mole queueing: keeps a distance band around the target, hides or throws pickups when too
    /// close, and claims a side once the target is free.
    /// </summary>
    public class State_MoleQueueing : State_Queueing
    {
        public State_MoleQueueing() : base() { }

        public override void Execute(Actor owner, float deltaTime)
        {
            Mole npc = owner as Mole;
            if (!npc)
                return;

            // Target is no longer in the same player state (damage occurred, died or
            // another target is attacking it) or is the other npc is the current attacker
            if (!npc.Target || !npc.Target.IsInVulnerableState() || npc.Target.HasAttacker(npc))
            {
                npc.RevertToDefaultState(false);
                return;
            }

            // Position is adjusted because the queue's target is the side of the player and not exactly on them.
            Debug.DrawLine(npc.Position, npc.Target.Position, Color.yellow);

            npc.AcquireTargetRelativePosition();

            Vector2 vectorToTarget = npc.TargetPosition - npc.Position;

            npc.FaceTarget();

            // Queue to a side of the target
            // If the npc is too far away, queue to the desired target's point.
            if (vectorToTarget.sqrMagnitude >= npc.QueueDistanceSquared)
            {
                npc.UpdateDesiredMoveDirection(vectorToTarget);
            }
            // If the npc is too close, avoid it.
            else if (vectorToTarget.sqrMagnitude <= npc.CloseBufferSquared)
            {
                npc.UpdateDesiredMoveDirection(-vectorToTarget);

                // if there are pickups in the stage, start queueing to them and decide when to throw if you reach them.
                if (npc.ShouldThrowPickups())
                {
                    npc.ChangeState(ActionType.ThrowPickup);
                    return;
                }

                // Idle in the queue otherwise
                npc.ChangeState(ActionType.Hide);
                return;
            }
            // If within queue distance but not too close go towards the side of the target but also double back to get out the target if they are trying to catch up.
            else
            {
                // A vertical sine on the target's y plus 10 times the randomness vector spreads
                // several moles apart instead of stacking them.
                Vector2 sine = npc.TargetPosition + (Vector2.up * Mathf.Sin(npc.TargetPosition.y)) + (npc.Randomness * 10) - npc.Position;
                npc.UpdateDesiredMoveDirection(sine);
            }

            // check target state again
            if (!npc.Target.IsBeingTargeted())
            {
                AttackSide freeSide = npc.Target.GetAttackSideClosestToCam();
                npc.Target.SetAttacker(npc, npc.Target.IsSideFree(npc, freeSide) ? freeSide : freeSide.GetOppositeAttackSide());
                npc.RevertToDefaultState(false);
            }
        }
    }
}
