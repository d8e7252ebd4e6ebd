using Briralio;
using UnityEngine;
using Common;

namespace Briralio.AI
{
    /// <summary>
    /// Strafes around the target at an angle for 2 to 3 seconds, flipping direction on vertical
    /// wall hits and attacking when in range.
    /// </summary>
    public class State_Circle : Common.State<ActionType, Actor>
    {
        float circleTimer;
        Regulator reverseRegulator;
        int circleDirection = 1;

        const float BASE_CIRCLE_TIME = 2f;
        const float REVERSE_DIR_DURATIONS = 1f;
        public State_Circle() : base()
        {
            reverseRegulator = new Regulator(REVERSE_DIR_DURATIONS);
            // The initial sign is random, and Enter flips it every time, so consecutive circles
            // alternate direction.
            circleDirection = Random.value > .5f ? 1 : -1;
        }
        public override void Enter(Actor owner)
        {
            circleTimer = BASE_CIRCLE_TIME + Random.value;
            circleDirection *= -1;
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            NPC npc = owner as NPC;
            // The circle is valid for a certain time, then gives up
            if (!npc || !npc.Target || circleTimer <= 0 || !npc.Target.IsInVulnerableState())
            {
                owner.RevertToDefaultState(false);
                return;
            }
            npc.FaceTarget();

            // Get the relative position
            float xDist = npc.Target.Position.x - npc.Position.x;
            float yDist = npc.Target.Position.y - npc.Position.y;

            // Create our distance metric, which is equal to the distance between us
            // and the target
            var distance = Mathf.Sqrt(Mathf.Pow(xDist, 2) + Mathf.Pow(yDist, 2));

            // Create the angle as well
            var angle = Mathf.Atan2(yDist, xDist);

            // The magnitue of the distance we want to circle
            var circleTargetDistance = .5f * (npc.GetAttackRange(npc.Target, Entity.AttackDirection.Front) + distance);

            // Recreate our vectors
            var alpha = angle + 30 * circleDirection;
            var xPos = Mathf.Cos(alpha) * circleTargetDistance;
            var yPos = Mathf.Sin(alpha) * circleTargetDistance;

            // Compose them back into a Vector2
            var newPos = new Vector2(xPos, yPos);
            // Set our position
            npc.UpdateDesiredMoveDirection(newPos);

            // Change circle direction
            if (reverseRegulator.IsReady())
                QueryDirectionChange(npc, Mathf.Max(Time.fixedDeltaTime, deltaTime));

            Debug.DrawLine(npc.Position, npc.Position + npc.DesiredMoveDirection, Color.magenta);
            Debug.DrawLine(npc.Position, npc.TargetPosition, Color.red);
            npc.AcquireTargetRelativePosition();

            // Abort circle if in range.
            npc.CheckForMeleeAttack(deltaTime);
            circleTimer -= deltaTime;
        }
        public override void Exit(Actor owner)
        {
        }

        void QueryDirectionChange(NPC npc, float deltaTime)
        {
            Vector3 vel = npc.Velocity3D * deltaTime;

            // Wander is a shorter range check than a full attack move.
            CheckVerticalWallHit(vel);
        }

        protected void CheckVerticalWallHit(Vector3 vel)
        {
            // bypass horizontal raycasting
            vel.x = 0;

            Vector3 position = (GetOwner().Position + GetOwner().m_Collider.offset);
            // Requires the owner's collider to be a BoxCollider2D; any other shape makes the size
            // access throw.
            RaycastHit2D hit = Physics2D.BoxCast(position, (GetOwner().m_Collider as BoxCollider2D).size, 0, vel, Mathf.Abs(vel.y), Masks.Ledge_Obstruction);
            if (hit.collider && !hit.collider.isTrigger)
            {
                Debug.DrawLine(position, position + vel.normalized, Color.green, 1);
                circleDirection *= -1;
            }
            else
            {
                Debug.DrawLine(position, position + vel, Color.grey);
            }
        }
        void UpdateCircelDirection(NPC npc)
        {
            if (!npc.Target)
            {
                circleDirection *= (npc.Position.y > GameCamera.Position.y && npc.Position.x > GameCamera.Position.x) ? -1 : 1;
                return;
            }

            if (npc.Position.y > GameCamera.Position.y)
            {
                // Left -1
                if (npc.Position.x >= npc.Target.Position.x)
                {
                    circleDirection = -1;
                }
                // Right 1
                else
                {
                    circleDirection = 1;
                }
            }
            else
            {
                circleDirection = 1;
            }
        }

        /// <summary>
        /// Only Rogue NPCs are limited to queue distance; every other NPC qualifies.
        /// </summary>
        bool HasCircleConditions(NPC npc, float targetSqrDist)
        {
            // Don't need timeout range if they are not going to be less congested
            if (npc is Rogue)
                return targetSqrDist <= npc.QueueDistanceSquared;
            return true;
        }
    }
}
