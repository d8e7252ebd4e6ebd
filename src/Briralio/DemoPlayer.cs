/*
 * AI-driven player that picks targets through a TargetSystem, claims a free left or right side of
 * the target, and steers toward a jittered point beside it using NPC-style FSM states.
 * LocateTarget queues target changes, and they are applied at the start of the next m_Update,
 * before polling and the base update. Each claimed side is registered on the target with
 * SetAttacker. It is released with ClearAttacker on a swap or when a DeathEvent names the current
 * target.
 */
using Briralio.AI;
using UnityEngine;
using System.Collections.Generic;

namespace Briralio
{
    public class DemoPlayer : Player
    {
        [Space]

        [SerializeField]
        private Vector2 targetPointRandomness = new Vector2(0.5f, 0.25f);

        [SerializeField]
        private float closeBuffer = 0.5f;

        private Queue<Actor> targetQueue = new Queue<Actor>();
        /// <summary>
        /// Multiplies the horizontal offset from the target; it starts at 1, the target's right.
        /// </summary>
        private int attackSide = 1;

        protected override void StartSetup()
        {
            base.StartSetup();

            m_TargetSystem = GetComponent<TargetSystem>();
        }

        public override void m_Update(float deltaTime)
        {
            // Only one queued swap is applied per update.
            if (targetQueue.Count > 0)
                SwapTarget(targetQueue.Dequeue());
            
            if (ShouldPollForATarget())
                LocateTarget();

            base.m_Update(deltaTime);
        }

        protected override void SubscribeLifetimeEvents(bool shouldSubscribe)
        {
            base.SubscribeLifetimeEvents(shouldSubscribe);

            // Paired with removal so the death listener lasts only as long as the lifetime
            // subscription.
            if (shouldSubscribe)
                EventManager.AddGlobalListener<DeathEvent>(HandleOnDeath);
            else
                EventManager.RemoveGlobalListener<DeathEvent>(HandleOnDeath);
        }

        protected override void SetupUniqueFSMStates()
        {
            FSM.AddState(ActionType.Idle, new State_DemoIdle());
            FSM.AddState(ActionType.Attacking, new State_AIAttack<DemoPlayer>(this, AttackDirection.Front));
            FSM.AddState(ActionType.Laugh, new State_Laugh());
            FSM.AddState(ActionType.Approach, new State_DemoPlayerApproach(this));
            FSM.AddState(ActionType.KnockedDown, new State_NPCKnockedDown(this));
            FSM.AddState(ActionType.Pursue, new State_DemoPlayerPursue());
            FSM.AddState(ActionType.Queueing, new State_Queueing());
            FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
            FSM.AddState(ActionType.Lunge, new State_Lunge(this, 1f));
            FSM.AddState(ActionType.Hesitate, new State_Hesitate(0.45f));
        }

        protected override void DrawGizmos()
        {
            base.DrawGizmos();
            Gizmos.color = Color.magenta;

            if (Target)
            {
                Gizmos.DrawWireSphere(Target.Position + Vector2.right * attackSide, 0.1f);
                Gizmos.DrawLine(TargetPosition, Target.Position + Vector2.right * attackSide);
            }

            Gizmos.DrawWireSphere(TargetPosition, 0.05f);
            Gizmos.color = Color.gray;
            Gizmos.DrawLine(TargetPosition, Position);
        }

        internal Actor LocateTarget()
        {
            Actor t = m_TargetSystem.GetMostDesirableTarget();

            if (!t)
            {
                return null;
            }

            // Already the current target, so no swap or side change is made.
            if (t == Target)
            {
                return t;
            }

            // Target still holds the old actor here, so UpdateAttackSide acts on it; the new one
            // is set only when the queue is drained.
            EnqueueTargetSwap(t);
            UpdateAttackSide();

            return t;
        }

        internal void AcquireTargetRelativePosition()
        {
            if (!Target)
                return;

            // The point is re-rolled when it lies beyond attack range, inside the close buffer,
            // too far vertically from the target, or on the wrong side. Squared distances avoid a
            // square root.
            Vector2 diffVector = TargetPosition - Target.Position;
            float sqrMag = diffVector.sqrMagnitude;

            // Don't take a random target position if the buffer is respected since we're close enough.
            if (sqrMag > Mathf.Pow(GetAttackRange(Target), 2) || sqrMag <= CloseBufferSquared ||
                Mathf.Abs(TargetPosition.y - Target.Position.y) > UP_DOWN_BASE_RANGE || !IsOnDesiredSide(Target, attackSide))
            {
                UpdateAttackSide();
                RerollRandomnessVector();
                // Example: a target at (5, 0), own width 1, attackSide 1 and Randomness (-0.3,
                // 0.1) give a point of (5.7, 0.1).
                TargetPosition = Target.Position + Vector2.right * GetWidth() * attackSide + Randomness;
            }
        }

        internal void RerollRandomnessVector()
        {
            // The x term is scaled by -attackSide so it pulls the point back toward the target.
            // With attackSide 1 and the default bounds (0.5, 0.25), x falls in [-0.5, 0] and y in
            // [-0.25, 0.25].
            Randomness = new Vector2(Random.Range(0f, targetPointRandomness.x) * -attackSide, Random.Range(-targetPointRandomness.y, targetPointRandomness.y));
        }

        private void EnqueueTargetSwap(Actor a)
        {
            targetQueue.Enqueue(a);
        }

        private void UpdateAttackSide()
        {
            // Nothing changes when the target has no free side or the side nearest the camera is
            // not free for this player.
            if (!Target || !Target.HasFreeAttackerSide())
                return;

            AttackSide side = Target.GetAttackSideClosestToCam();

            if (!Target.IsSideFree(this, side))
                return;

            // Already registered on this side, so registration is skipped.
            if (Target.HasAttacker(this) && attackSide == side.GetAttackSideInt())
                return;

            // Only Left and Right are claimed; any other side leaves attackSide unchanged.
            if (side == AttackSide.Left || side == AttackSide.Right)
            {
                attackSide = side.GetAttackSideInt();
                Target.SetAttacker(this, side);
            }
        }

        internal bool ShouldPollForATarget()
        {
            return m_TargetSystem && !IsMoveBusy && !IsAttackBusy;
        }

        internal void SwapTarget(Actor newTarget)
        {
            if (Target == newTarget)
                return;

            // The old target's side is released before the reference is dropped.
            if (Target)
                Target.ClearAttacker(this);

            // Target is null while Indisposed runs.
            Target = null;

            Indisposed();

            Target = newTarget;

            if (Target)
            {
                UpdateAttackSide();
            }
        }

        internal void CheckForMeleeAttack(float deltaTime)
        {
            // Movement stops when airborne or when the front scan finds something, and an attack
            // follows.
            if (!IsGrounded || FrontScan(out _, 1f, 1f))
            {
                DesiredMoveDirection = Vector2.zero;

                if (HasRequiredConfidence())
                    Attack(false, 1f);
            }
        }

        private bool HasRequiredConfidence()
        {
            // Always true, so every stop in CheckForMeleeAttack leads to an attack.
            return true;
        }

        private void HandleOnDeath(DeathEvent e)
        {
            // Only the current target's death matters; its side is released before the reference
            // is cleared.
            if (e.Victim == Target)
            {
                Target.ClearAttacker(this);
                Target = null;
            }
        }


        public Actor Target { get; private set; }
        internal Vector2 TargetPosition { get; set; }

        private Vector2 Randomness { get; set; }
        private float CloseBufferSquared { get { return closeBuffer * closeBuffer; } }
        protected TargetSystem m_TargetSystem { get; private set; }
    }
}
