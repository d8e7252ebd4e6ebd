/*
 * Collectible actors that wait on the stage until an eligible actor overlaps them. Each update
 * emits idle particles and runs the base actor update. It then counts down activateTime, and once
 * the timer has run out and the pickup is grounded, checks the collect layers for overlapping
 * colliders. The first actor that passes IsAbleToPickup triggers the record tally, collection
 * event, PickupEffect and sound, and then the pickup deactivates itself. Subclasses supply
 * PickupEffect and the record type, and can override the sounds and the pickup rules.
 */
using Briralio.AI;
using UnityEngine;

namespace Briralio
{
    public abstract class Pickup : Actor
    {
        /// <summary>
        /// activateTime is how long after StartSetup the pickup waits before it can be collected.
        /// </summary>
        [Header("Pickup")]
        [SerializeField] private float activateTime = .5f;

        [Space]
        [SerializeField] private ParticleType particleType;
        [SerializeField] private Vector2 particleOffset = Vector2.zero;
        /// <summary>
        /// x and y bound the burst size. Unity's int Random.Range excludes the upper end, so (1, 3)
        /// gives 1 or 2, and equal ends give that value.
        /// </summary>
        [SerializeField] private Vector2Int particleAmount = new Vector2Int(1, 1);
        [SerializeField] private float particleDelay = 1;

        [Space]
        [SerializeField] private LayerMask collectMask;

        private float particleTimer;
        private float timer;

        bool isReady;

        /// <summary>
        /// Fixed buffer, so at most 10 overlaps are seen per check.
        /// </summary>
        Collider2D[] hits = new Collider2D[10];
        private BoxCollider2D boxCollider;

        /// <summary>
        /// Deactivation on collection is what makes the pickup count as dead.
        /// </summary>
        public override bool IsAlive => gameObject.activeInHierarchy;

        public Vector2 TargetDir { get; private set; }
        public float TargetForce { get; private set; }

        /// <summary>
        /// Size and Offset are zero when no BoxCollider2D exists, which gives a zero-size overlap
        /// box.
        /// </summary>
        private Vector2 Size => boxCollider ? boxCollider.size : Vector2.zero;
        private Vector2 Offset => boxCollider ? boxCollider.offset : Vector2.zero;

        virtual protected SoundType m_PickupSoundType => SoundType.Pickup;
        virtual protected SoundType m_RevealSoundType => SoundType.None;
        abstract protected RecordType m_PickupRecordType { get; }

        protected override void StartSetup()
        {
            base.StartSetup();

            boxCollider = GetComponent<BoxCollider2D>();

            timer = activateTime;
        }

        protected override void SetupUniqueFSMStates()
        {
            FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
            FSM.AddState(ActionType.Idle, new State_Idle());
            FSM.AddState(ActionType.SpringForth, new State_SpringForth());

        }

        public override void m_Update(float deltaTime)
        {
            if (particleType != ParticleType.None)
                Update_Particles(deltaTime);

            base.m_Update(deltaTime);

            // timer keeps falling past zero. Readiness also needs IsGrounded, so a pickup that is
            // still falling cannot be taken.
            timer -= deltaTime;

            isReady = timer <= 0f && IsGrounded;

            if (!isReady)
                return;

            // Every slot is checked and nulled, not just the returned count, so entries left from
            // an earlier call are not reprocessed. Collection stops at the first actor that
            // succeeds, so one pass gives the pickup to a single actor.
            if (Physics2D.OverlapBoxNonAlloc(Position + Offset, Size, 0f, hits, collectMask) > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (!hits[i])
                        continue;

                    if (CollectPickup(hits[i]))
                    {
                        hits[i] = null;
                        return;
                    }
                    hits[i] = null;
                }
            }
        }

        void Update_Particles(float deltaTime)
        {
            if (particleTimer <= 0f)
            {
                int amount = UnityEngine.Random.Range(particleAmount.x, particleAmount.y);

                for (int i = 0; i < amount; i++)
                    ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(particleType, GraphicPosition + particleOffset);

                // The next burst waits a random fraction of particleDelay, from 0 up to the full
                // delay.
                particleTimer = particleDelay * UnityEngine.Random.value;
            }
            else
                particleTimer -= deltaTime;
        }

