using UnityEngine;
using Common;

namespace Briralio.AI
{
    /// <summary>
    /// Chases the target and melee attacks from the desired side; it leaves on losing the target,
    /// after one second out of queue range, or at an optional time limit.
    /// </summary>
    public class State_Pursue : State_Idle
    {
        private float timeoutTimer;
        private float? maxDuration;

        private const float EXIT_DURATION = 1f;
        private float exitTimer = EXIT_DURATION;

        /// <summary>
        /// A maxTime of zero or less means no time limit, leaving maxDuration null.
        /// </summary>
        public State_Pursue(float maxTime = 0) : base()
        {
            if (maxTime > 0)
                maxDuration = maxTime;
        }
        public override void Enter(Actor owner)
        {
            if (maxDuration != null)
                timeoutTimer = (float)maxDuration;

            exitTimer = EXIT_DURATION;
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            NPC npc = owner as NPC;
            if (!npc)
                return;

            // Target is no longer in range when it's not needed
            if (!npc.Target || !npc.Target.IsInVulnerableState())
            {
                npc.RevertToDefaultState(false);
                return;
            }

            npc.FaceTarget();

            Vector2 vectorToTarget = npc.TargetPosition - npc.Position;

            // We want to move around the obstruction and then continue
            // Strafing left/ right if colliding with a target
            bool doesItHit = npc.CheckObstruction(npc.Velocity3D, Mathf.Max(Time.fixedDeltaTime, deltaTime), -1f);
            if (doesItHit)
            {
                // Circle
                npc.ChangeState(ActionType.Circle);
                return;
            }
            // Move closer to the player while not being in the same position as them
            else if (npc.IsNear(npc.Target, npc.CloseBuffer))
            {
                // Above and forward the player
                if (npc.Position.y >= npc.TargetPosition.y)
                    npc.UpdateDesiredMoveDirection(new Vector2(vectorToTarget.x / 2, GetPushAway(npc).y * 2f));

                // Below and forward the player
                else
                    npc.UpdateDesiredMoveDirection(new Vector2(vectorToTarget.x / 2, GetPushAway(npc).y * -2));
            }
            else
            {
                npc.UpdateDesiredMoveDirection(vectorToTarget);
            }

            Debug.DrawLine(npc.Position, npc.TargetPosition, Color.red);
            Debug.DrawLine(npc.Position, npc.Target.Position, Color.red);

            npc.AcquireTargetRelativePosition();

            // Attack if on the correct side or within attack range
            if (npc.IsOnDesiredSide(npc.Target, npc.attackSide))
            {
                npc.CheckForMeleeAttack(deltaTime);
            }

            if (!IsInPursueRange(npc, vectorToTarget))
            {
                // The exit timer is reset only on Enter, so time spent out of range adds up across
                // separate stretches within one pursuit.
                if (exitTimer <= 0f)
                {
                    npc.RevertToDefaultState(false);
                }
                else
                {
                    exitTimer -= deltaTime;
                }
            }

            if (maxDuration != null)
            {
                if (timeoutTimer <= 0)
                    npc.RevertToDefaultState(false);
                // Otherwise wait a little while more for the rest of the gang to be done attacking.
                else
                    timeoutTimer -= deltaTime;
            }
        }

        public override void Exit(Actor owner)
        {
        }
        /// <summary>
        /// Returns a vector away from the target, scaled by speed and falling linearly to zero at
        /// CloseBuffer; for example half of CloseBuffer away at speed 4 gives length 2. Outside the
        /// buffer it points towards the target at full speed.
        /// </summary>
        Vector2 GetPushAway(NPC npc)
        {
            Vector2 currentPosition = npc.Position;
            Vector2 targetPosition = npc.TargetPosition;
            float safeNoPushDistance = npc.CloseBuffer;

            Vector2 directionToPlayer = targetPosition - currentPosition;
            float distanceToPlayer = directionToPlayer.magnitude;
            if (distanceToPlayer < safeNoPushDistance)
            {
                // Division by CloseBuffer assumes it is above zero; the branch is unreachable when
                // it is zero.
                directionToPlayer = (-directionToPlayer).normalized * npc.Speed * (1f - distanceToPlayer / safeNoPushDistance);
            }
            else
            {
                directionToPlayer = directionToPlayer.normalized * npc.Speed;
            }
            return directionToPlayer;
        }

        /// <summary>
        /// Squared length is compared against QueueDistanceSquared, avoiding a square root.
        /// </summary>
        bool IsInPursueRange(NPC npc, Vector2 dir)
        {
            // Don't need timeout range if they are not going to be less congested
            return dir.sqrMagnitude <= npc.QueueDistanceSquared;
        }

    }
}
