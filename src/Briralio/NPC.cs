/*
 * Drives a non-player actor's targeting and melee timing on top of Actor. Each update applies at
 * most one queued target swap, then polls the TargetSystem for a target when the NPC is neither
 * moving nor attacking. It then runs the base actor update and checks for a ledge jump. Target
 * changes go through SwapTarget, which moves the jump listener and attacker registration to the
 * new target and picks a left or right attack slot. Two meters, Confidence and SprintConfidence,
 * grow over time and when the NPC is hit, and a melee attack fires once Confidence reaches
 * patience plus a random modifier.
 */
using CUDLR;
using Briralio.AI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Briralio
{
    public abstract class NPC : Actor
    {
        /// <summary>
        /// Limited to 1..3 in the inspector. It also scales the JumpBack dodge value at 0.1 per
        /// tier, so tier 3 passes 0.3.
        /// </summary>
        [Header("NPC")]
        [Tooltip("Difficulty tier of NPC, should be tied to color tints")]
        [Range(1, 3)]
        [SerializeField]
        protected int difficultyTier;

        /// <summary>
        /// Targets found by LocateTarget wait here and are applied one per update at the start of
        /// m_Update, so a new target takes effect on the following update.
        /// </summary>
        private Queue<Actor> targetQueue = new();

        const float SPRINT_BUILDUP_DURATION = 2f;
        internal const float MAX_SPRINT_RANGE_MULTIPLIER = 10f;
        protected const float LUNGE_SCAN_DIST_MULTIPLIER = 1.5f;
        /// <summary>
        /// Static, so one console toggle pauses or resumes AI updates for every NPC at once.
        /// </summary>
        private static bool ShouldUpdateAI = true;
        protected const float BASE_REACTION_TIME = 0.25f;

        /// <summary>
        /// x is the largest pull back toward the target along the attack side, and y is the largest
        /// vertical offset either way. With the defaults, a target point lands 0 to 0.5 inward and
        /// within 0.25 up or down.
        /// </summary>
        [Space]
        [SerializeField] 
        protected Vector2 targetPointRandomness = new Vector2(0.5f, 0.25f);

        [Space]
        [SerializeField] protected float sightDistance = 3f;
        [SerializeField] protected float queueDistance = 2f;
        [SerializeField] protected float minSprintDist = 1f;

        /// <summary>
        /// patience is the Confidence a melee attack needs, and sprintPatience is the
        /// SprintConfidence threshold. Both get PatienceModifier added, drawn from
        /// patienceRandomRange, so with the zero default range the thresholds are exactly 0.5 and
        /// 2. FormerlySerializedAs lets data saved under the earlier field name load here.
        /// </summary>
        [Space]
        [FormerlySerializedAs("aggressivenessTimer")]
        [SerializeField] protected float patience = 0.5f;
        [SerializeField] protected float sprintPatience = 2f;
        [SerializeField] protected Vector2 patienceRandomRange = Vector2.zero;

        /// <summary>
        /// Only SwapTarget assigns it, which keeps the jump subscription and the attacker
        /// registration on whichever actor is current.
        /// </summary>
        public Actor Target { get; private set; }

        protected TargetSystem m_TargetSystem { get; private set; }

        internal Vector2 Randomness { get; set; }
        internal Vector2 TargetPosition { get; set; }

        /// <summary>
        /// Half the NPC's width. It is the slowing radius in UpdateDesiredMoveTarget and the
        /// too-close limit when a target point is picked.
        /// </summary>
        public float CloseBuffer => GetHalfWidth();
        public float QueueDistance => queueDistance;
        public float MinSprintDistance => minSprintDist;

        /// <summary>
        /// Squared forms let callers compare against sqrMagnitude without a square root.
        /// </summary>
        internal float QueueDistanceSquared => queueDistance * queueDistance;
        internal float CloseBufferSquared => CloseBuffer * CloseBuffer;

        protected float PatienceModifier { get; private set; }
        protected float SprintConfidence { get; private set; }
        protected float Confidence { get; private set; }

        /// <summary>
        /// These are the same sums that HasRequiredSprintBuildup and HasRequiredConfidence test
        /// against, so the 01 ratios below reach 1 exactly when those checks pass.
        /// </summary>
        internal float MaxSprintConfidence => sprintPatience + PatienceModifier;
        internal float MaxConfidence => patience + PatienceModifier;

        public float Confidence01 => Mathf.Clamp01(Confidence / MaxConfidence);
        public float SprintConfidence01 => Mathf.Clamp01(SprintConfidence / MaxSprintConfidence);

        public float SightDistance => sightDistance;

        /// <summary>
        /// -1 for the target's left, +1 for its right, and 0 until UpdateAttackSide first assigns
        /// it. It signs both the slot offset and the randomness direction.
        /// </summary>
        public int attackSide { get; protected set; }
        public int targetLookSide { get; protected set; }

        #region Initialization
        override protected void AwakeSetup()
        {
            base.AwakeSetup();
        }
        /// <summary>
        /// If no TargetSystem component exists, m_TargetSystem stays null and ShouldPollForATarget
        /// keeps LocateTarget from running.
        /// </summary>
        override protected void StartSetup()
        {
            CacheComponents();

            m_TargetSystem = GetComponent<TargetSystem>();
        
            InitializeDamageInfo();
            InitializeAttackData();
        }
        #endregion

        /// <summary>
        /// The add and remove calls mirror each other, so the same two global handlers are detached
        /// when shouldSubscribe is false.
        /// </summary>
        protected override void SubscribeLifetimeEvents(bool shouldSubscribe)
        {
            base.SubscribeLifetimeEvents(shouldSubscribe);

            if (shouldSubscribe)
            {
                EventManager.AddGlobalListener<FinalBossDefeatedEvent>(HandleFinalBossDefeated);
                EventManager.AddGlobalListener<DeathEvent>(HandleOnDeath);
            }
            else
            {
                EventManager.RemoveGlobalListener<FinalBossDefeatedEvent>(HandleFinalBossDefeated);
                EventManager.RemoveGlobalListener<DeathEvent>(HandleOnDeath);
            }
        }

        /// <summary>
        /// Both the static switch and the base readiness must hold.
        /// </summary>
        public override bool IsReadyForUpdate => ShouldUpdateAI && base.IsReadyForUpdate;
        public override void m_Update(float deltaTime)
        {
            if (!isActiveAndEnabled)
                return;

            // The swap is applied before polling, so a target found by this update's poll is only
            // applied on the next update.
            if(targetQueue.Count > 0)
            {
                Actor queuedTarget = targetQueue.Dequeue();
                SwapTarget(queuedTarget);
            }

            if(ShouldPollForATarget())
                LocateTarget();

            base.m_Update(deltaTime);

            UpdateNPC(Time.fixedDeltaTime);
        }

        void UpdateNPC(float deltaTime)
        {
            // Pivot is the collider's leading bottom corner: the max-x side when moving right or
            // standing still, and the min corner when moving left.
            Vector3 pivot = Velocity3D.x >= 0f ? m_Collider.bounds.min + Vector3.right * m_Collider.bounds.size.x : m_Collider.bounds.min;

            // This frame's horizontal step, with the y component dropped, is passed with the pivot
            // to CheckLedgeJump. Shadow enemies skip that check.
            Vector3 v = Velocity3D * deltaTime;
            v.y = 0f;

            if (!this.IsShadowEnemy())
                CheckLedgeJump(pivot, v);
        }

        #region State Machine
        /// <summary>
        /// Registers the state set every NPC uses. Hesitate waits BASE_REACTION_TIME times 1.8,
        /// which is 0.45, and JumpBack scales with difficultyTier.
        /// </summary>
        protected override void SetupUniqueFSMStates()
        {
            FSM.AddState(ActionType.WaitForBattleClear, new State_WaitForBattleClear(true));
            FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
            FSM.AddState(ActionType.Idle, new State_NPCIdle());
            FSM.AddState(ActionType.Lunge, new State_Lunge(this, 1f));
            FSM.AddState(ActionType.Attacking, new State_NPCAttack(this, AttackDirection.Front));
            FSM.AddState(ActionType.Laugh, new State_Laugh());
            FSM.AddState(ActionType.Approach, new State_Approach(this));
            FSM.AddState(ActionType.KnockedDown, new State_NPCKnockedDown(this));
            FSM.AddState(ActionType.Pursue, new State_Pursue(0f));
            FSM.AddState(ActionType.Queueing, new State_Queueing());
            FSM.AddState(ActionType.JumpBack, new State_NPCDodge(0.1f * difficultyTier, 1f));
            FSM.AddState(ActionType.JumpForward, new State_NPCJump(1f, AttackDirection.Front));
            FSM.AddState(ActionType.Hesitate, new State_Hesitate(BASE_REACTION_TIME * 1.8f));
        }
        #endregion

        /// <summary>
        /// Also drops the target and empties the queue. SwapTarget nulls Target before calling
        /// this, so the nested swap does not recurse.
        /// </summary>
        internal sealed override void Indisposed()
        {
            base.Indisposed();

            ClearTarget();
        }

        /// <summary>
        /// Unlike ClearTargetRegistry, this also sets Target to null.
        /// </summary>
        public void ClearTarget()
        {
            SwapTarget(null);
            targetQueue.Clear();
        }

        /// <summary>
        /// Leaves Target set, but removes this NPC from the target's attacker list and discards any
        /// queued swaps.
        /// </summary>
        public void ClearTargetRegistry()
        {
            if(Target)
                Target.ClearAttacker(this);

            targetQueue.Clear();
        }

        /// <summary>
        /// Returns the most desirable target but only queues the swap. It returns null without
        /// changing anything when no target is found, and it queues nothing when that actor is
        /// already the target.
        /// </summary>
        internal Actor LocateTarget()
        {
            Actor curr = m_TargetSystem.GetMostDesirableTarget();

            if (!curr)
                return null;

            if (curr == Target)
                return curr;

            EnqueueTargetSwap(curr);

            return curr;
        }

        private void EnqueueTargetSwap(Actor a)
        {
            targetQueue.Enqueue(a);
        }

        /// <summary>
        /// Order matters. First the old target loses the jump listener and attacker entry and the
        /// meters reset. Target is then nulled before Indisposed runs, so its ClearTarget call
        /// reaches SwapTarget(null), which returns at the equality check, and then empties
        /// targetQueue, dropping any pending swaps. Only after that is the new target assigned,
        /// subscribed and given an attack side.
        /// </summary>
        internal void SwapTarget(Actor newTarget)
        {
            if (Target == newTarget) return;

            if (Target)
            {
                Target.OnJump -= HandleTargetJump;
                Target.ClearAttacker(this);
            }

            ResetConfidence();

            Target = null;

            Indisposed();

            Target = newTarget;

            if (Target)
            {
                Target.OnJump += HandleTargetJump;

                UpdateAttackSide();
            }
        }

        /// <summary>
        /// When a chosen side is not free, this NPC is unregistered and attackSide keeps its
        /// previous value. Only a real change of slot resets the meters.
        /// </summary>
        void UpdateAttackSide()
        {
            if (!Target)
                return;

            AttackSide curr = Target.GetAttackSideClosestToCam();

            // if line of attack already taken, try the other side. If none free, clear attacker
            if (!Target.IsSideFree(this, curr))
            {
                curr = curr.GetOppositeAttackSide();
            }

            if (!Target.IsSideFree(this, curr) )
            {
                Target.ClearAttacker(this);
                return;
            }
            
            // if not clear and other side is free, switch to that side. Clear attacker otherwise
            if(!Target.IsSideFreeOfObstruction(curr))
            {
                curr = curr.GetOppositeAttackSide();
            }

            if (!Target.IsSideFree(this, curr))
            {
                Target.ClearAttacker(this);
                return;
            }

            // Returning here keeps the accumulated confidence when the slot has not changed.
            if (Target.HasAttacker(this) && attackSide == curr.GetAttackSideInt())
            {
                return;
            }

            // GetAttackSideInt maps every non-Left side to 1, so from here on attackSide is -1 or
            // 1.
            attackSide = curr.GetAttackSideInt();

            ResetConfidence();

            switch (curr)
            {
                case AttackSide.None:
                    Target.ClearAttacker(this);
                    break;
                case AttackSide.Left:
                case AttackSide.Right:
                    Target.SetAttacker(this, curr);
                    break;
            }
        }

        /// <summary>
        /// Recomputes TargetPosition only when the current point is stale: beyond attack range of
        /// the target, within CloseBuffer of it, too far apart vertically, or on the wrong side.
        /// The new point is one NPC width out on attackSide plus Randomness. For example, target at
        /// (4, 0), width 1, attackSide -1 and Randomness (0.3, 0.1) give (3.3, 0.1).
        /// </summary>
        internal void AcquireTargetRelativePosition()
        {
            if (!Target)
                return;

            Vector2 targ = Target.Position - TargetPosition;

            float sqrDist = targ.sqrMagnitude;
            
            if (sqrDist > Mathf.Pow(GetAttackRange(Target, AttackDirection.None, 1f), 2) ||
                sqrDist <= CloseBufferSquared ||
                Mathf.Abs(TargetPosition.y - Target.Position.y) > UP_DOWN_BASE_RANGE ||
                !IsOnDesiredSide(Target, attackSide))
            {
                UpdateAttackSide();

                RerollRandomnessVector();

                Vector2 close = Target.Position + Vector2.right * GetWidth() * attackSide;

                TargetPosition = close + Randomness;
            }
        }

        /// <summary>
        /// Dead NPCs ignore hits. Each damage point adds 0.025 to both meters before the base hit
        /// runs, so a 20-damage hit adds 0.5, which alone reaches the default patience.
        /// </summary>
        public override void Hit(DamageInfo damageInfo)
        {
            if (Health <= 0)
                return;

            AccumulateConfidence(0.025f * damageInfo.damage);
            AccumulateSprintDesire(0.025f * damageInfo.damage);

            base.Hit(damageInfo);
        }

        #region Confidence
        internal void FaceTarget()
        {
            if (Target)
                UpdateSpriteFlip(Target.Position.x - Position.x);
        }

        internal void ResetConfidence()
        {
            Confidence = 0f;
            SprintConfidence = 0f;
        }

        /// <summary>
        /// x is drawn in [0, targetPointRandomness.x] and signed by -attackSide, so it points back
        /// toward the target. When attackSide is 0, x is zero.
        /// </summary>
        internal void RerollRandomnessVector()
        {
            Randomness = new Vector2(
                UnityEngine.Random.Range(0f, targetPointRandomness.x) * -attackSide,
                UnityEngine.Random.Range(-targetPointRandomness.y, targetPointRandomness.y));
        }

        /// <summary>
        /// Unity's float Random.Range includes both ends. With the default zero range the modifier
        /// is 0.
        /// </summary>
        internal void RerollPatienceModifier()
        {
            PatienceModifier = UnityEngine.Random.Range (patienceRandomRange.x, patienceRandomRange.y);
        }

        internal void AccumulateConfidence(float amount)
        {
            Confidence += amount;
        }

        internal void AccumulateSprintDesire(float amount)
        {
            Debug.DrawLine(Position, Position + 2f * Vector2.right * attackSide, Color.blue);
            SprintConfidence += amount;
        }
        #endregion

        /// <summary>
        /// When grounded, returns unless the target is in front scan range; the scan also writes
        /// the hit into damageInfo. Otherwise the NPC stops, and if Confidence is full it attacks,
        /// resets the meters and rerolls the modifier. Confidence then grows by deltaTime, plus
        /// another deltaTime if the target is attack-busy and another if either actor is airborne.
        /// With patience 0.5 and steps of 0.02, about 25 calls fill it normally and 9 with both
        /// extras.
        /// </summary>
        internal void CheckForMeleeAttack(float deltaTime)
        {
            if (IsGrounded && !FrontScanTarget(out damageInfo.hit))
            {
                return;
            }

            DesiredMoveDirection = Vector2.zero;

            if (HasRequiredConfidence())
            {
                Attack();
                ResetConfidence();
                RerollPatienceModifier();
            }

            if (Target.IsAttackBusy)
                AccumulateConfidence(deltaTime);

            // if airborne, build attack buffer
            if (!Target.IsGrounded || !IsGrounded)
            {
                AccumulateConfidence(deltaTime);
            }

            AccumulateConfidence(deltaTime);
        }

        internal void UpdateDesiredMoveTarget(Vector2 v)
        {
            
            DesiredMoveDirection = MoveToward(Position, v, CloseBuffer);
        }

        /// <summary>
        /// Returns full Speed outside slowingRadius and scales it linearly inside; for example,
        /// radius 0.5 and distance 0.25 give half Speed. The 0.1 floor keeps the division away from
        /// zero, and at zero distance the normalized direction is zero.
        /// </summary>
        private Vector2 MoveToward(Vector2 curr, Vector2 targ, float slowingRadius)
        {
            slowingRadius = Mathf.Max(slowingRadius, 0.1f);

            Vector2 direction = (targ - curr);
            float dist = direction.magnitude;

            direction = dist < slowingRadius ? 
                direction.normalized * Speed * (dist / slowingRadius) : 
                direction.normalized * Speed;

            return direction;
        }

        /// <summary>
        /// Mathf.Sign returns 1 for zero, so a side of 0 yields +1.
        /// </summary>
        internal void UpdateTargetLookSide(float targetSide)
        {
            this.targetLookSide = (int)Mathf.Sign(targetSide);
        }

        /// <summary>
        /// Fails when there is no target or the target bypasses front scans. Otherwise it succeeds
        /// when the target is in front range, with UP_DOWN_BASE_RANGE as the vertical tolerance and
        /// distMultiplier stretching the reach. result is null on failure, which clears
        /// damageInfo.hit for callers that pass it.
        /// </summary>
        internal bool FrontScanTarget(out Prop result, float distMultiplier = 1f)
        {
            if (!Target || ShouldBypassScan(Target, AttackDirection.Front))
            {
                result = null;
                return false;
            }

            if (this.IsInRange(Target, AttackDirection.Front, UP_DOWN_BASE_RANGE, distMultiplier))
            {
                result = Target;
                return true;
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Polling is skipped while moving or attacking, and when no TargetSystem was found.
        /// </summary>
        internal bool ShouldPollForATarget()
        {
            return m_TargetSystem && !IsMoveBusy && !IsAttackBusy;
        }

        /// <summary>
        /// Clears the target when either this NPC or its current target is the victim.
        /// </summary>
        void HandleOnDeath(DeathEvent e)
        {
            if(e.Victim == this)
                ClearTarget();
            else if (Target && e.Victim == Target)
                ClearTarget();
        }

        void HandleFinalBossDefeated(FinalBossDefeatedEvent e)
        {
            // handled this way because merchant NPC inherits from NPC. There's probably a better way to handle this
            if (this is GreySquirrel || m_GameMode == GameMode.Onslaught)
                return;

            ChangeState(ActionType.SmokePoofExit);
        }

        /// <summary>
        /// Reacts when the target jumps. If either meter is full and the target is in front range,
        /// the NPC jumps at half height when grounded and then attacks. The meters are not reset
        /// here.
        /// </summary>
        void HandleTargetJump(object sender, EventArgs e)
        {
            if (!HasRequiredConfidence() && !HasRequiredSprintBuildup())
                return;

            if (FrontScanTarget(out damageInfo.hit))
            {
                if (IsGrounded)
                    Jump(0.5f);

                Attack();
            }
        }

        internal bool HasRequiredConfidence()
        {
            return Confidence >= patience + PatienceModifier;
        }

        internal bool HasRequiredSprintBuildup()
        {
            return SprintConfidence >= sprintPatience + PatienceModifier;
        }

        /// <summary>
        /// Console command that flips the static flag shared by all NPCs.
        /// </summary>
        [CUDLR.Command("ai", "toggle ai updating", true)]
        public static void ToggleAI()
        {
            ShouldUpdateAI = !ShouldUpdateAI;
            CUDLR.Console.Log("AI updating = " + ShouldUpdateAI);
        }

        /// <summary>
        /// Magenta marks the slot one unit beside the target once attackSide is set, black while it
        /// is 0. The gray line joins the NPC to its TargetPosition.
        /// </summary>
        protected override void DrawGizmos()
        {
            base.DrawGizmos();

            Gizmos.color = attackSide == 0 ? Color.black : Color.magenta;
            if (Target)
            {
                Gizmos.DrawWireSphere(Target.Position + Vector2.right * attackSide, 0.05f);
                Gizmos.DrawLine(TargetPosition, Target.Position + Vector2.right * attackSide);
            }

            Gizmos.DrawWireSphere(TargetPosition, 0.05f);
            Gizmos.color = Color.gray;
            Gizmos.DrawLine(TargetPosition, Position);
        }
    }


    #region Extensions
    public static class AttackSideExtensions
    {
        public static int GetAttackSideInt(this AttackSide side)
        {
            // Every side other than Left, including None, maps to 1.
            return side == AttackSide.Left ? -1 : 1;
        }

        /// <summary>
        /// Mirrors paired sides; None and any unlisted value give None.
        /// </summary>
        public static AttackSide GetOppositeAttackSide(this AttackSide side)
        {
            switch (side)
            {
                case AttackSide.Left:
                    return AttackSide.Right;
                case AttackSide.Right:
                    return AttackSide.Left;
                case AttackSide.Up:
                    return AttackSide.Down;
                case AttackSide.Down:
                    return AttackSide.Up;
                case AttackSide.Above:
                    return AttackSide.Below;
                case AttackSide.Below:
                    return AttackSide.Above;
                default:
                    return AttackSide.None;
            }
        }
    }
    #endregion
}