        internal override void SetMoveVector(Vector2 moveVector, float speedMultiplier)
        {
            // Keeps only the direction. Speed comes from speedMultiplier, reduced by
            // airborneSpeedMultiplier in the air, and the result is used both as velocity and as
            // the desired direction.
            moveVector.Normalize();
            moveVector *= speedMultiplier;

            if (!IsGrounded)
                moveVector *= airborneSpeedMultiplier;

            velocity = moveVector;
            DesiredMoveDirection = moveVector;
            FireOnMove(moveVector);
        }

        /// <summary>
        /// TargetForce is capped at the remaining distance; for example, force 5 with the target 2
        /// away gives 2. TargetDir is not normalized.
        /// </summary>
        public void FollowTarget(Entity e, float force)
        {
            TargetDir = e.Position - Position;
            TargetForce = Mathf.Min(force, TargetDir.magnitude);
        }

        /// <summary>
        /// Enables the shadow and sets JumpVelocity for a height of multiplier times jumpHeight.
        /// The ground scuffle happens only when the jump starts from the ground.
        /// </summary>
        public override void Jump(float multiplier = 1f)
        {
            FireJumpEvent();

            SetShadowEnabled(true);

            if (IsGrounded)
                ScuffleGround();

            JumpVelocity = CalculateJumpVerticalSpeed(multiplier * jumpHeight);
        }

        /// <summary>
        /// Returns true for every entity and direction.
        /// </summary>
        internal override bool ShouldDamageIgnore(Entity e, AttackDirection attackDir)
        {
            return true;
        }

        /// <summary>
        /// Returns true for every entity and direction.
        /// </summary>
        protected override bool ShouldBypassScan(Entity e, AttackDirection attackDir)
        {
            return true;
        }

        #region Private

        /// <summary>
        /// Runs in this order: eligibility, record tally for players outside Demo mode, collection
        /// event at the pickup's position, effect, sound, then deactivation, which makes IsAlive
        /// false.
        /// </summary>
        private bool CollectPickup(Collider2D other)
        {
            Actor a = EntityManager.GetActorByCollider(other);

            if (!IsAbleToPickup(a)) 
                return false;

            if (m_GameMode != GameMode.Demo && a.IsPlayer)
            {
                ServiceLocator<RecordsProvider>.GetService().TallyRecord(m_PickupRecordType, 1);
            }
            
            EventManager.QueueGlobalEvent(new PickupCollectedEvent(this, (Vector2)transform.position));

            PickupEffect(a);

            PlaySound();

            gameObject.SetActive(false);
            return true;
        }

        private void PlaySound()
        {
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(m_PickupSoundType, Position);
        }

        virtual protected bool IsAbleToPickup(Actor a)
        {
            if (!a)
                return false;

            // Vertical overlap test. When the actor's Y offset is below the pickup's, the actor's
            // graphic top must reach the pickup's graphic position; otherwise the pickup's top
            // must reach the actor's.
            bool actorOnSameLayerAsPickup = (a.GetYOffset() < GetYOffset()) ?
                                            a.GetGraphicTopPoint().y >= GraphicPosition.y :
                                            GetGraphicTopPoint().y >= a.GraphicPosition.y;
            
            // Shadow enemies are refused unless they are GreySquirrel, and none of the listed
            // types can collect.
            return  a.IsAlive &&
                    (!a.IsShadowEnemy() || a is GreySquirrel) &&
                    !(a is Pickup || a is Jukebox || a is Shockwave || a is Heftable || a is Kickable || a is FallingHazard || a is Boomshroom) &&
                    a.IsInVulnerableState() &&
                    a.HasEnteredStage &&
                    actorOnSameLayerAsPickup;
        }

        public abstract void PickupEffect(Actor a);

        public void PlayPickupRevealSfx()
        {
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(m_RevealSoundType, Position);
        }
        #endregion

        private void OnDrawGizmos()
        {
            // Fetched here because gizmos can draw in the editor before StartSetup has cached the
            // collider.
            boxCollider = GetComponent<BoxCollider2D>();

            if (!boxCollider)
                return;

            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(transform.position + new Vector3(Offset.x, Offset.y, 0f), Size);
        }
    }
}
