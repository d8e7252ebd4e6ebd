using UnityEngine;
using Common;

namespace Briralio.AI
{
    /// <summary>
    /// Backs away from the target horizontally, drifting toward the camera's height, for a random
    /// 0.5 to 1 second, jumping back if something is in front.
    /// </summary>
    public class State_Avoid : Common.State<ActionType, Actor>
    {
        private float avoidTimer;
        float minAvoidTime;
        float maxAvoidTime;

        const float MIN_AVOID_TIME = .5f;
        const float MAX_AVOID_TIME = 1f;
        public State_Avoid(float min = MIN_AVOID_TIME, float max = MAX_AVOID_TIME) : base()
        {
            minAvoidTime = min;
            maxAvoidTime = max;
        }

        public override void Enter(Actor owner)
        {
            avoidTimer = UnityEngine.Random.Range(minAvoidTime, maxAvoidTime);
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            NPC npc = owner as NPC;
            if (!npc
                || !npc.IsInView
                || !npc.Target
                || !npc.Target.IsInVulnerableState())
            {
                owner.RevertToDefaultState(false);
                return;
            }

            Debug.DrawLine(npc.Position, npc.TargetPosition, Color.yellow);

            npc.AcquireTargetRelativePosition();

            Vector2 vectorToTarget = npc.TargetPosition - npc.Position;

            npc.FaceTarget();

            vectorToTarget.y = 0;
            // Negated below, so the NPC moves toward the camera's height while it backs away.
            vectorToTarget.y -= GameCamera.Position.y - npc.Position.y;
            npc.UpdateDesiredMoveDirection(-vectorToTarget);

            // Determine if there is a character colliding into left or right
            // Jump if so
            if (npc.FrontScanTarget(out npc.damageInfo.hit))
            {
                npc.ChangeState(ActionType.JumpBack);
                return;
            }

            if (avoidTimer <= 0f)
            {
                npc.RevertToDefaultState(false);
            }
            else
            {
                // Beyond queue distance the timer runs twice as fast, so the avoid ends sooner
                // when already far.
                if (vectorToTarget.sqrMagnitude > npc.QueueDistanceSquared)
                    avoidTimer -= deltaTime;

                avoidTimer -= deltaTime;
            }
        }
        public override void Exit(Actor owner)
        {
        }
    }
}
