/*
 * Runs a movable character: a per-actor state machine is built in AwakeSetup and then ticked from
 * m_Update, alongside movement smoothing, attack selection, hefting and throwing, status effects
 * and special points. Input or AI code sets DesiredMoveDirection and the sprint flag. UpdateActor
 * runs the FSM, eases velocity toward that direction using speed, acceleration and keyed modifier
 * tables, and hands the result to the Rigidbody2D or the transform. Attack methods copy an
 * AttackData entry from the attack set into lastAttackData, which then drives reach, power and
 * animation speed, and switch the FSM to the matching state. Small Fire methods raise C# events,
 * mostly through shared reusable EventArgs objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Briralio.AI;
using Common;

namespace Briralio
{
    /// <summary>
    /// Actor is a type of Entity that can move. All characters inherit from Actor.
    /// </summary>
    public class Actor : Prop
    {
        #region Events

        public event EventHandler OnAddAbilityPoint;

        public event EventHandler OnDepleteAbilityPoints;

        /// <summary>
        /// Carries the move vector reported by FireOnMove; that is the target vector
        /// HandleMoveVector computed, not the smoothed velocity, and OnSprinting is always raised
        /// right after it.
        /// </summary>
        public event EventHandler<EventArgs<Vector2>> OnMove;

        public event EventHandler<EventArgs<bool>> OnSprinting;

        public event EventHandler<EventArgs<bool>> OnHefting;

        public event EventHandler<EventArgs<bool>> OnWaiting;

        public event EventHandler<EventArgs<bool>> OnLaughing;

        public event EventHandler<EventArgs<bool>> OnHammernado;

        public event EventHandler<EventArgs<bool>> OnClimbIn;

        public event EventHandler<EventArgs<bool>> OnSupine;

        public event EventHandler<EventArgs<bool>> OnSlammed;

        /// <summary>
        /// Raised by both FireOnHeftedEvent and FireOnHeftedFlopEvent, so listeners cannot tell the
        /// two callers apart from the event alone.
        /// </summary>
        public event EventHandler<EventArgs<bool>> OnHefted;

        /// <summary>
        /// FireOnBeatenEvent turns its bool into 1 or 0 and raises it here.
        /// </summary>
        public event EventHandler<EventArgs<int>> OnStruckCount;

        public event EventHandler<EventArgs<string>> OnAttack;

        /// <summary>
        /// Raised every frame from FireAnimSpeedEvent once lastAttackData exists, carrying the
        /// animation rate derived from the current attack length.
        /// </summary>
        public event EventHandler<EventArgs<float>> OnAnimSpeed;

        public event EventHandler OnRevive;

        public event EventHandler OnSpecial;

        public event EventHandler OnRoll;

        public event EventHandler OnSlide;

        public event EventHandler OnGetUp;

        public event EventHandler OnJumpAttack;

        public event EventHandler OnLunge;

        public event EventHandler OnGroundPoundBegin;

        public event EventHandler OnGroundPoundHit;

        public event EventHandler OnBlock;

        public event EventHandler OnThrow;

        public event EventHandler OnHeft;

        /// <summary>
        /// Begin and end events get a freshly allocated EventArgs per call, unlike the shared args
        /// objects used by the other events.
        /// </summary>
        public event EventHandler<EventArgs<StatusEffect>> OnStatusEffectBegin;

        public event EventHandler<EventArgs<StatusEffect>> OnStatusEffectEnd;

        #endregion Events

        #region Properties

        /// <summary>
        /// Target direction that UpdateActor feeds to HandleMoveVector each frame; written by
        /// UpdateDesiredMoveDirection, SetMoveVector and the two Clear methods.
        /// </summary>
        public Vector2 DesiredMoveDirection { get; protected set; }

        public Vector2 Velocity { get { return velocity; } }

        public Vector3 Velocity3D { get { return new Vector3(Velocity.x, Velocity.y, 0f); } }

        /// <summary>
        /// Holds the raw direction last passed to HandleMoveVector, captured after the vertical
        /// part is zeroed for airborne or sprinting actors but before normalization, so its length
        /// can be anything.
        /// </summary>
        public Vector2 NormalizedVelocity { get { return normalizedVelocity; } }

        public float Weight { get { return weight; } }

        public int SpecialPoints { get { return specialPoints; } }
        public int MaxSpecialPoints { get { return maxSpecialPoints; } }

        /// <summary>
        /// AddAbilityPoint clamps to the maximum, so this normally becomes true when the counter
        /// equals MaxSpecialPoints exactly.
        /// </summary>
        public bool HasMaxSpecial { get { return SpecialPoints >= MaxSpecialPoints; } }
        /// <summary>
        /// Base power plus the Power of the attack data now loaded; for example a base of 1 with a
        /// loaded attack of power 2 gives 3, and with no attack data it is just the base.
        /// </summary>
        public int AttackPower { get { return baseAttackPower + LastAttackPowerBonus; } }

        /// <summary>
        /// The perk value from the achievement service is added only for display. If it raises the
        /// number, the text is wrapped in a lime rich-text color tag: with AttackPower 3 and perk 1
        /// the result is "&lt;color=lime&gt;4&lt;/color&gt;". A perk of zero or less shows the
        /// plain number.
        /// </summary>
        internal string GetAttackPowerString()
        {
            int atk = AttackPower;

            atk += ServiceLocator<AchievementProvider>.GetService().GetPerkValue(AchievementID.KILL_GRAY_SQUIRREL);

            if (atk > AttackPower)
                return string.Format("<color=lime>{0}</color>", atk.ToString());
            return atk.ToString();
        }

        private int LastAttackPowerBonus { get { return lastAttackData != null ? lastAttackData.Power : 0; } }

        /// <summary>
        /// Only actors with a cached Rigidbody2D, that are neither Pickup nor Heftable, have
        /// entered the stage and are not queued, flying away or exiting get clamped by ClampToView
        /// after each update.
        /// </summary>
        internal bool ShouldClampToView
        {
            get
            {
                return m_Rigidbody
                    && !(this is Pickup)
                    && !(this is Heftable)
                    && !IsInState(ActionType.EntranceQueue)
                    && !IsInState(ActionType.FlyAway)
                    && !IsInState(ActionType.ExitStageRight)
                    && HasEnteredStage;
            }
        }

        /// <summary>
        /// The busy flags come from the current FSM state, so each state object decides which
        /// actions it blocks; Attack, Jump, Roll and the pickup queries all check them.
        /// </summary>
        internal override bool IsAttackBusy { get { return FSM.GetCurrentState().IsAttackBusy; } }

        internal override bool IsMoveBusy { get { return FSM.GetCurrentState().IsMoveBusy; } }

        internal override bool IsRollBusy { get { return FSM.GetCurrentState().IsRollBusy; } }

        /// <summary>
        /// True while holding either an enemy or a heftable. It blocks the sprint setter, rolling,
        /// pickups and kicks.
        /// </summary>
        protected bool IsHefting { get { return m_HeftedEnemy || m_Heftable; } }

        protected bool IsHighJumping { get { return isHighJumping; } }

        /// <summary>
        /// Stays false while any entrance state is current, and also whenever EntranceQueue is the
        /// FSM default, which InitializeFSM sets. Some other code must change the default state
        /// before an actor counts as on stage.
        /// </summary>
        public override bool HasEnteredStage
        {
            get
            {
                return base.HasEnteredStage
                    && FSM.GetStateByID(ActionType.EntranceQueue) != FSM.GetDefaultState()
                    && !IsInState(ActionType.EntranceQueue)
                    && !IsInState(ActionType.BackgroundJumpIn)
                    && !IsInState(ActionType.ForegroundJumpIn)
                    && !IsInState(ActionType.FadeIn);
            }
        }

        protected bool IsSprinting
        {
            get { return isSprinting; }
            set
            {
                // Every write is dropped while hefting, false as well as true, so a sprint flag
                // that was already set stays set until the actor lets go.
                if (IsHefting) return;
                isSprinting = value;
            }
        }

        /// <summary>
        /// Death, revival, cliff death and repositioning states also count as not alive, so scans
        /// and hit filters skip actors in the middle of those sequences.
        /// </summary>
        public override bool IsAlive
        {
            get
            {
                return base.IsAlive
                    && !IsInState(ActionType.Dead)
                    && !IsInState(ActionType.Dying)
                    && !IsInState(ActionType.FindValidPosition)
                    && !IsInState(ActionType.Revive)
                    && !IsInState(ActionType.CliffDeath);
            }
        }

        internal float BaseSpeed { get { return speed; } }

        /// <summary>
        /// Chooses sprint or walk speed, then multiplies by every speed modifier; for example
        /// sprintSpeed 6 with one modifier of 0.5 gives 3.
        /// </summary>
        internal float Speed { get { return (IsSprinting ? sprintSpeed : speed) * GetSpeedModifierMultipler(); } }

        internal float SprintSpeed { get { return sprintSpeed * GetSpeedModifierMultipler(); } }

        internal float Acceleration { get { return acceleration * GetAccelerationMultiplier(); } }

        internal float JumpHeight { get { return jumpHeight; } }

        internal float StunDuration { get { return hitRecoverTime; } }

        internal override float AttackJumpReachMultiplier { get { return attackJumpReachMultiplier; } }

        #endregion Properties

        #region Attributes

        // Events
        private EventArgs<Vector2> vec2Args = new EventArgs<Vector2>();
        /// <summary>
        /// These args objects are shared and refilled before each raise. A listener that keeps a
        /// reference sees later values, and boolArgs is reused by many different events.
        /// </summary>
        private EventArgs<bool> boolArgs = new EventArgs<bool>();
        private EventArgs<string> stringArgs = new EventArgs<string>();
        private EventArgs<int> intArgs = new EventArgs<int>();

        // Movement
        [Space]
        [SerializeField]
        protected float speed = 2f;

        [SerializeField]
        protected float sprintSpeed = 6f;

        [SerializeField]
        protected float rollSpeed = 6f;

        [SerializeField]
        protected float acceleration = 1f;

        [Space]
        [FormerlySerializedAs("hitDelay")]
        [SerializeField]
        protected float hitRecoverTime = 0.5f;

        [Space]
        [SerializeField]
        private float weight = 1f;
        [SerializeField]
        protected Vector2 velocity = Vector2.zero;
        private Vector2 normalizedVelocity = Vector2.zero;

        // Attack
        [Header("Attack")]
        [SerializeField]
        protected AttackSet attackSet;
        /// <summary>
        /// This base value is also written into damageInfo.damage by InitializeDamageInfo at start.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("attackPower")]
        private int baseAttackPower = 1;
        [SerializeField]
        private float attackReachBonus;
        [SerializeField, Tooltip("This increases the effective range of an attack when in the air. Use this to stop close-range jump attacks.")]
        private float attackJumpReachMultiplier = 1f;
        /// <summary>
        /// Filled in by CacheComponents during StartSetup. When it is missing, ExecuteMove falls
        /// back to transform.Translate and ShouldClampToView stays false.
        /// </summary>
        protected Rigidbody2D m_Rigidbody;

        // Jump
        [Header("Jump")]
        [SerializeField]
        protected float jumpHeight = 1f;
        /// <summary>
        /// Scales both SetMoveVector and HandleMoveVector targets while not grounded.
        /// CheckLedgeJump also uses it to size its look-ahead distance.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("jumpMoveMultiplier")]
        protected float airborneSpeedMultiplier = 0.5f;
        private bool isSprinting;
        /// <summary>
        /// Latched in Jump from the sprint flag. Attack and PowerAttack use it to choose Lunge over
        /// JumpAttack in the air, and Indisposed clears it.
        /// </summary>
        private bool isHighJumping;

        // Special Abilities
        [Header("Special")]
        [SerializeField]
        private int maxSpecialPoints = 3;

        /// <summary>
        /// Starts at 1 so the first animation-speed event has a neutral value if it were raised
        /// before any attack data is loaded.
        /// </summary>
        private EventArgs<float> animSpeedArgs = new EventArgs<float>(1f);

        #endregion Attributes

        #region Lifecycle

        /// <summary>
        /// The collections are created before any FSM state is built and before the first tick.
        /// UpdateStatusEffects, GetMultiplier and the Add methods all use them without their own
        /// creation step.
        /// </summary>
        protected override void AwakeSetup()
        {
            base.AwakeSetup();

            statusEffects = new List<StatusEffect>();
            speedAffectorLookup = new Dictionary<object, float>();
            externalForcesLookup = new Dictionary<object, Vector2>();
            accelerationAdjustLookup = new Dictionary<object, float>();

            // Shared states go in first, then the overridable per-class set. InitializeFSM must
            // come last because it switches to EntranceQueue, which the shared set registers.
            SetupUniversalFSMStates();
            SetupUniqueFSMStates();
            InitializeFSM();
        }

        /// <summary>
        /// The FSM is deactivated after the base teardown, so no state keeps running on a destroyed
        /// actor.
        /// </summary>
        protected override void Destroy()
        {
            base.Destroy();

            FSM.Deactivate();
        }

        protected override void SubscribeLifetimeEvents(bool shouldSubscribe)
        {
            base.SubscribeLifetimeEvents(shouldSubscribe);

            // Player actors stop after the base subscription; only non-players listen for stage
            // complete and game over.
            if (IsPlayer)
                return;

            if (shouldSubscribe)
            {
                EventManager.AddGlobalListener<StageCompleteEvent>(HandleOnLevelComplete);
                EventManager.AddGlobalListener<GameOverEvent>(HandleOnGameOver);
            }
            else
            {
                EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleOnLevelComplete);
                EventManager.RemoveGlobalListener<GameOverEvent>(HandleOnGameOver);
            }
        }

        /// <summary>
        /// Stops a non-player dead at stage end: clears the target and velocity, puts the rigidbody
        /// to sleep, and reports a zero move so listeners see no motion.
        /// </summary>
        private void HandleOnLevelComplete(StageCompleteEvent e)
        {
            ClearMoveVector();

            if (m_Rigidbody) m_Rigidbody.Sleep();

            FireOnMove(Vector2.zero);
        }

        private void HandleOnGameOver(GameOverEvent e)
        {
            ClearMoveVector();

            if (m_Rigidbody) m_Rigidbody.Sleep();

            FireOnMove(Vector2.zero);
        }

        protected override void StartSetup()
        {
            // These run before base.StartSetup, so anything the base does at start already sees
            // the rigidbody, the attack data and the attacker fields.
            CacheComponents();
            InitializeAttackData();
            InitializeDamageInfo();

            base.StartSetup();
        }

        /// <summary>
        /// Caches a reference to the attached Rigidbody2D.
        /// </summary>
        protected void CacheComponents()
        {
            m_Rigidbody = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// lastAttackData is assigned here and afterwards only changed in place through CopyValues,
        /// Clear and Update calls. The attack methods use it without null checks, so this must run
        /// before any attack. With an attack set, the starting reach comes from the set's base
        /// reach bonus.
        /// </summary>
        protected void InitializeAttackData()
        {
            if (attackSet)
                lastAttackData = new AttackData(attackSet.m_AttackSetData.GetBaseReachBonus());
            else
                lastAttackData = new AttackData();
        }

        /// <summary>
        /// Marks this actor as the attacker in both info objects and seeds the outgoing damage with
        /// the base attack power; Hit later adds any attacker boost to incoming damage.
        /// </summary>
        protected void InitializeDamageInfo()
        {
            attackInfo.attacker = this;
            damageInfo.attacker = this;
            damageInfo.damage = baseAttackPower;
        }

        #region FSM

        /// <summary>
        /// Sets up the FSM states shared between all Actors.
        /// </summary>
        private void SetupUniversalFSMStates()
        {
            // FSM is null until this runs, which is why IsInState and GetFSMStateName check for
            // null while most other methods assume it exists.
            FSM = new StateMachine<ActionType, Actor>(this);

            FSM.AddState(ActionType.EntranceQueue, new State_EntranceQueue());
            FSM.AddState(ActionType.Appear, new State_Appear());
            FSM.AddState(ActionType.Appear_Getup, new State_AppearGetup());
            FSM.AddState(ActionType.StatueEnter, new State_StatueEnter());
            FSM.AddState(ActionType.BackgroundJumpIn, new State_BackgroundJumpIn());
            FSM.AddState(ActionType.ForegroundJumpIn, new State_ForegroundJumpIn());
            FSM.AddState(ActionType.FadeIn, new State_FadeIn());
            FSM.AddState(ActionType.SmokePoofEnter, new State_SmokePoofEnter());
            FSM.AddState(ActionType.JumpInAfterApex, new State_JumpInApex());
            FSM.AddState(ActionType.WalkIn, new State_WalkIn());
            FSM.AddState(ActionType.SprintIn, new State_SprintIn());
            FSM.AddState(ActionType.Sprint, new State_Sprint());
            FSM.AddState(ActionType.SpringForth, new State_SpringForth());
            FSM.AddState(ActionType.WaitForCamera, new State_WaitForCamera());
            FSM.AddState(ActionType.WaitForProximity, new State_WaitForProximity());
            FSM.AddState(ActionType.ExitStageRight, new State_ExitStageRight());
            FSM.AddState(ActionType.CliffDeath, new State_CliffDeath());
            FSM.AddState(ActionType.Confused, new State_Confused(this));
            FSM.AddState(ActionType.Dead, new State_Dead());
            FSM.AddState(ActionType.FindValidPosition, new State_FindValidPosition());
            FSM.AddState(ActionType.GroundPound, new State_GroundPound(this));
            FSM.AddState(ActionType.Hefted, new State_Hefted(this));
            FSM.AddState(ActionType.JumpAttack, new State_JumpAttack());
            FSM.AddState(ActionType.HoldingEnemy, new State_HeftEnemy(this));
            FSM.AddState(ActionType.PickupHeftable, new State_PickupHeftable());
            FSM.AddState(ActionType.PowerAttack, new State_Attack(this, AttackDirection.AoE));
            FSM.AddState(ActionType.Revive, new State_Revive());
            // rollSpeed is read once here when the state is built, so later changes to the
            // serialized field do not reach the Roll state; the Roll method passes the current
            // value to SetMoveVector separately.
            FSM.AddState(ActionType.Roll, new State_Roll(rollSpeed));
            FSM.AddState(ActionType.Slammed, new State_Slammed());
            FSM.AddState(ActionType.Slide, new State_Slide(this));
            FSM.AddState(ActionType.Special, new State_Special(this));
            FSM.AddState(ActionType.Stunned, new State_Stunned());
            FSM.AddState(ActionType.Beaten, new State_Beaten());
            FSM.AddState(ActionType.Thrown, new State_Thrown(this));
            FSM.AddState(ActionType.ThrowEnemy, new State_ThrowEnemy(this, AttackDirection.Front));
            FSM.AddState(ActionType.ThrowHeftable, new State_ThrowHeftable(this, AttackDirection.Front));
            FSM.AddState(ActionType.SmokePoofExit, new State_PoofAway());
            FSM.AddState(ActionType.ShadowDodge, new State_ShadowDodge(5f));
            FSM.AddState(ActionType.Circle, new State_Circle());
        }

        /// <summary>
        /// Overidden in sub-classes. Useful for sharing FSM states between different AI configurations.
        /// </summary>
        protected virtual void SetupUniqueFSMStates()
        {
            // Subclasses override this to supply their own versions of these states. The base set
            // gives every actor the states InitializeFSM and the attack code switch into, such as
            // Idle, Attacking and Lunge.
            FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
            FSM.AddState(ActionType.Lunge, new State_Lunge(this, 1f));
            FSM.AddState(ActionType.Attacking, new State_Attack(this, AttackDirection.Front));
            FSM.AddState(ActionType.Idle, new State_Idle());
            FSM.AddState(ActionType.KnockedDown, new State_KnockedDown(this));
            FSM.AddState(ActionType.Hesitate, new State_Hesitate(0.45000002f));
            FSM.AddState(ActionType.WaitForBattleClear, new State_WaitForBattleClear(true, false));
            FSM.AddState(ActionType.Circle, new State_Circle());
        }

        /// <summary>
        /// Sets the FSM to its default state and activates the FSM.
        /// </summary>
        private void InitializeFSM()
        {
            // EntranceQueue becomes both the default and the current state, then the machine
            // starts. HasEnteredStage stays false until a different default is set.
            FSM.SetDefaultState(ActionType.EntranceQueue);
            FSM.ChangeState(ActionType.EntranceQueue);
            FSM.Activate();
        }

        #endregion FSM

        /// <summary>
        /// Debug labels are drawn only when the global GameManager flag is on.
        /// </summary>
        private void OnGUI()
        {
            if (!GameManager.shouldDrawOnGui) return;

            DrawDebugGUI();
        }

        protected virtual void DrawDebugGUI()
        {
            Vector3 pos = GameCamera.m_Camera.WorldToScreenPoint(transform.position);
            // WorldToScreenPoint measures y from the bottom of the screen while GUI rectangles
            // measure it from the top, so the value is flipped. The 150-wide label is then
            // centered on the actor and turns red while the actor is move-busy.
            pos.y = Screen.height - pos.y;
            GUI.skin.label.fontSize = 18;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUI.color = IsMoveBusy ? Color.red : Color.black;
            GUI.Label(new Rect(pos.x - 75f, pos.y, 150f, 60f), FSM.GetNameOfCurrentState());
        }

        #endregion Lifecycle

        #region Core State Functions

        /// <summary>
        /// Driven externally with a delta time rather than by Unity's Update. During GameOver and
        /// SceneTransition it only clears movement. Otherwise it runs the entity update, the
        /// animation speed event, the actor update, and finally the view clamp, so the clamp acts
        /// on the position just moved.
        /// </summary>
        public override void m_Update(float deltaTime)
        {
            if (!isActiveAndEnabled) return;

            switch (m_GameState)
            {
                // Paused or niche states
                case GameStateType.GameOver:
                case GameStateType.SceneTransition:
                    ClearMoveVector();
                    break;

                default:
                    UpdateEntity(deltaTime);
                    FireAnimSpeedEvent();
                    UpdateActor(deltaTime);
                    if (ShouldClampToView) ClampToView();
                    break;
            }
        }

        /// <summary>
        /// Updates the actor, handling movement and state transitions.
        /// </summary>
        /// <param name="deltaTime">The time elapsed since the last frame.</param>
        protected void UpdateActor(float deltaTime)
        {
            // Game-mode and speed-modifier multipliers scale the FSM's delta as well, so state
            // timers run slower for slowed actors. Movement gets the speed modifiers twice: once
            // inside Speed for the target size, and once in the delta that sets the easing rate.
            float speedMultiplier = GetGameModeMultiplier() * GetSpeedModifierMultipler();

            // Run FSMs
            if (FSM.IsActivated)
                FSM.m_Update(deltaTime * speedMultiplier);

            // A zero delta (for example a frozen frame) stops the move animation and zeroes the
            // rigidbody velocity. It also returns early, so status effect timers do not advance
            // that frame.
            if (Mathf.Abs(deltaTime) < float.Epsilon)
            {
                StopMoveAnimation();
                ExecuteMove(Vector2.zero, 0f);
                return;
            }

            // Example: Speed 2, multiplier 1, delta 0.02 and Acceleration 1 give a target of
            // length 2 and an easing step of 0.02 toward it.
            HandleMoveVector(DesiredMoveDirection, Speed, speedMultiplier * deltaTime);

            // The entity's velocity is now updated, so act on it.
            ExecuteMove(velocity, deltaTime);

            // Status effects tick after movement, using the unscaled delta, so slowing an actor
            // does not stretch its effect durations.
            UpdateStatusEffects(deltaTime);
        }

        private void UpdateStatusEffects(float deltaTime)
        {
            // The loop walks backwards so RemoveAt does not skip the next entry. An effect whose
            // m_Update returns false raises its end event while still in the list, then is
            // removed.
            for (int i = statusEffects.Count - 1; i >= 0; i--)
            {
                if (!statusEffects[i].m_Update(deltaTime))
                {
                    OnStatusEffectEnd.Fire(this, new EventArgs<StatusEffect>(statusEffects[i]));
                    statusEffects.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Safeguard code that clamps the Actor to the view space.
        /// </summary>
        protected virtual void ClampToView()
        {
            // Bounds are taken at the actor's own depth from the camera, in camera-local space.
            // CAMERA_VIEW_PADDING is negative, so subtracting it raises the lower corner and
            // adding it lowers the upper corner, shrinking the allowed box by 0.5 on each side.
            Camera cam = GameCamera.m_Camera;
            if (!cam) return;

            // Get worldspace position relative to camera
            float cameraDepth = cam.transform.InverseTransformPoint(transform.position).z;
            Vector3 localSpacePos = cam.transform.InverseTransformPoint(transform.position);

            // ViewportToWorldPoint reads the z component as distance from the camera, so
            // (0,0,depth) and (1,1,depth) are the bottom-left and top-right of the view at the
            // actor's depth.
            Vector3 min = cam.ViewportToWorldPoint(Vector3.forward * cameraDepth) - (Vector3.one * CAMERA_VIEW_PADDING);
            Vector3 max = cam.ViewportToWorldPoint(new Vector3(1f, 1f, cameraDepth)) + (Vector3.one * CAMERA_VIEW_PADDING);

            min = cam.transform.InverseTransformPoint(min);
            max = cam.transform.InverseTransformPoint(max);

            float clampedX = Mathf.Clamp(localSpacePos.x, min.x, max.x);
            float clampedY = Mathf.Clamp(localSpacePos.y, min.y, max.y);

            // Only the vertical position is written back; the rigidbody's x is kept as is, so this
            // clamp never moves the actor sideways.
            m_Rigidbody.position = new Vector3(m_Rigidbody.position.x, cam.transform.TransformPoint(new Vector3(clampedX, clampedY, localSpacePos.z)).y);
        }

        /// <summary>
        /// Fires an event indicating the Actor's designed movement velocity.
        /// </summary>
        /// <param name="moveVector">The designed movement vector.</param>
        protected void FireOnMove(Vector2 moveVector)
        {
            // Both shared args are filled before either event is raised, so an OnMove listener
            // already sees the matching sprint value in boolArgs.
            vec2Args.SetValue(moveVector);
            boolArgs.SetValue(IsSprinting);
            OnMove.Fire(this, vec2Args);
            OnSprinting.Fire(this, boolArgs);
        }

        private void FireAnimSpeedEvent()
        {
            if (lastAttackData == null) return;
            // Rate is 0.5 divided by the attack length, times the game-mode and speed multipliers.
            // An attack length of 0.25 gives 2 and a length of 1 gives 0.5; a zero or negative
            // length falls back to 1.
            animSpeedArgs.SetValue((lastAttackData.AttackLength > 0f ? 0.5f / lastAttackData.AttackLength : 1f) * GetGameModeMultiplier() * GetSpeedModifierMultipler());
            OnAnimSpeed.Fire(this, animSpeedArgs);
        }

        internal void FireOnHefting()
        {
            boolArgs.SetValue(IsHefting);
            OnHefting.Fire(this, boolArgs);
        }

        internal void FireOnSpecialEvent()
        {
            OnSpecial.Fire();
        }

        internal void FireOnLungeEvent()
        {
            OnLunge.Fire();
        }

        internal void FireOnHeftEvent()
        {
            OnHeft.Fire();
        }

        internal void FireOnHeftedEvent(bool value)
        {
            boolArgs.SetValue(value);
            OnHefted.Fire(this, boolArgs);
        }

        internal void FireOnSlideEvent()
        {
            OnSlide.Fire();
        }

        internal void FireOnRollEvent()
        {
            OnRoll.Fire();
        }

        internal void FireOnAttack(string s)
        {
            stringArgs.SetValue(s);
            OnAttack.Fire(this, stringArgs);
        }

        internal void FireOnJumpAttack()
        {
            OnJumpAttack.Fire(this, EventArgs.Empty);
        }

        internal void FireOnThrow()
        {
            OnThrow.Fire(this, EventArgs.Empty);
        }

        internal void FireOnBlockEvent()
        {
            OnBlock.Fire(this, EventArgs.Empty);
        }

        internal void FireOnSlammedEvent(bool value = true)
        {
            boolArgs.SetValue(value);
            OnSlammed.Fire(this, boolArgs);
        }

        internal void FireOnGetUpEvent()
        {
            OnGetUp.Fire(this, EventArgs.Empty);
        }

        internal void FireOnBeatenEvent(bool value)
        {
            // The bool is sent as an int, true becoming 1 and false 0, on OnStruckCount.
            intArgs.SetValue(value ? 1 : 0);
            OnStruckCount.Fire(this, intArgs);
        }

        internal void FireOnGroundPoundBeginEvent()
        {
            OnGroundPoundBegin.Fire(this, EventArgs.Empty);
        }

        internal void FireOnGroundPoundHitEvent()
        {
            OnGroundPoundHit.Fire(this, EventArgs.Empty);
        }

        internal void FireOnSupineEvent(bool value = true)
        {
            boolArgs.SetValue(value);
            OnSupine.Fire(this, boolArgs);
        }

        internal void FireOnHeftedFlopEvent(bool value)
        {
            boolArgs.SetValue(value);
            OnHefted.Fire(this, boolArgs);
        }

        internal void FireOnReviveEvent()
        {
            OnRevive.Fire(this, EventArgs.Empty);
        }

        internal void FireOnWaitingEvent(bool value)
        {
            boolArgs.SetValue(value);
            OnWaiting.Fire(this, boolArgs);
        }

        internal void FireOnLaughingEvent(bool value)
        {
            boolArgs.SetValue(value);
            OnLaughing.Fire(this, boolArgs);
        }

        internal void FireOnHammernadoEvent(bool value)
        {
            boolArgs.SetValue(value);
            OnHammernado.Fire(this, boolArgs);
        }

        internal void FireOnClimbInEvent(bool value)
        {
            boolArgs.SetValue(value);
            OnClimbIn.Fire(this, boolArgs);
        }

        /// <summary>
        /// Queued rather than sent at once. This actor is passed as both the victim and the last
        /// argument, together with the killer and the kill type.
        /// </summary>
        protected void FireOnKillEvent(Actor attacker, KillType type)
        {
            EventManager.QueueGlobalEvent<KillEvent>(new KillEvent(this, attacker, this, type));
        }

        #endregion Core State Functions

        #region Attack/Defend Functions

        /// <summary>
        /// Performs an attack.
        /// </summary>
        /// <param name="isForced">If true, ignores any busy states.</param>
        /// <param name="speedMultiplier">For buffing or slowing down the animation speed.</param>
        internal void Attack(bool isForced = false, float speedMultiplier = 1f)
        {
            // A forced call skips only this check. The airborne branch calls JumpAttack and Lunge,
            // which check IsAttackBusy again, so a forced airborne attack still does nothing while
            // busy.
            if (!isForced && IsAttackBusy) return;

            // Hurl if attacking while holding something
            if (IsInState(ActionType.HoldingEnemy))
            {
                ChangeState(ActionType.ThrowEnemy);
                return;
            }

            // Any airborne attack sets the knockdown flag, then uses Lunge after a sprint jump or
            // JumpAttack otherwise; the combo logic below is used only on the ground.
            if (!IsGrounded)
            {
                damageInfo.isKnockdown = true;

                if (isHighJumping)
                    Lunge();
                else
                    JumpAttack();

                return;
            }

            // The nearest target is judged by horizontal distance alone among the front-scan hits;
            // if nothing is found, closestAsset stays null.
            Prop[] assetsInRange;
            FrontScan(out assetsInRange);
            Entity closestAsset = null;
            float closestDist = float.MaxValue;
            for (int i = 0; i < assetsInRange.Length; i++)
            {
                float dist = Mathf.Abs(assetsInRange[i].Position.x - Position.x);
                if (dist < closestDist)
                {
                    closestAsset = assetsInRange[i];
                    closestDist = dist;
                }
            }

            // With no target the normalized distance is 1 and the combo time is left as it was.
            // With a target it is the horizontal gap over attack range, clamped: a gap of 0.5 with
            // range 1 gives 0.5, and any gap beyond range gives 1.
            if (!closestAsset)
                attackInfo.distance01 = 1f;
            else
            {
                attackInfo.comboTimeLeft = attackTimer;
                attackInfo.distance01 = Mathf.Clamp01(Mathf.Abs(Position.x - closestAsset.Position.x) / GetAttackRange(closestAsset));
            }

            // A null result means no entry was valid; AcquireMostRelevantAttackData has already
            // reset the combo info in that case.
            AttackData data = AcquireMostRelevantAttackData(closestAsset);

            if (data == null) return;

            // The chosen data is copied into the existing lastAttackData object rather than
            // replacing it, then its timing is scaled by speedMultiplier.
            lastAttackData.CopyValues(data);
            lastAttackData.ApplySpeedMultiplier(speedMultiplier);

            damageInfo.isKnockdown = data.IsKnockdown() || !IsGrounded;

            // A throw-type attack starts holding the enemy instead of striking; every other type
            // keeps the attack's hit sound and enters Attacking.
            switch (data.AttackType)
            {
                case AttackType.Throw:
                    ChangeState(ActionType.HoldingEnemy);
                    break;

                default:
                    damageInfo.hitSound = data.HitSound;
                    ChangeState(ActionType.Attacking);
                    break;
            }
        }

        /// <summary>
        /// Refreshes the reach of lastAttackData.
        /// </summary>
        internal void UpdateAttackData()
        {
            // Only the reach is refreshed from the set's base reach bonus; without an attack set
            // nothing changes.
            if (attackSet)
                lastAttackData.UpdateReach(attackSet.m_AttackSetData.GetBaseReachBonus());
        }

        /// <summary>
        /// The result is a separate object: a copy of the last attack, or an entry taken straight
        /// from the attack data. Attack then copies it into lastAttackData.
        /// </summary>
        protected AttackData AcquireMostRelevantAttackData(Entity e)
        {
            AttackData highestPriorityData = null;
            if (lastAttackData != null)
                highestPriorityData = new AttackData(lastAttackData);

            // After a standard attack the next attack is picked from that attack's own
            // follow-ups, which chains combos. Otherwise (no attack yet, or after a reset or a
            // non-standard attack) it is picked from the whole set. The copy keeps lastAttackData
            // untouched during the search.
            if (highestPriorityData.AttackType == AttackType.Standard)
                highestPriorityData = GetValidAttack(highestPriorityData, attackInfo, e);
            else
                highestPriorityData = GetValidAttack(attackInfo, e);

            // A failed search resets the combo counters and clears lastAttackData, so the next
            // attempt starts from a cleared attack record.
            if (highestPriorityData == null)
            {
                ResetAttackInfo();
                return null;
            }

            return highestPriorityData;
        }

        internal void PowerAttack()
        {
            // Only let player perform this attack when doing a standard attack
            if (!IsInState(ActionType.Attacking) && !IsInState(ActionType.JumpAttack) && IsAttackBusy) return;

            // Normal attack states may be interrupted by this. In the air it always becomes a
            // Lunge.
            if (!IsGrounded)
            {
                Lunge();
                return;
            }

            // Holding an enemy or sprinting turns a power attack into a normal Attack; while
            // holding, Attack then throws the enemy.
            if (IsInState(ActionType.HoldingEnemy) || IsSprinting || IsHighJumping && !IsGrounded)
            {
                Attack(false, 1f);
            }
            else
            {
                // The combo is reset before loading the power attack, so the next normal attack
                // does not chain from the interrupted one; power attacks always knock down.
                ResetAttackInfo();

                var powerAtk = (AttackData)attackSet.m_AttackSetData.PowerAttack;

                lastAttackData.CopyValues(powerAtk);

                damageInfo.isKnockdown = true;
                damageInfo.hitSound = powerAtk.HitSound;
                ChangeState(ActionType.PowerAttack);
            }
        }

        /// <summary>
        /// Returns the highest priority AttackData that is in range of the supplied target.
        /// </summary>
        private AttackData GetValidAttack(AttackData data, AttackInfo info, Entity target)
        {
            // The follow-up list is read in order and the first entry valid for this context and
            // target is returned, so list order sets priority.
            for (int i = 0; i < data.Attacks.Count; i++)
            {
                // The highest priority attack that is valid for this attackInfo context.
                if (data.Attacks[i].Entry.IsValid(info, target))
                    return data.Attacks[i].Entry;
            }

            return null;
        }

        /// <summary>
        /// Returns the highest priority AttackData that is in range of the supplied target.
        /// </summary>
        private AttackData GetValidAttack(AttackInfo info, Entity target)
        {
            // Same first-valid-wins search, but over the whole attack set instead of one attack's
            // follow-ups.
            AttackSetData set = attackSet.m_AttackSetData;

            if (set == null)
                return null;

            for (int i = 0; i < set.Attacks.Count; i++)
            {
                // The highest priority attack that is valid for this attackInfo context.
                if (set.Attacks[i].Entry.IsValid(info, target))
                    return set.Attacks[i].Entry;
            }

            return null;
        }

        /// <summary>
        /// Creates a smoke poof when landing.
        /// </summary>
        protected override void ScuffleGround()
        {
            base.ScuffleGround();

            if (!HasEnteredStage) return;
        }

        /// <summary>
        /// Performs a jump attack.
        /// </summary>
        protected void JumpAttack()
        {
            // Shared pattern for the special moves: leave if busy, load the move's data from the
            // attack set when there is one, then enter the state. Without an attack set the state
            // still starts, using whatever lastAttackData held before.
            if (IsAttackBusy) return;

            if (attackSet)
            {
                var jumpAtk = (AttackData)attackSet.m_AttackSetData.JumpAttack;
                lastAttackData.CopyValues(jumpAtk);
            }

            ChangeState(ActionType.JumpAttack);
        }

        /// <summary>
        /// Performs a ground pound.
        /// </summary>
        protected void GroundPound()
        {
            // Follows the JumpAttack pattern with the ground-pound entry and state.
            if (IsAttackBusy) return;

            if (attackSet)
            {
                var atk = (AttackData)attackSet.m_AttackSetData.GroundPoundAttack;
                lastAttackData.CopyValues(atk);
            }

            ChangeState(ActionType.GroundPound);
        }

        /// <summary>
        /// Performs a slide attack.
        /// </summary>
        protected void Slide()
        {
            // Follows the JumpAttack pattern with the slide entry and state.
            if (IsAttackBusy) return;

            if (attackSet)
            {
                var atk = (AttackData)attackSet.m_AttackSetData.SlideAttack;
                lastAttackData.CopyValues(atk);
            }

            ChangeState(ActionType.Slide);
        }

        /// <summary>
        /// Performs a lunge dash.
        /// </summary>
        protected void Lunge()
        {
            // Follows the JumpAttack pattern with the lunge entry; Attack and PowerAttack call
            // this for airborne attacks.
            if (IsAttackBusy) return;

            if (attackSet)
            {
                var atk = (AttackData)attackSet.m_AttackSetData.LungeAttack;
                lastAttackData.CopyValues(atk);
            }

            ChangeState(ActionType.Lunge);
        }

        /// <summary>
        /// Called after being heft attacked.
        /// </summary>
        /// <param name="thrower">The Actor responsible for the heft.</param>
        internal void Hefted(Actor thrower)
        {
            if (!thrower) return;

            // lastThrower is what Thrown, Release, Hit and the scan filters look at to know who
            // holds this actor.
            lastThrower = thrower;

            // The holder's current speed product is stored as a modifier keyed by the holder, so
            // the held actor's timing follows the holder's slowdown; ClearLastThrower removes it
            // by the same key.
            AddSpeedModifier(lastThrower, lastThrower.GetSpeedModifierMultipler());

            ChangeState(ActionType.Hefted);
        }

        /// <summary>
        /// Call this to release to grip from a held enemy.
        /// </summary>
        /// <param name="thrower">This will release the same enemy the thrower is holding.</param>
        internal void Release(Actor thrower)
        {
            if (thrower == this)
                Debug.LogError("Release() is supposed to be called externally on another!", this);

            // The holder's speed modifier is removed and lastThrower is nulled before the actor is
            // put back in the air.
            ClearLastThrower(thrower);

            // The released actor starts from the holder's jump height plus its own carried height
            // and takes over the holder's vertical velocity. Only then is the heft offset cleared,
            // so it falls from where it was carried.
            AddOffset(OffsetType.Jump, thrower.GetYOffset(OffsetType.Jump) + GetYOffset(OffsetType.Heft));

            UpdateJumpVelocity(thrower.JumpVelocity);
            ClearOffset(OffsetType.Heft);
        }

        /// <summary>
        /// This will clear the reference to the lastThrower.
        /// </summary>
        internal void ClearLastThrower()
        {
            ClearLastThrower(lastThrower);
        }

        /// <summary>
        /// Finds a reference to the lastThrower to change the care lastThrower.
        /// </summary>
        internal void ClearLastThrower(Actor thrower)
        {
            // The modifier keyed by the given actor is removed, but lastThrower is nulled whatever
            // actor is passed.
            if (!thrower) return;

            ClearSpeedModifier(thrower);
            lastThrower = null;
        }

        /// <summary>
        /// Called after being thrown by another Actor.
        /// </summary>
        /// <param name="thrower">The Actor responsible for the throw.</param>
        internal override void Thrown(Actor thrower)
        {
            // Only an actor that was first Hefted, and so has lastThrower set, can be thrown;
            // other calls are ignored.
            if (!lastThrower) return;

            // The thrown actor becomes a projectile whose power is the rounded sum of both
            // weights; weights 1 and 1 give power 2.
            lastAttackData.UpdatePower(Mathf.RoundToInt(Weight + thrower.Weight));

            float speed = 1f;
            // Speed is the weight difference clamped to 1..5: thrower 3 and thrown 1 gives 2,
            // while an equal or heavier thrown actor gives 1.
            if (lastThrower) speed = Mathf.Max(1f, Mathf.Min(lastThrower.Weight - Weight, 5f));

            // When the thrower is also lastThrower, this replaces the value Hefted stored under
            // the same key rather than adding a second modifier.
            AddSpeedModifier(thrower, speed);
            ChangeState(ActionType.Thrown);
        }

        /// <summary>
        /// Acquires all Kickable that are within range and are not busy.
        /// </summary>
        /// <returns>True, if there's a Kickable, and must be an active state. Returns false if there's no Kickable
        /// or there's the Actor is hefting or in a busy Attack state.</returns>
        protected bool QueryKickable()
        {
            if (IsHefting || IsAttackBusy || !IsGrounded)
                return false;

            Prop[] assetsInRange = new Prop[0];
            FrontScan(out assetsInRange);
            Kickable kickable = null;

            // The first Kickable in scan order is taken, not the nearest one.
            for (int i = 0; i < assetsInRange.Length; i++)
            {
                if (assetsInRange[i] is Kickable)
                {
                    kickable = assetsInRange[i] as Kickable;
                    break;
                }
            }

            if (!kickable) return false;

            AttackSetData set = attackSet.m_AttackSetData;

            if (set == null) return false;

            // The kick attack data is loaded before the kick and before the Hesitate state, so
            // anything reading lastAttackData during the kick sees the kick's values.
            var kickAtk = (AttackData)attackSet.m_AttackSetData.SwiftKickAttack;

            lastAttackData.CopyValues(kickAtk);

            FireOnAttack("Kick Trigger");
            kickable.Kick(this);
            ChangeState(ActionType.Hesitate);

            return true;
        }

        /// <summary>
        /// Loads the heftable hurl attack, then enters ThrowHeftable; the actual release happens
        /// later in ThrowHeftable, which clears m_Heftable.
        /// </summary>
        protected void StartTossHeftable()
        {
            if (IsAttackBusy) return;

            AttackSetData set = attackSet.m_AttackSetData;

            if (set == null)
                return;

            var hurlHeftAtk = (AttackData)attackSet.m_AttackSetData.HeftableHurl;

            lastAttackData.CopyValues(hurlHeftAtk);

            ChangeState(ActionType.ThrowHeftable);
        }

        /// <summary>
        /// Acquires all Heftable that are within range and are not busy.
        /// </summary>
        /// <returns>True, if there's a Heftable, and must be an active state. Returns false if there's no Heftable
        /// or there's the Actor is hefting or in a busy Attack state.</returns>
        protected bool QueryPickup()
        {
            if (IsHefting || IsAttackBusy || !IsGrounded)
                return false;

            // Looks for heftables in a 0.5 radius around the actor's position, on the heftable
            // physics mask, and takes the first one Pickup accepts.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(Position, 0.5f, Masks.Heftable);

            if (colliders.Length > 0)
            {
                for (int i = 0; i < colliders.Length; i++)
                {
                    Entity e = EntityManager.GetEntityByCollider(colliders[i]);

                    if (e)
                    {
                        Heftable h = e as Heftable;

                        if (h && Pickup(h))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Lifes an assset off the ground and readies it for a hurl.
        /// </summary>
        /// <param name="h">The actor to pluck up.</param>
        /// <returns>True if the Actor ultimately hefts, otherwise its false.</returns>
        protected bool Pickup(Heftable h)
        {
            // Fails when airborne, busy, already holding something, or when the heftable already
            // has a hefter or is itself busy, so two actors cannot lift the same object.
            if (!IsGrounded || IsAttackBusy || m_Heftable || h == null || h.m_Hefter != null || h.IsAttackBusy) return false;

            // The reference is stored before FireOnHefting so the event reports true, and the
            // sprite turns toward the object before the pickup state starts.
            m_Heftable = h;

            FireOnHefting();
            UpdateSpriteFlip(h.Position.x - Position.x);
            ChangeState(ActionType.PickupHeftable);
            return true;
        }

        internal void ThrowHeftable()
        {
            if (!m_Heftable) return;

            // Hurl runs while the heftable still lists this actor as hefter; only then are both
            // links cleared and a hefting event reporting false is raised.
            m_Heftable.Hurl(this);
            m_Heftable.ClearHefter();
            m_Heftable = null;
            FireOnHefting();
        }

        internal void DropHeftable()
        {
            if (!m_Heftable) return;

            m_Heftable.ClearHefter();
            m_Heftable = null;
            FireOnHefting();
        }

        internal void ThrowHeldEnemy()
        {
            if (!m_HeftedEnemy) return;

            // The held enemy is thrown using this actor as thrower. Thrown itself needs the
            // enemy's lastThrower, which Hefted set when it was picked up.
            m_HeftedEnemy.Thrown(this);
            m_HeftedEnemy = null;
            FireOnHefting();
        }

        protected internal void DropHeldEnemy()
        {
            if (!m_HeftedEnemy) return;

            // Release is called on the held enemy with this actor as the holder, which is the
            // external call Release expects.
            m_HeftedEnemy.Release(this);
            m_HeftedEnemy = null;
            FireOnHefting();
        }

        #endregion

        #region Querying Methods

        /// <summary>
        /// Returns all Entities in the EntityManager that are in the range of this Actor. Only returns true
        /// if at least one actor is within the relative range of this actor.
        /// </summary>
        /// <param name="result">The Entities found within range.</param>
        internal bool FrontBackScan(out Prop[] result, float distMultiplier = 1f, float upDownMultiplier = 1f)
        {
            // When the front scan finds anything, the back is not scanned and only front hits are
            // returned; otherwise the back result is returned, possibly empty.
            if (FrontScan(out result, distMultiplier, upDownMultiplier)) return true;

            if (BackScan(out result, distMultiplier, upDownMultiplier)) return true;

            return false;
        }

        /// <summary>
        /// Returns all Entities in the EntityManager that are in the range of this Actor. Only returns true
        /// if at least one actor is within the relative range of this actor.
        /// </summary>
        /// <param name="result">The Entities found within range.</param>
        internal virtual bool FrontScan(out Prop[] result, float distMultiplier = 1f, float upDownMultiplier = 1f)
        {
            return Scan(out result, AttackDirection.Front, distMultiplier, upDownMultiplier);
        }

        internal virtual bool BackScan(out Prop[] result, float distMultiplier = 1f, float upDownMultiplier = 1f)
        {
            return Scan(out result, AttackDirection.Behind, distMultiplier, upDownMultiplier);
        }

        /// <summary>
        /// One list is reused by every Scan call to avoid allocating on each call; ToArray gives
        /// each caller its own array.
        /// </summary>
        List<Prop> scanHits = new List<Prop>();
        private bool Scan(out Prop[] result, AttackDirection attackDirection, float distMultiplier = 1f, float upDownMultiplier = 1f)
        {
            scanHits.Clear();
            bool foundValidTarget = false;

            // Every entity the EntityManager holds is checked; ShouldBypassScan filters them
            // first, so the Prop cast below always succeeds for entries that pass.
            for (int i = 0; i < EntityManager.Count; i++)
            {
                Entity entity = EntityManager.m_Observers[i];

                if (ShouldBypassScan(entity, attackDirection)) continue;

                // The vertical tolerance is UP_DOWN_BASE_RANGE times upDownMultiplier; a
                // multiplier of 2 gives 0.55.
                if ((this).IsInRange(entity, attackDirection, upDownMultiplier * UP_DOWN_BASE_RANGE, distMultiplier))
                {
                    foundValidTarget = true;
                    scanHits.Add(entity as Prop);
                }
            }

            // The three debug lines draw the top, bottom and far edge of the scanned box: green
            // when something was found, cyan otherwise.
            Debug.DrawLine(GraphicPosition + Vector2.up * (upDownMultiplier * UP_DOWN_BASE_RANGE), GraphicPosition + ((int)attackDirection * ForwardDir) * distMultiplier + Vector2.up * (upDownMultiplier * UP_DOWN_BASE_RANGE),
                foundValidTarget ? Color.green : Color.cyan, 0.25f);

            Debug.DrawLine(GraphicPosition - Vector2.up * (upDownMultiplier * UP_DOWN_BASE_RANGE), GraphicPosition + ((int)attackDirection * ForwardDir) * distMultiplier - Vector2.up * (upDownMultiplier * UP_DOWN_BASE_RANGE),
                foundValidTarget ? Color.green : Color.cyan, 0.25f);

            Debug.DrawLine(GraphicPosition + ((int)attackDirection * ForwardDir) * distMultiplier + Vector2.up * (upDownMultiplier * UP_DOWN_BASE_RANGE), GraphicPosition + ((int)attackDirection * ForwardDir) * distMultiplier - Vector2.up * (upDownMultiplier * UP_DOWN_BASE_RANGE),
                foundValidTarget ? Color.green : Color.cyan, 0.25f);

            result = scanHits.ToArray();

            return foundValidTarget;
        }

        /// <summary>
        /// Checks every direction and returns the first entity in range rather than the nearest;
        /// the result is null when it returns false.
        /// </summary>
        internal virtual bool BottomScan(out Entity result, float distMultiplier = 1f)
        {
            Debug.DrawLine(GraphicPosition, GraphicPosition - Vector2.up, Color.cyan, 0.25f);

            for (int i = 0; i < EntityManager.Count; i++)
            {
                Entity entity = EntityManager.m_Observers[i];

                if (ShouldBypassScan(entity, AttackDirection.None)) continue;

                if ((this).IsInRange(entity, AttackDirection.None, UP_DOWN_BASE_RANGE, distMultiplier))
                {
                    result = entity;
                    return true;
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Unlike Scan, this builds a new list each call and applies no facing filter, returning
        /// every valid entity in range around the actor.
        /// </summary>
        protected Prop[] ScanRange(float distMultiplier = 1f)
        {
            List<Prop> hits = new List<Prop>();
            for (int i = 0; i < EntityManager.Count; i++)
            {
                Entity entity = EntityManager.m_Observers[i];

                if (ShouldBypassScan(entity, AttackDirection.None)) continue;

                if ((this).IsInRange(entity, AttackDirection.None, UP_DOWN_BASE_RANGE, distMultiplier))
                {
                    hits.Add(entity as Prop);
                }
            }
            return hits.ToArray();
        }

        /// <summary>
        /// True means skip the entity. It is kept only if it is another living Prop that is not a
        /// pickup or heftable, is on the side given by the scan direction, and passes the player
        /// and friendly-fire rules. Sliding, lunging and thrown states add further limits, and
        /// hefted actors are always skipped. Any actor not vulnerable to this one is skipped
        /// regardless.
        /// </summary>
        protected virtual bool ShouldBypassScan(Entity e, AttackDirection attackDir)
        {
            return !(e && e != this
                && !(e is Pickup)
                && !(e is Heftable)
                && e is Prop && e.IsAlive
                && (!(IsInState(ActionType.Slide)) || (e.IsGrounded))
                && (!(IsInState(ActionType.Lunge)) || !(e is Kickable))
                && (!(IsInState(ActionType.Lunge)) || !(e is Heftable))
                && (!(IsInState(ActionType.Thrown)) || e != lastThrower)
                && (IsInState(ActionType.Thrown) || attackDir == AttackDirection.None || Mathf.Sign(ForwardDirMultiplier * (int)attackDir) == Mathf.Sign(e.Position.x - Position.x))
                && (IsInState(ActionType.Thrown) || e.IsPlayer || IsPlayer)
                && (IsInState(ActionType.Thrown) || IsFriendlyFire || !IsPlayer || !e.IsPlayer)
                && (!(e is Actor) || !(e as Actor).IsInState(ActionType.Slide) || IsGrounded)
                && (!IsInState(ActionType.Thrown) || !(e is Actor) || !(e as Actor).IsInState(ActionType.Slide))
                && (!(e is Actor) || !(e as Actor).IsInState(ActionType.Hefted)))
                || (e is Actor && !(e as Actor).IsInVulnerableState(this));
        }

        /// <summary>
        /// Same shape as ShouldBypassScan, but heftables and hefted actors can still be damaged. A
        /// sliding target also ignores damage while this actor is in Hammernado.
        /// </summary>
        internal virtual bool ShouldDamageIgnore(Entity e, AttackDirection attackDir)
        {
            return !(e && e != this
                && !(e is Pickup)
                && e is Prop
                && e.IsAlive
                && (!IsInState(ActionType.Thrown) || lastThrower != e)
                && (IsInState(ActionType.Thrown) || attackDir == AttackDirection.None || Mathf.Sign(ForwardDirMultiplier * (int)attackDir) == Mathf.Sign(e.Position.x - Position.x))
                && (IsInState(ActionType.Thrown) || e.IsPlayer || IsPlayer)
                && (IsInState(ActionType.Thrown) || IsFriendlyFire || !IsPlayer || !e.IsPlayer)
                && (!(IsInState(ActionType.Lunge)) || !(e is Kickable))
                && (!(IsInState(ActionType.Lunge)) || !(e is Heftable))
                && (!(IsInState(ActionType.Slide)) || (e.IsGrounded))
                && (!(e is Actor) || !(e as Actor).IsInState(ActionType.Slide) || IsGrounded)
                && (!(e is Actor) || !(e as Actor).IsInState(ActionType.Slide) || !IsInState(ActionType.Hammernado)))
                || (e is Actor && !(e as Actor).IsInVulnerableState(this));
        }
        #endregion Querying Methods

        #region Movement Helper Functions

        /// <summary>
        /// With a rigidbody the vector becomes its velocity, and physics does the stepping. Without
        /// one, the transform moves by move times deltaTime in its own local space, which is
        /// Translate's default.
        /// </summary>
        private void ExecuteMove(Vector2 move, float deltaTime)
        {
            Vector2 nextPosition = Position + (move * deltaTime);

            Debug.DrawLine(Position, nextPosition, Color.white, 0.1f);

            if (m_Rigidbody)
                m_Rigidbody.velocity = move;
            else
                transform.Translate(move * deltaTime);
        }

        /// <summary>
        /// Skipped while busy, when the target point is not ahead, or when motion is mostly
        /// vertical. Velocity is then flattened for a ledge linecast. A hit jumps forward only if a
        /// second linecast, from a point ahead back to the hit, also meets a ledge. With Speed 2
        /// and airborne multiplier 0.5, that point is 1 unit ahead.
        /// </summary>
        protected void CheckLedgeJump(Vector3 start, Vector3 vel)
        {
            if (IsMoveBusy
                || IsAttackBusy
                || !IsFacing(start + vel)
                || Mathf.Abs(vel.y) > Mathf.Abs(vel.x))
                return;
            vel.y = 0f;

            Debug.DrawLine(start, start + vel, Color.grey);
            RaycastHit2D result = Physics2D.Linecast(start, start + vel, Masks.Ledge);
            if (result.collider)
            {
                Debug.DrawLine(result.point + ForwardDir * (Speed * airborneSpeedMultiplier), result.point, Color.cyan);
                if (Physics2D.Linecast(result.point + ForwardDir * (Speed * airborneSpeedMultiplier), result.point, Masks.Ledge).collider)
                    ChangeState(ActionType.JumpForward);
            }
        }

        /// <summary>
        /// Casts the box collider's size along the velocity for one frame's distance on the
        /// obstruction mask; trigger colliders do not count.
        /// </summary>
        internal bool CheckObstruction(Vector3 vel, float deltaTime, float minDot = -1f)
        {
            Vector3 start = Position + m_Collider.offset;
            const float width = 1f;
            float dist = vel.magnitude;

            RaycastHit2D result = Physics2D.BoxCast(start, (m_Collider as BoxCollider2D).size * width, 0f, vel, dist * deltaTime, Masks.Obstruction);
            Debug.DrawLine(start, start + vel * deltaTime, result.collider ? Color.white : Color.black, 1f);
            if (result.collider && !result.collider.isTrigger)
            {
                // Special instant-out for circles
                if (result.collider.CompareTag("Circle")) return true;

                // Blocking depends on how directly the motion points into the surface: moving
                // straight into a wall gives 1, sliding along it gives 0. The default minDot of -1
                // means any solid hit blocks; with minDot 0.5 a sideways slide is not blocked.
                Vector2 normal = result.normal;
                float dot = Vector2.Dot(-normal, vel.normalized);
                Debug.DrawLine(start, start + vel.normalized, dot >= minDot ? Color.green : Color.red, 1f);
                if (dot < minDot) return false;
                return true;
            }

            Debug.DrawLine(start, start + vel, Color.grey);
            return false;
        }

        /// <summary>
        /// A hit on a ledge that accepts the actor lets it enter. Otherwise the move is reflected
        /// off the ledge normal and added back, which cancels the push into it: move (1,0) with
        /// normal (-1,0) reflects to (-1,0), giving (0,0).
        /// </summary>
        private void CheckLedge(ref Vector2 move, Vector2 moving)
        {
            var result = Physics2D.Linecast(Position, moving, Masks.Ledge);

            if (result.collider)
            {
                Debug.DrawLine(Position, moving, Color.yellow, 0.1f);

                lastHitLedge = result.transform.GetComponent<Ledge>();

                if (lastHitLedge)
                {
                    if (lastHitLedge.CanEnter(this))
                        lastHitLedge.Enter(this);
                    else
                    {
                        Vector3 reflected = Vector2.Reflect(move, result.normal);

                        Debug.DrawLine(Position, reflected, Color.yellow, 0.1f);

                        move += (Vector2)reflected;
                    }
                }
            }
        }

        private void CheckMount(ref Vector2 move, Vector2 moving)
        {
            var result = Physics2D.Linecast(Position, moving, Masks.Mount);

            if (result.collider)
            {
                Debug.DrawLine(Position, moving, Color.yellow, 0.1f);

                // Anything on the mount mask is assumed to carry a Mount component, and the actor
                // is made its rider.
                result.collider.GetComponent<Mount>().SetRider(this);
            }
        }

        /// <summary>
        /// Velocity and target are both zeroed, then a zero move is reported.
        /// </summary>
        internal void ClearMoveVector()
        {
            velocity = Vector2.zero;
            DesiredMoveDirection = Vector2.zero;
            FireOnMove(velocity);
        }

        /// <summary>
        /// Keeps horizontal motion but drops the vertical part of both velocity and target.
        /// </summary>
        internal void ClearYMoveVector()
        {
            velocity.y = 0f;
            DesiredMoveDirection = new Vector2(DesiredMoveDirection.x, 0f);
            FireOnMove(velocity);
        }

        /// <summary>
        /// Unlike HandleMoveVector, this sets velocity directly with no easing, which Roll relies
        /// on for an instant burst. The target is set to the same scaled vector.
        /// </summary>
        internal virtual void SetMoveVector(Vector2 moveVector, float speedMultiplier)
        {
            switch (m_GameState)
            {
                // Paused or niche states
                case GameStateType.GameOver:
                case GameStateType.SceneTransition:
                    return;
                default:
                    break;
            }

            // The vertical part is removed only while alive, so dead actors keep their vertical
            // motion here.
            if (IsAlive)
            {
                // Airborne or sprinting actors cannot have vertical axis movement...
                if (!IsGrounded || IsSprinting)
                    moveVector.y = 0f;
            }

            // Set normalized movement.
            moveVector.Normalize();
            // Normalize sets a near-zero vector to zero; otherwise the result has length
            // speedMultiplier: (3,4) with 6 gives (3.6,4.8), and half that while airborne.
            moveVector *= speedMultiplier;

            if (!IsGrounded)
                moveVector *= airborneSpeedMultiplier;

            velocity = moveVector;

            DesiredMoveDirection = moveVector;

            FireOnMove(moveVector);
        }

        protected void HandleMoveVector(Vector2 moveVector, float speedMultiplier, float deltaTime)
        {
            switch (m_GameState)
            {
                // Paused or niche states
                case GameStateType.GameOver:
                case GameStateType.SceneTransition:
                    return;
                default:
                    break;
            }

            // Airborne or sprinting actors cannot have vertical axis movement...
            if (!IsGrounded || IsSprinting)
                moveVector.y = 0f;

            // The input is normalized below, so a partial stick tilt still asks for full speed;
            // its raw length is kept only in normalizedVelocity.
            normalizedVelocity = moveVector;
            moveVector.Normalize();

            // Hefting an enemy immobilizes you..
            if (IsInState(ActionType.HoldingEnemy))
                moveVector *= 0;
            else
            {
                // Carrying a heftable scales speed by 0.75, while holding an enemy above zeroes
                // the target completely.
                moveVector *= (m_Heftable ? HEFTABLE_SPEED_MULTIPLIER : 1f);
                moveVector *= speedMultiplier;

                if (!IsGrounded)
                    moveVector *= airborneSpeedMultiplier;
            }

            // Add our external forces...
            if(externalForcesLookup.Count > 0 && Mathf.Abs(moveVector.x) > float.Epsilon)
            {
                // Forces are added only when there is horizontal intent, so an actor standing
                // still or holding an enemy (target zeroed) is not pushed by them.
                var externalForceMaps = externalForcesLookup.GetEnumerator();

                while (externalForceMaps.MoveNext())
                    moveVector += externalForceMaps.Current.Value;
            }

            // Adjust to change direction...
            float lerpTime = deltaTime * Acceleration;
            // The easing step is clamped to 0..1 by Lerp: from (0,0) toward (2,0) with a step of
            // 0.02, velocity becomes (0.04,0).
            velocity = Vector2.Lerp(velocity, moveVector, lerpTime);

            // The target vector is reported, not the eased velocity, so animation reacts to intent
            // at once.
            FireOnMove(moveVector);
        }

        private void StopMoveAnimation()
        {
            FireOnMove(Vector2.zero);
        }

        internal void ForceJump()
        {
            ForceJump(jumpHeight);
        }

        public override void Jump(float multiplier = 1f)
        {
            if (!IsGrounded || IsMoveBusy
                || IsAttackBusy || IsInState(ActionType.HoldingEnemy))
                return;

            // A sprint at takeoff makes this a high jump; the sprint flag is then cleared, a write
            // the setter drops while hefting.
            isHighJumping = IsSprinting;
            IsSprinting = false;

            FireJumpEvent();

            SetShadowEnabled(true);

            if (IsGrounded)
                ScuffleGround();

            // Height is jumpHeight, times 1.5 for a high jump and 0.75 with a heftable, times the
            // caller's multiplier: jumpHeight 1 for a high jump with a heftable gives 1.125. That
            // height is turned into an upward speed.
            JumpVelocity = CalculateJumpVerticalSpeed(multiplier * (isHighJumping ? jumpHeight * SPRINT_JUMP_MULTIPLIER : jumpHeight) * (m_Heftable ? HEFTABLE_JUMP_MULTIPLIER : 1f));
        }

        protected void Roll(Vector2 dir)
        {
            if (dir == Vector2.zero || IsHefting || !IsGrounded || IsRollBusy)
                return;

            // Roll speed is scaled by the acceleration multiplier and set as an instant velocity,
            // then the FSM enters Roll directly.
            SetMoveVector(dir, rollSpeed * GetAccelerationMultiplier());
            FSM.ChangeState(ActionType.Roll);
        }

        #endregion Movement Helper Functions

        #region Death Functions

        /// <summary>
        /// Plays the effects / sounds for falling off a cliff.
        /// </summary>
        internal void CliffDeath(Cliff cliff)
        {
            // Runs once while alive and before a cliff is recorded. It drops held objects,
            // dismounts, removes all health, records the cliff and queues a cliff kill credited to
            // the last attacker.
            if (IsAlive && lastHitCliff == null)
            {
                ResetAttackInfo();
                DropHeftable();
                DropHeldEnemy();
                Dismount();
                DepleteHealth(GetMaxHealth());
                // The recorded cliff is what makes Revive and Revive_Discrete go to
                // FindValidPosition instead of reviving in place.
                lastHitCliff = cliff;
                FireOnKillEvent(lastAttacker, KillType.Cliff);
                ChangeState(ActionType.CliffDeath);
            }
        }

        internal override void Death()
        {
            // Effects are force-ended before the death event is queued, the avatar is hidden, and
            // the actor enters Dead.
            ClearAllStatusEffects();
            EventManager.QueueGlobalEvent<DeathEvent>(new DeathEvent(this, this));
            m_Avatar.enabled = false;
            ChangeState(ActionType.Dead);
        }

        internal override void Revive()
        {
            base.Revive();

            // After a cliff death the actor is first moved back to a valid spot; otherwise it
            // plays the normal Revive state.
            if (lastHitCliff)
            {
                ChangeState(ActionType.FindValidPosition);
            }
            else
            {
                ChangeState(ActionType.Revive);
            }
        }

        /// <summary>
        /// Restores the base alive state without entering Revive, so outside a cliff death the
        /// current FSM state is kept.
        /// </summary>
        internal void Revive_Discrete()
        {
            base.Revive();

            if (lastHitCliff)
            {
                ChangeState(ActionType.FindValidPosition);
            }
        }

        #endregion Death Functions

        #region State Transition Functions

        internal void ResetAttackInfo()
        {
            attackInfo.hitCount = 0;
            attackInfo.comboTimeLeft = 0;
            attackInfo.distance01 = 1f;
            // The attack data object is cleared in place, so references to it stay valid.
            lastAttackData.Clear();
        }

        /// <summary>
        /// Puts the actor in a neutral state: no high jump, no combo, no motion, nothing held and
        /// no mount. ExitStage uses it before deactivating.
        /// </summary>
        internal virtual void Indisposed()
        {
            isHighJumping = false;
            ResetAttackInfo();
            ClearMoveVector();
            DropHeftable();
            DropHeldEnemy();
            Dismount();
        }

        #endregion State Transition Functions

        #region Effect Functions

        public void ApplyStatusEffect(StatusEffect effect)
        {
            // A second effect of exactly the same runtime type only adds its duration to the
            // first; the new instance is never bound, started or announced.
            if (AppendTimeOnMatching(effect)) return;

            effect.SetActor(this);
            statusEffects.Add(effect);
            effect.Begin();

            // Only NPCs switch to the Confused state when confused; other actors just keep the
            // effect.
            if (this is NPC && effect is Confusion)
                ChangeState(ActionType.Confused);

            OnStatusEffectBegin.Fire(this, new EventArgs<StatusEffect>(effect));
        }

        protected void ClearAllStatusEffects()
        {
            for (int i = statusEffects.Count - 1; i >= 0; i--)
                statusEffects[i].ForceEnd();
        }

        /// <summary>
        /// One value per key: re-adding with the same key replaces the value. All values multiply
        /// together in GetSpeedModifierMultipler, so 0.5 and 0.5 from two keys give 0.25.
        /// </summary>
        internal void AddSpeedModifier(object o, float f)
        {
            if (!speedAffectorLookup.ContainsKey(o))
            {
                speedAffectorLookup.Add(o, f);
            }
            else
            {
                speedAffectorLookup[o] = f;
            }
        }

        internal bool ClearSpeedModifier(object o)
        {
            // Dictionary.Remove throws on a null key, so null is rejected here; the force and
            // acceleration Clear methods do not check for null.
            if (o == null) return false;
            return speedAffectorLookup.Remove(o);
        }
        #endregion Effect Functions

        #region Status Effect Functions

        private Dictionary<ActionType, FSMState<float>> stateLookup;

        /// <summary>
        /// Active effects; UpdateStatusEffects ticks and removes them, and AppendTimeOnMatching
        /// stacks duplicates by type.
        /// </summary>
        protected List<StatusEffect> statusEffects;

        private Dictionary<object, float> speedAffectorLookup;

        private Dictionary<object, float> accelerationAdjustLookup;

        private Dictionary<object, Vector2> externalForcesLookup;

        private bool AppendTimeOnMatching(StatusEffect effect)
        {
            for (int i = 0; i < statusEffects.Count; i++)
            {
                // Matching uses the exact runtime type, so a subclass of an effect type is treated
                // as a different effect.
                if (effect.GetType().Equals(statusEffects[i].GetType()))
                {
                    statusEffects[i].AppendDuration(effect.Duration);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Forces are summed into the movement target each frame, but only while the actor wants to
        /// move horizontally; one entry per key, replaced on re-add.
        /// </summary>
        internal void AddExternalForce(object o, Vector2 v)
        {
            if (!externalForcesLookup.ContainsKey(o))
            {
                externalForcesLookup.Add(o, v);
            }
            else
            {
                externalForcesLookup[o] = v;
            }
        }

        internal bool ClearExternalForce(object o)
        {
            return externalForcesLookup.Remove(o);
        }

        /// <summary>
        /// Values multiply into Acceleration, which controls easing, and into roll speed.
        /// </summary>
        internal void AddAccelerationAdjust(object o, float f)
        {
            if (!accelerationAdjustLookup.ContainsKey(o))
            {
                accelerationAdjustLookup.Add(o, f);
            }
            else
            {
                accelerationAdjustLookup[o] = f;
            }
        }

        internal bool ClearAccelerationAdjust(object o)
        {
            return accelerationAdjustLookup.Remove(o);
        }

        #endregion Status Effect Functions

        #region Special Abilities

        // Specials
        protected int specialPoints;

        protected void Special()
        {
            // Blocked while any special is running anywhere, with no points, or while already in
            // Special; points are not spent here.
            if (SpecialsManager.HasActiveSpecial || SpecialPoints <= 0 || IsInState(ActionType.Special)) return;
            FSM.PushBlipState(ActionType.Special);
        }

        public void AddAbilityPoint(int count)
        {
            SpecialPickupEffect();

            specialPoints += count;

            // Points are clamped to the maximum, so 2 plus 3 with a maximum of 3 gives 3. The
            // pickup effect and the event still run when the points were already full.
            if (specialPoints > maxSpecialPoints)
                specialPoints = maxSpecialPoints;

            OnAddAbilityPoint.Fire(this, EventArgs.Empty);
        }

        public void DepleteSpecialPoints()
        {
            specialPoints = 0;
            OnDepleteAbilityPoints.Fire(this, EventArgs.Empty);
        }

        #endregion Special Abilities

        #region Hit/Damage/Mounting

        public Mount m_Mount { get; private set; }

        /// <summary>
        /// Set while this actor holds an enemy; ThrowHeldEnemy and DropHeldEnemy release it and
        /// clear it.
        /// </summary>
        public Actor m_HeftedEnemy { get; internal set; }

        /// <summary>
        /// Set by Pickup and cleared by ThrowHeftable and DropHeftable; while set, movement and
        /// jump height are scaled by 0.75.
        /// </summary>
        public Heftable m_Heftable { get; private set; }

        /// <summary>
        /// A null mount sets the mount offset to zero; otherwise the rider is raised by the mount's
        /// rider offset.
        /// </summary>
        public void SetMount(Mount m)
        {
            m_Mount = m;

            if (m_Mount == null)
                AddOffset(OffsetType.Mount, 0f);
            else
                AddOffset(OffsetType.Mount, m.RiderOffsetY);
        }

        private void Dismount()
        {
            if (m_Mount) m_Mount.ClearRider();
        }

        public override void Hit(DamageInfo damageInfo)
        {
            // Ignored once health is zero or less, or for damage types this actor is immune to, so
            // a knocked-out actor is not hit twice.
            if (Health <= 0 || !IsVulnerableToDamageType(damageInfo.type)) return;

            lastAttacker = damageInfo.attacker;

            ResetAttackInfo();

            HitEffect();

            // The attacker's boost is added to the damage before health is reduced, so the hit
            // event below carries the boosted amount.
            damageInfo.damage += GetDamageBoost(damageInfo.attacker);
            DepleteHealth(damageInfo.damage);
            Rumble(lastAttacker ? lastAttacker.Position : Position, damageInfo.damage, 0.5f);

            damageInfo.hit = this;

            if (Health <= 0)
                FireOnKillEvent(damageInfo.attacker, damageInfo.type.GetKillType());

            if (Health <= 0)
                PlayKnockOutSound();
            else
                PlayHitSound(damageInfo.hitSound, damageInfo.isKnockdown);

            // A held actor that gets hit is dropped by its holder, putting it back into a normal
            // fall.
            if (lastThrower)
                lastThrower.DropHeldEnemy();

            FireHitEvent(damageInfo);

            // Thrown actors stop after the hit event: they neither turn nor change state, so the
            // throw keeps going.
            if (IsInState(ActionType.Thrown)) return;

            UpdateSpriteFlip(damageInfo.GetAttackSource().x - Position.x);

            if (Health <= 0)
                FireOnKOHit();
            else
                FireOnHit(damageInfo.isKnockdown);

            // Knockdown hits and knock-outs slam the actor; other hits stun it and notify the FSM
            // of the hit.
            if (damageInfo.isKnockdown || Health <= 0)
            {
                Knockdown();
            }
            else
            {
                ChangeState(ActionType.Stunned);
                FSM.NotifyEvent(FSMEventType.Hit);
            }
        }

        /// <summary>
        /// The force is stored for the Slammed state to read; the default is BASE_SLAM_FORCE, 7.
        /// </summary>
        internal void Knockdown(float slamForce = BASE_SLAM_FORCE)
        {
            lastSlamForce = slamForce;
            ChangeState(ActionType.Slammed);
        }

        #endregion Hit/Damage/Mounting

        #region State Queries

        /// <summary>
        /// Facing right includes ForwardDir.x of zero, and a point at exactly the same x never
        /// counts as ahead.
        /// </summary>
        protected override bool IsFacing(Vector2 pos)
        {
            return ForwardDir.x >= 0f ? pos.x > Position.x : pos.x < Position.x;
        }

        /// <summary>
        /// Mounts are never vulnerable; for other actors the current FSM state decides.
        /// </summary>
        public bool IsInVulnerableState()
        {
            return !(this is Mount)
                && FSM.GetCurrentState().IsVulnerable;
        }

        public bool IsInVulnerableState(Entity attacker)
        {
            var actorIfAny = attacker as Actor;

            // Also allows one extra case: a ground-pounding attacker can hit a knocked-down actor
            // when both share the same grounded status.
            return !(this is Mount)
                && (FSM.GetCurrentState().IsVulnerable
                    ||
                    (actorIfAny
                    && actorIfAny.IsInState(ActionType.GroundPound)
                    && IsInState(ActionType.KnockedDown)
                    && actorIfAny.IsGrounded == IsGrounded));
        }

        public override bool IsVulnerableToSpecials()
        {
            return base.IsVulnerableToSpecials()
                && FSM.GetCurrentState().IsVulnerableToSpecials;
        }

        public bool IsInState(ActionType type)
        {
            return FSM != null && FSM.IsInState(type);
        }

        internal void ChangeState(ActionType type)
        {
            FSM.ChangeState(type);
        }

        internal void SetDefaultState(ActionType type)
        {
            FSM.SetDefaultState(type);
        }

        /// <summary>
        /// With reset set and EntranceQueue as the default, the entrance type is cleared before
        /// reverting.
        /// </summary>
        internal void RevertToDefaultState(bool reset = false)
        {
            if (reset && FSM.GetStateByID(ActionType.EntranceQueue) == FSM.GetDefaultState())
                m_EntranceType = EnterStageType.None;
            FSM.RevertToDefaultState();
        }

        internal void RevertToPreviousState()
        {
            FSM.RevertToPreviousState();
        }

        internal State<ActionType, Actor> GetCurrentState()
        {
            return FSM.GetCurrentState();
        }

        protected void AddState(ActionType type, FSMState<float> state)
        {
            stateLookup.Add(type, state);
        }

        #endregion State Queries

        #region Enter/Exit Stage

        /// <summary>
        /// Set by EnterStage; RevertToDefaultState can reset it to None.
        /// </summary>
        public EnterStageType m_EntranceType { get; protected set; }

        /// <summary>
        /// Enters the stage with a specific animation type.
        /// </summary>
        public void EnterStage(EnterStageType type)
        {
            m_EntranceType = type;
            PrepareGroundLevel();
        }

        /// <summary>
        /// Drops everything through Indisposed, then deactivates the GameObject; every exit type
        /// takes the same generic path.
        /// </summary>
        private void ExitStage(ExitStageType type)
        {
            Indisposed();
            switch (type)
            {
                default:
                    // Generic case.
                    break;
            }
            gameObject.SetActive(false);
        }

        #endregion Enter/Exit Stage

        #region Misc.

        protected Common.StateMachine<ActionType, Actor> FSM { get; private set; }

        /// <summary>
        /// Copied into attackInfo.comboTimeLeft when a ground attack finds a target.
        /// </summary>
        protected float attackTimer;

        /// <summary>
        /// Created in InitializeAttackData and then changed in place, so its identity stays the
        /// same across attacks.
        /// </summary>
        protected AttackData lastAttackData;

        internal AttackInfo attackInfo;

        internal DamageInfo damageInfo;

        public bool IsBracingForLanding { get; protected set; }
        internal void ResetBracingForLanding() { IsBracingForLanding = false; }

        public Ledge lastHitLedge { get; protected set; }

        /// <summary>
        /// Set by CliffDeath, and decides whether revival goes through FindValidPosition.
        /// </summary>
        public Cliff lastHitCliff { get; internal set; }

        /// <summary>
        /// Set by Hefted and cleared by ClearLastThrower. While in Thrown, this actor skips its
        /// thrower in scans and damage checks.
        /// </summary>
        public Actor lastThrower { get; protected set; }

        public float lastSlamForce { get; private set; }

        public AttackData GetLastAttackData() { return lastAttackData != null ? lastAttackData : null; }

        internal override float GetAttackRange(AttackDirection dir, float distMultiplier = 1f)
        {
            switch (dir)
            {
                case AttackDirection.Front:
                case AttackDirection.Behind:
                    // Range is half width times the multiplier plus the reach bonus plus the
                    // loaded attack's reach, with a floor of 0.1: 0.5 + 0.2 + 0.3 gives 1.0, and a
                    // negative total gives 0.1. Both branches use the same formula.
                    return Mathf.Max(0.1f, GetHalfWidth() * distMultiplier + attackReachBonus + lastAttackData.Reach);

                default:
                    return Mathf.Max(0.1f, GetHalfWidth() * distMultiplier + attackReachBonus + lastAttackData.Reach);
            }
        }

        /// <summary>
        /// Gets the name of the current FSM state.
        /// </summary>
        /// <returns>Returns the name of the current state.</returns>
        public string GetFSMStateName()
        {
            return FSM != null ? FSM.GetNameOfCurrentState() : "<color=red>NULL</color>";
        }

        /// <summary>
        /// Carrying a heftable scales both movement speed and jump height by these values.
        /// </summary>
        private const float HEFTABLE_SPEED_MULTIPLIER = 0.75f;
        private const float HEFTABLE_JUMP_MULTIPLIER = 0.75f;
        private const float BASE_SLAM_FORCE = 7f;
        internal const float MIN_ATTACK_DURATION = 0.15f;
        private const float SPRINT_JUMP_MULTIPLIER = 1.5f;
        protected const float CAMERA_VIEW_PADDING = -0.5f; // How much margin a character is allowed to have to the camera border.
        /// <summary>
        /// Base vertical tolerance passed to IsInRange; Scan multiplies it by its upDownMultiplier.
        /// </summary>
        internal const float UP_DOWN_BASE_RANGE = 0.275f;
        protected const float UP_DOWN_GRAPHIC_RANGE = 1f;

        // Status Checks

        public bool IsConfused()
        {
            // Unlike AppendTimeOnMatching, this uses an is check, so subclasses of Confusion also
            // count.
            for (int i = 0; i < statusEffects.Count; i++)
            {
                if (statusEffects[i] is Confusion)
                    return true;
            }
            return false;
        }

        private float GetSpeedModifierMultipler()
        {
            return GetMultiplier(speedAffectorLookup);
        }

        internal float GetAccelerationMultiplier()
        {
            return GetMultiplier(accelerationAdjustLookup);
        }

        /// <summary>
        /// Multiplies every value in the table; an empty or null table gives 1. Values 0.5 and 2
        /// give 1.
        /// </summary>
        private float GetMultiplier<T>(Dictionary<T, float> lookup)
        {
            float multiplier = 1f;

            if (lookup == null || lookup.Count == 0)
                return multiplier;

            var effectMaps = lookup.GetEnumerator();
            
            while (effectMaps.MoveNext())
            {
                multiplier *= effectMaps.Current.Value;

                // Once the product is effectively zero, it returns 0 at once without reading the
                // remaining values.
                if (Mathf.Abs(multiplier) < float.Epsilon)
                    return 0f;
            }

            return multiplier;
        }

        /// <summary>
        /// Ignored during GameOver and SceneTransition, and the IsSprinting setter also ignores it
        /// while hefting.
        /// </summary>
        internal void UpdateSprintState(bool value)
        {
            switch (m_GameState)
            {
                // Paused or niche states
                case GameStateType.GameOver:
                case GameStateType.SceneTransition:
                    return;
                default:
                    break;
            }

            IsSprinting = value;
        }

        internal void UpdateDesiredMoveDirection(Vector2 v)
        {
            switch (m_GameState)
            {
                // Paused or niche states
                case GameStateType.GameOver:
                case GameStateType.SceneTransition:
                    break;

                default:
                    // Stored as given; HandleMoveVector later removes vertical input when needed
                    // and normalizes it.
                    DesiredMoveDirection = v;
                    break;
            }
        }

        private float MoveToward(float curr, float targ, float accel)
        {
            if (curr == targ) return curr;

            float sign = Mathf.Sign(targ - curr);

            curr += accel * sign;

            return Mathf.Sign(curr - targ) == sign ? curr : targ;
        }

        internal void FaceTarget(Vector2 point)
        {
            UpdateSpriteFlip(point.x - Position.x);
        }

        public override bool IsCapableOfBeingThrown()
        {
            return true;
        }

        public bool CanPassThruCliff()
        {
            // Shadow enemies always pass. Otherwise hefted or held actors never pass. Players
            // always pass, and other actors only while airborne, knocked down, sprinting,
            // confused, or in lunge or slide cooldown.
            return this.IsShadowEnemy() || !(IsInState(ActionType.Hefted) || IsInState(ActionType.HeldHefted))
                && (IsPlayer || !IsPlayer && (!IsGrounded || IsInState(ActionType.KnockedDown)
                || IsInState(ActionType.LungeCooldown)
                || IsInState(ActionType.SlideCooldown) 
                || IsInState(ActionType.Sprint) 
                || IsInState(ActionType.Confused)));
        }

        /// <summary>
        /// Creates sound and particles for colliding with spiky pests.
        /// </summary>
        protected void HitSpikeyEffects(Entity target)
        {
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PointyDefense, Position, 1f, 1f);

            // The particle effect spawns halfway between this actor's upper point (graphic
            // position raised by half its height) and the target's graphic position.
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.PointyDefense,
            (GraphicPosition + Vector2.up * GetHalfHeight() + target.GraphicPosition) * 0.5f, 3);
        }

        #endregion Misc
    }
}
