using UnityEngine;
using Common;

namespace Briralio.AI
{
    /// <summary>
    /// Mole pursuit: yields to Queueing when another attacker holds the target and builds sprint
    /// desire while lined up far enough away.
    /// </summary>
    public class State_MolePursue : State_Pursue
    {
        const float MAX_SPRINT_RANGE_MULTIPLIER = 10f;

        public State_MolePursue() : base() { }
        public override void Enter(Actor owner)
        {
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            NPC npc = owner as NPC;
            if (!npc)
                return;

            // Target is no longer in range when it's not needed
            if (!npc.Target || !npc.Target.IsInVulnerableState())
            {
                fsm.RevertToDefaultState();
                return;
            }

            // NPC is attacking the same target and this is the only attacker
            if (npc.Target.IsBeingTargeted())
            {
                // Leaves when the target is held by someone else or shared with more than one
                // attacker, clearing its own claim first.
                if (!npc.Target.HasAttacker(npc)
                    || npc.Target.AttackerCount > 1)
                {
                    // Remove attacker
                    npc.Target.ClearAttacker(npc);
                    fsm.ChangeState(ActionType.Queueing);
                    return;
                }
            }

            npc.FaceTarget();

            Vector2 vectorToTarget = npc.TargetPosition - npc.Position;
            // Move closer to the player while not being in the same position as them
            if (npc.IsNear(npc.Target, npc.CloseBuffer))
            {
                // Above and forward the player
                if (npc.Position.y >= npc.TargetPosition.y)
                    npc.UpdateDesiredMoveDirection(new Vector2(vectorToTarget.x, vectorToTarget.y + 1f));

                // Below and forward the player
                else
                    npc.UpdateDesiredMoveDirection(new Vector2(vectorToTarget.x, vectorToTarget.y - 1f));
            }
            else
            {
                npc.UpdateDesiredMoveDirection(vectorToTarget);
            }

            // Tested after movement is set, so the direction chosen this frame is kept even when
            // the state is left.
            if (!IsInPursueRange(npc))
            {
                fsm.RevertToDefaultState();
                return;
            }

            Debug.DrawLine(npc.Position, npc.TargetPosition, Color.red);

            npc.AcquireTargetRelativePosition();

            // Attack if on the correct side or within attack range
            if (npc.IsOnDesiredSide(npc.Target, npc.attackSide))
            {
                npc.CheckForMeleeAttack(deltaTime);

                // Moles sprint
                float xDist = Mathf.Abs(npc.Target.Position.x - npc.Position.x);
                // Sprint desire builds only with a clear horizontal gap beyond MinSprintDistance
                // and a target found by the front scan at 10 times range.
                if (xDist > npc.MinSprintDistance && npc.FrontScanTarget(out npc.damageInfo.hit, MAX_SPRINT_RANGE_MULTIPLIER))
                {
                    npc.AccumulateSprintDesire(deltaTime);
                }
            }

            // Whether it is time to sprint
            if (npc.HasRequiredSprintBuildup())
            {
                // Confidence and patience are reset just before sprinting so the next pursuit
                // starts from fresh values.
                npc.ResetConfidence();
                npc.RerollPatienceModifier();

                fsm.ChangeState(ActionType.Sprint);
                return;
            }
        }

        public override void Exit(Actor owner)
        {
        }

        bool IsInPursueRange(NPC npc)
        {
            // Don't need timeout range if they are not going to be less congested
            if (!npc.Target)
                return false;

            // The range is the front attack range with a factor of 2, which is tighter than the
            // queue distance used by the base pursue.
            return npc.IsNear(npc.Target, npc.GetAttackRange(npc.Target, Entity.AttackDirection.Front, 2));
        }
    }
}
