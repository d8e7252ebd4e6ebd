using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;

namespace Briralio.AI
{
    // this state moves you to the player (so your line up with their X position), and the side the player walks past or pushes you out of the stage.
    public class State_Queueing : State_Idle
    {
        /// <summary>
        /// Random drift, resampled after a random delay under one second, keeps queueing NPCs from
        /// moving in lockstep.
        /// </summary>
        Vector2 randomDirection;
        float randomTimer = 0;

        public State_Queueing() : base()
        {
        }

        public override void Enter(Actor owner)
        {
            randomDirection = Random.insideUnitCircle;
            randomTimer = Random.value;

            NPC npc = owner as NPC;
            if (!npc)
                return;
            // Entering clears confidence and the target registry so no earlier claim carries over
            // while queueing.
            npc.ResetConfidence();
            npc.ClearTargetRegistry();
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            NPC npc = owner as NPC;
            if (!npc || !npc.Target || !npc.Target.IsInVulnerableState())
            {
                owner.RevertToDefaultState(false);
                return;
            }

            // Position is adjusted because the queue's target is the side of the player and not exactly on them.

            npc.AcquireTargetRelativePosition();

            Vector2 vectorToTarget = npc.TargetPosition - npc.Position;
            Vector2 vectorToPlayer = npc.Target.Position - npc.Position;

            npc.FaceTarget();
            Vector2 result = vectorToTarget;

            // Prioritize Cam and player between fleeing, then random.
            Vector2 vectorToCam = GameCamera.Position - npc.Target.Position;
            vectorToCam.y = 0;
            vectorToCam.Normalize();
            result += vectorToCam;

            result += randomDirection;

            // Queue to a side of the target - adding random variation
            if (vectorToTarget.sqrMagnitude < npc.QueueDistanceSquared * .5f)
                result += -vectorToPlayer;

            // Need to be in view? only add this to force them back into camera.
            if (!npc.IsInView)
                result += GameCamera.Position - npc.Position;

            npc.UpdateDesiredMoveDirection(result);

            Debug.DrawLine(npc.Position, npc.Target.Position, Color.black);

            // *Set the attacking side as long as we are attacking - could be done in yield/ queue idle
            AttackSide interestedSide = npc.Target.GetClosestAttackSide(npc.Position);
            // The side is claimed on every update, so HasAttacker becomes true and the check below
            // reverts at once; the state typically lasts a single update.
            npc.Target.SetAttacker(npc, interestedSide);

            // check if the target is free.
            if (npc.Target.HasFreeAttackerSide() || npc.Target.HasAttacker(npc))
                owner.RevertToDefaultState(false);

            if (randomTimer <= 0)
            {
                randomDirection = Random.insideUnitCircle;
                randomTimer = Random.value;
            }
            else
                randomTimer -= deltaTime;
        }
        public override void Exit(Actor owner)
        {
        }
    }

}
