/*
 * Runs actors' combat and movement actions as states of an outer ActionType machine, several of
 * which drive nested sub-machines. A melee attack steps through Windup, Hit, an optional
 * ComboWindow and Cooldown. All four sub-states read the parent's AttackData and share its
 * attackTimer and comboTimer, and each Enter overwrites the timer. Lunge and slide dash forward,
 * then damage or stop on whatever a front scan finds, and end in a short cooldown. The remaining
 * states cover a demo player's approach and pursuit and an actor's appearance or jump-in from the
 * background.
 */
using System;
using UnityEngine;

namespace Briralio.AI {

  /// <summary>
  /// Attack state whose combo window is State_AIComboWindow&lt;T&gt;, so an AI of type T attacks
  /// again while something is in front of it or it holds something.
  /// </summary>
  public class State_AIAttack<T> : State_Attack where T : Actor {

    /// <summary>
    /// The base constructor calls InitSubFSM, which dispatches to the override below before this
    /// constructor's body runs, so that override must not rely on anything this class sets in its
    /// own constructor.
    /// </summary>
    public State_AIAttack(Actor a, Entity.AttackDirection dir = Entity.AttackDirection.Front) : base (a, dir) {
    }

    /// <summary>
    /// Same layout as the base sub-machine except for the combo-window state; Windup stays the
    /// entry state.
    /// </summary>
    protected override void InitSubFSM(Actor a) {
      this.subFSM = new Common.StateMachine<AttackState, Actor>(a);
      this.subFSM.AddState(AttackState.Windup, new Attack_Windup(parent: this));
      this.subFSM.AddState(AttackState.Hit, new Attack_Hit(parent: this));
      this.subFSM.AddState(AttackState.ComboWindow, new State_AIComboWindow<T>(parent: this));
      this.subFSM.AddState(AttackState.Cooldown, new Attack_Cooldown(parent: this));
      this.subFSM.SetDefaultState(AttackState.Windup);
    }
  }
  /// <summary>
  /// Combo window for AI actors: instead of only waiting out the window, it re-attacks whenever the
  /// actor has something to hit or is holding something.
  /// </summary>
  internal class State_AIComboWindow<T> : Attack_ComboWindow where T : Actor {

    private Prop[] hits;
    public State_AIComboWindow(State_Attack parent) : base(parent) {

    }

    public override void Execute(Actor owner, float deltaTime) {
      // If owner is not a T, the cast yields null and the actor drops back to its default state
      // instead of finishing the combo.
      T actor = owner as T;
      if (!(actor)) {
        owner.RevertToDefaultState(false);
        return;
      }
      // A prop found by a front scan with arguments 1 and 1, holding an enemy, or a set
      // m_HeftedEnemy or m_Heftable each trigger another Attack call and skip the window countdown
      // for this frame.
      if (actor.FrontScan(out this.hits, 1f, 1f) || actor.IsInState(ActionType.HoldingEnemy) || actor.m_HeftedEnemy || actor.m_Heftable) {
        actor.Attack(false, 1f);
        return;
      }
      base.Execute(owner, deltaTime);
    }

  }
  /// <summary>
  /// Outer attack state; its own Execute only ticks the sub-machine, and the sub-states move
  /// themselves along by calling ChangeState on it.
  /// </summary>
  public class State_Attack : Common.State<ActionType, Actor> {

    /// <summary>
    /// Nested Windup/Hit/ComboWindow/Cooldown machine. The parameterless constructor leaves it
    /// null, yet Enter, Execute and Exit all dereference it, so that constructor suits only
    /// subclasses that build it themselves.
    /// </summary>
    protected Common.StateMachine<AttackState, Actor> subFSM;
    /// <summary>
    /// This state's own AttackData, filled on Enter and cleared both on Exit and when Cooldown
    /// exits.
    /// </summary>
    internal AttackData attackData;
    private Vector2 velocity;
    public State_Attack() {
      this.attackData = new AttackData();
      this.attackDirection = Entity.AttackDirection.None;
    }
    public State_Attack(Actor a, Entity.AttackDirection dir = Entity.AttackDirection.Front) {
      this.attackData = new AttackData();
      this.attackDirection = dir;
      this.InitSubFSM(a: a);
    }
    protected virtual void InitSubFSM(Actor a) {
      this.subFSM = new Common.StateMachine<AttackState, Actor>(a);
      this.subFSM.AddState(AttackState.Windup, new Attack_Windup(parent: this));
      this.subFSM.AddState(AttackState.Hit, new Attack_Hit(parent: this));
      this.subFSM.AddState(AttackState.ComboWindow, new Attack_ComboWindow(parent: this));
      this.subFSM.AddState(AttackState.Cooldown, new Attack_Cooldown(parent: this));
      this.subFSM.SetDefaultState(AttackState.Windup);
    }
    public override void Enter(Actor owner) {
      // Copies the values into this state's own instance, so the sub-states read from it rather
      // than from the owner's object.
      this.attackData.CopyValues(owner.GetLastAttackData());
      // Both timers are reset because comboTimer builds up during the combo window and is
      // subtracted from the cooldown; a leftover value would shorten the next attack's cooldown.
      this.comboTimer = 0f;
      this.attackTimer = 0f;
      // Reverting before Activate makes every attack start at Windup, whichever sub-state was last
      // active.
      this.subFSM.RevertToDefaultState();
      this.subFSM.Activate();
    }
    public override void Execute(Actor owner, float deltaTime) {
      this.subFSM.m_Update(deltaTime);
    }
    public override void Exit(Actor owner) {
      this.subFSM.Deactivate();
      this.attackData.Clear();
    }
    /// <summary>
    /// Attack and move input are reported busy in every sub-state except ComboWindow.
    /// </summary>
    public override bool IsAttackBusy {
      get {
        return !this.subFSM.IsInState(AttackState.ComboWindow);
      }
    }
    public override bool IsMoveBusy {
      get {
        return !this.subFSM.IsInState(AttackState.ComboWindow);
      }
    }

    /// <summary>
    /// Set only by the constructors; Hit reads it to choose the damage direction.
    /// </summary>
    internal Entity.AttackDirection attackDirection { get; private set; }
    /// <summary>
    /// Seconds spent in ComboWindow, added up by that state and subtracted from Cooldown's
    /// duration.
    /// </summary>
    internal float comboTimer { get; set; }
    /// <summary>
    /// Single countdown shared by the sub-states; each Enter overwrites it, so it holds only the
    /// current sub-state's remaining time.
    /// </summary>
    internal float attackTimer { get; set; }
  }
  internal class Attack_Windup : Common.State<AttackState, Actor> {
    protected State_Attack parent;
    public Attack_Windup(State_Attack parent) {
      this.parent = parent;
    }
    public override void Enter(Actor owner) {
      // Fires the attack event with the animation ID, stops movement and plays the miss sound as
      // soon as the windup begins.
      owner.FireOnAttack(this.data.AnimationID);
      owner.ClearMoveVector();
      ServiceLocator<SFXProvider>.GetService().EnqueueSound(this.data.MissSound, owner.Position, 1f, 1f);
      // A zero or negative windup sets the timer to 0, so the first Execute moves straight to Hit.
      if (this.data.WindupDuration <= 0f) {
        this.parent.attackTimer = 0f;
        return;
      }
      this.parent.attackTimer = this.data.WindupDuration;
    }
    public override void Execute(Actor owner, float deltaTime) {
      // The check comes before the decrement: with WindupDuration 0.25 and 0.1s frames the timer
      // reads 0.25, 0.15, 0.05, then -0.05, and Hit is entered on the fourth Execute.
      if (this.parent.attackTimer <= 0f) {
        this.fsm.ChangeState(AttackState.Hit);
        return;
      }
      this.parent.attackTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
    }
    protected AttackData data {
      get {
        return this.parent.attackData;
      }
    }
  }
  internal class Attack_Hit : Common.State<AttackState, Actor> {
    protected State_Attack parent;
    public Attack_Hit(State_Attack parent) {
      this.parent = parent;
    }
    public override void Enter(Actor owner) {
      bool didHit;
      // AoE attacks are passed to DamageSphere as Behind; every other direction is passed through
      // unchanged.
      if (this.parent.attackDirection == Entity.AttackDirection.AoE) {
        didHit = owner.DamageSphere(DamageType.Standard, Entity.AttackDirection.Behind);
      } else {
        didHit = owner.DamageSphere(DamageType.Standard, this.parent.attackDirection);
      }
      // A hit counts toward a combo only when the attack has a positive combo window; on a miss or
      // without a window the attack info is reset instead.
      if (this.data.ComboWindow > 0f && didHit) {
        this.parent.attackTimer = 0f;
        owner.attackInfo.hitCount++;
        return;
      }
      owner.ResetAttackInfo();
      // On both paths the timer ends at 0, so Hit lasts a single Execute before choosing the next
      // sub-state.
      this.parent.attackTimer = 0f;
    }
    public override void Execute(Actor owner, float deltaTime) {
      if (this.parent.attackTimer <= 0f) {
        // Goes to ComboWindow only with a counted hit and a positive window; otherwise the attack
        // goes straight to Cooldown.
        if (owner.attackInfo.hitCount > 0 && this.data.ComboWindow > 0f) {
          this.fsm.ChangeState(AttackState.ComboWindow);
          return;
        }
        this.fsm.ChangeState(AttackState.Cooldown);
        return;
      }
      this.parent.attackTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
    }
    protected AttackData data {
      get {
        return this.parent.attackData;
      }
    }
  }
  internal class Attack_ComboWindow : Common.State<AttackState, Actor> {
    protected State_Attack parent;
    public Attack_ComboWindow(State_Attack parent) {
      this.parent = parent;
    }
    public override void Enter(Actor owner) {
      // Window length comes from the attack data; a non-positive value gives 0, so the first
      // Execute with a counted hit leaves for Cooldown.
      if (this.data.ComboWindow > 0f) {
        this.parent.attackTimer = this.data.ComboWindow;
        return;
      }
      this.parent.attackTimer = 0f;
    }
    public override void Execute(Actor owner, float deltaTime) {
      // Without a counted hit there is no combo to continue, so the window is skipped at once.
      if (owner.attackInfo.hitCount > 0) {
        if (this.parent.attackTimer <= 0f) {
          this.fsm.ChangeState(AttackState.Cooldown);
          return;
        }
        this.parent.attackTimer -= deltaTime;
        // comboTimer grows by the same amount the window timer shrinks; leaving after 0.3s of a
        // 0.5s window sets comboTimer to 0.3, which Cooldown then subtracts.
        this.parent.comboTimer += deltaTime;
        return;
      }
      this.fsm.ChangeState(AttackState.Cooldown);
    }
    public override void Exit(Actor owner) {
    }
    protected AttackData data {
      get {
        return this.parent.attackData;
      }
    }
  }
  internal class Attack_Cooldown : Common.State<AttackState, Actor> {
    protected State_Attack parent;
    public Attack_Cooldown(State_Attack parent) {
      this.parent = parent;
    }
    public override void Enter(Actor owner) {
      // Time already spent in the combo window counts toward the cooldown: Cooldown 0.6 and
      // comboTimer 0.25 give 0.35; if comboTimer exceeds Cooldown the result is negative and the
      // first Execute ends the attack.
      this.parent.attackTimer = this.data.Cooldown - this.parent.comboTimer;
      owner.ResetAttackInfo();
    }
    public override void Execute(Actor owner, float deltaTime) {
      if (this.parent.attackTimer <= 0f) {
        // Ends the whole attack through the owner's outer machine, not through the sub-machine.
        owner.RevertToDefaultState(false);
        return;
      }
      this.parent.attackTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
      this.data.Clear();
      owner.UpdateAttackData();
    }
    protected AttackData data {
      get {
        return this.parent.attackData;
      }
    }
  }

  /// <summary>
  /// Lunge variant built through State_Lunge's parameterless constructor, so it wires its own
  /// sub-machine; its HitCooldown is Hurl_Cooldown, which ends in KnockedDown instead of the
  /// default state.
  /// </summary>
  public class State_Hurl : State_Lunge {

    public State_Hurl(Actor a, float heightMultiplier = 1f) {
      this.subFSM = new Common.StateMachine<LungeSubState, Actor>(a);
      this.subFSM.AddState(LungeSubState.Lunge, new Lunge_Lunge(this, heightMultiplier));
      this.subFSM.AddState(LungeSubState.HitCooldown, new Hurl_Cooldown());
      this.subFSM.AddState(LungeSubState.Cooldown, new Lunge_Cooldown());
    }

  }
  internal class Hurl_Cooldown : Common.State<LungeSubState, Actor> {

    private float attackTimer;
    private const float MIN_ATTACK_DURATION = 0.15f;
    private const float LUNGE_COOLDOWN = 0.45000002f;
    public Hurl_Cooldown() {
    }

    public override void Enter(Actor owner) {
      // Zeroes the desired move direction so the owner stops steering during the pause.
      owner.UpdateDesiredMoveDirection(Vector2.zero);
      this.attackTimer = LUNGE_COOLDOWN;
    }
    public override void Execute(Actor owner, float deltaTime) {
      if (this.attackTimer <= 0f) {
        // After the 0.45s pause the owner is knocked down, unlike Lunge_Cooldown, which reverts to
        // the default state.
        owner.ChangeState(ActionType.KnockedDown);
        return;
      }
      this.attackTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
    }

  }
  /// <summary>
  /// Single-strike attack: damage is dealt once in Enter, and the state then holds for
  /// MIN_ATTACK_DURATION, 0.15s, before returning to the default state.
  /// </summary>
  public class State_JumpAttack : Common.State<ActionType, Actor> {

    private AttackData attackData;
    private float attackTimer;
    private const float MIN_ATTACK_DURATION = 0.15f;
    public State_JumpAttack() {
      this.attackData = new AttackData();
    }
    public override void Enter(Actor owner) {
      this.attackData.CopyValues(owner.GetLastAttackData());
      owner.ResetAttackInfo();
      this.attackTimer = MIN_ATTACK_DURATION;
      owner.FireOnJumpAttack();
      // The return value is not checked; there is no hit or miss branch or combo here, and the
      // miss sound plays either way.
      owner.DamageSphere(DamageType.Standard, Entity.AttackDirection.Front);
      ServiceLocator<SFXProvider>.GetService().EnqueueSound(this.attackData.MissSound, owner.Position, 1f, 1f);
    }
    public override void Execute(Actor owner, float deltaTime) {
      if (this.attackTimer <= 0f) {
        owner.RevertToDefaultState(false);
        return;
      }
      this.attackTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
      this.attackData.Clear();
    }
    /// <summary>
    /// Attack input stays busy for the whole state; move busy is left to the base class.
    /// </summary>
    public override bool IsAttackBusy {
      get {
        return true;
      }
    }

  }
  public class State_Lunge : Common.State<ActionType, Actor> {
    protected Common.StateMachine<LungeSubState, Actor> subFSM;
    /// <summary>
    /// Builds no sub-machine; only subclasses that create subFSM themselves, such as State_Hurl,
    /// can use it.
    /// </summary>
    public State_Lunge() {
    }
    public State_Lunge(Actor a, float heightMultiplier = 1f) {
      this.subFSM = new Common.StateMachine<LungeSubState, Actor>(a);
      this.subFSM.AddState(LungeSubState.Lunge, new Lunge_Lunge(this, heightMultiplier));
      this.subFSM.AddState(LungeSubState.Cooldown, new Lunge_Cooldown());
      // Cooldown and HitCooldown each get their own Lunge_Cooldown, so a plain lunge ends the same
      // way whether it hit or not.
      this.subFSM.AddState(LungeSubState.HitCooldown, new Lunge_Cooldown());

    }
    public override void Enter(Actor owner) {
      // Stores whatever GetLastAttackData returns instead of copying it into its own instance as
      // State_Attack does; Lunge_Lunge.Exit and this Exit both call Clear on it.
      this.attackData = owner.GetLastAttackData();
      // No default state is set, so the sub-machine is pointed at Lunge explicitly on every Enter.
      this.subFSM.ChangeState(LungeSubState.Lunge);
      this.subFSM.Activate();
    }
    public override void Execute(Actor owner, float deltaTime) {
      this.subFSM.m_Update(deltaTime);
    }
    public override void Exit(Actor owner) {
      this.subFSM.Deactivate();
      this.attackData.Clear();
    }
    public override bool IsAttackBusy {
      get {
        return true;
      }
    }
    public override bool IsMoveBusy {
      get {
        return true;
      }
    }
    internal AttackData attackData { get; private set; }

  }
  internal class Lunge_Lunge : Common.State<LungeSubState, Actor> {
    private Prop[] hits;
    private State_Lunge parent;
    private float jumpTimer;
    private const float GRAVITY = -9.8f;
    private const float LUNGE_TIME = 0.5f;
    private const float LUNGE_RANGE_DIST_MULTIPLIER = 0.5f;
    private const float BASE_JUMP_HEIGHT = 0.5f;
    private float heightMultiplier = 1f;

    public Lunge_Lunge(State_Lunge parent, float heightMultiplier) {
      this.parent = parent;
      this.heightMultiplier = heightMultiplier;
    }

    public override void Enter(Actor owner) {
      owner.UpdateSprintState(true);
      owner.FireOnLungeEvent();
      // The lunge cannot end on landing until 0.5s have passed, the same value as LUNGE_TIME.
      this.jumpTimer = 0.5f;
      // Launches upward toward a height of heightMultiplier times 0.5; see
      // CalculateJumpVerticalSpeed.
      owner.UpdateJumpVelocity(this.CalculateJumpVerticalSpeed(this.heightMultiplier * 0.5f));
    }
    public override void Execute(Actor owner, float deltaTime) {
      // Reapplied on every Execute, so anything that cleared the move vector since the last frame
      // is overridden while the lunge lasts.
      owner.SetMoveVector(owner.ForwardDir, owner.SprintSpeed);
      if (owner.FrontScan(out this.hits, 0.5f, 1f)) {
        Prop[] array = this.hits;
        for (int i = 0; i < array.Length; i++) {
          // A vulnerable shadow enemy may dodge instead of being processed: a Rock or Log owner
          // always makes it dodge, any other owner only when Confidence01 is at least Random.value
          // in [0,1], so Confidence01 0.3 dodges about 30% of the time; after a dodge the loop
          // moves on.
          if (array[i].IsShadowEnemy() && (array[i] as Actor).IsInVulnerableState()) {
            switch (owner.m_EntityType) {
            case EntityType.Rock:
            case EntityType.Log:
              (array[i] as Actor).ChangeState(ActionType.ShadowDodge);
              continue;
            default:
              if ((array[i] as NPC).Confidence01 >= UnityEngine.Random.value) {
                (array[i] as Actor).ChangeState(ActionType.ShadowDodge);
                continue;
              }
              // A failed roll falls out of the switch into the ordinary vulnerability check below.
              break;
            }
          }
          // A prop that this lunge cannot hurt stops it at once, as if it had hit.
          if (!array[i].IsVulnerableToLungeBy(owner)) {
            this.LungeHit(owner);
            return;
          }
          // Marks the damage as a knockdown before DamageSphere; if the sphere damages nothing,
          // the loop goes on to the remaining props.
          owner.damageInfo.isKnockdown = true;
          if (owner.DamageSphere(owner.AttackPower, Entity.AttackDirection.Front, 0.5f, 1f)) {
            this.LungeHit(owner);
            return;
          }
        }
      }
      // Landing ends the lunge only after jumpTimer has run out; the rest of this Execute still
      // runs after the change, including the decrement and the sprite flip.
      if (this.jumpTimer <= 0f && owner.IsGrounded) {
        this.fsm.ChangeState(LungeSubState.Cooldown);
      }
      this.jumpTimer -= deltaTime;
      owner.UpdateSpriteFlip(owner.ForwardDir.x);
    }
    public override void Exit(Actor owner) {
      // Heftable owners get a landing effect: a smoke plume, a flop sound and camera shake scaled
      // by their weight.
      if (owner is Heftable) {
        ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, owner.GraphicPosition, 1, false);
        ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.GroundFlop, 1f, 0.85f);
        owner.ShakeCamera(owner.Weight);
      }
      this.data.Clear();
      owner.UpdateSprintState(false);
    }
    /// <summary>
    /// Vertical speed that reaches a height under 9.8 gravity, v = √(2·9.8·h); with
    /// heightMultiplier 1, h = 0.5 gives √9.8 ≈ 3.13.
    /// </summary>
    private float CalculateJumpVerticalSpeed(float targetJumpHeight) {
      return Mathf.Sqrt(19.6f * targetJumpHeight);
    }
    /// <summary>
    /// Shared exit for blocked and damaging contact: zeroing jumpTimer and the move vector stops
    /// the dash before HitCooldown.
    /// </summary>
    protected void LungeHit(Actor owner) {
      this.jumpTimer = 0f;
      owner.ClearMoveVector();
      this.fsm.ChangeState(LungeSubState.HitCooldown);
    }
    private AttackData data {
      get {
        return this.parent.attackData;
      }
    }
  }
  internal class Lunge_Cooldown : Common.State<LungeSubState, Actor> {
    private float attackTimer;
    private const float MIN_ATTACK_DURATION = 0.15f;
    private const float LUNGE_COOLDOWN = 0.45000002f;
    public Lunge_Cooldown() {
    }
    public override void Enter(Actor owner) {
      owner.UpdateDesiredMoveDirection(Vector2.zero);
      // Waits 0.45s with movement stopped, then returns the owner to its default state.
      this.attackTimer = LUNGE_COOLDOWN;
    }
    public override void Execute(Actor owner, float deltaTime) {
      if (this.attackTimer <= 0f) {
        owner.RevertToDefaultState(false);
        return;
      }
      this.attackTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
    }
  }
  /// <summary>
  /// NPC attack whose combo window checks FrontScanTarget first and then falls back to the generic
  /// AI checks.
  /// </summary>
  public class State_NPCAttack : State_AIAttack<NPC> {

    public State_NPCAttack(Actor a, Entity.AttackDirection dir = Entity.AttackDirection.Front) : base (a, dir) {
    }
    protected override void InitSubFSM(Actor a) {
      this.subFSM = new Common.StateMachine<AttackState, Actor>(a);
      this.subFSM.AddState(AttackState.Windup, new Attack_Windup(parent: this));
      this.subFSM.AddState(AttackState.Hit, new Attack_Hit(parent: this));
      this.subFSM.AddState(AttackState.ComboWindow, new Attack_NPCComboWindow(parent: this));
      this.subFSM.AddState(AttackState.Cooldown, new Attack_Cooldown(parent: this));
      this.subFSM.SetDefaultState(AttackState.Windup);
    }
  }
  internal class Attack_NPCComboWindow : State_AIComboWindow<NPC> {
    private Prop hit;
    public Attack_NPCComboWindow(State_Attack parent) : base(parent) {
    }
    public override void Execute(Actor owner, float deltaTime) {
      NPC npc = owner as NPC;
      if (!(npc)) {
        owner.RevertToDefaultState(false);
        return;
      }
      // A target found by FrontScanTarget with argument 1 triggers another attack; otherwise
      // base.Execute runs the State_AIComboWindow<NPC> checks and then the ordinary window
      // countdown.
      if (npc.FrontScanTarget(out this.hit, 1f)) {
        npc.Attack(false, 1f);
        return;
      }
      base.Execute(owner, deltaTime);
    }
  }
  public class State_Slide : Common.State<ActionType, Actor> {
    private Common.StateMachine<SlideSubState, Actor> subFSM;
    public State_Slide(Actor a) {
      this.subFSM = new Common.StateMachine<SlideSubState, Actor>(a);
      this.subFSM.AddState(SlideSubState.Slide, new Slide_Slide(this));
      // There is no separate hit cooldown; hits and landing both go to Slide_Cooldown.
      this.subFSM.AddState(SlideSubState.Cooldown, new Slide_Cooldown());
    }
    public override void Enter(Actor owner) {
      this.attackData = owner.GetLastAttackData();
      this.subFSM.ChangeState(SlideSubState.Slide);
      this.subFSM.Activate();
    }
    public override void Execute(Actor owner, float deltaTime) {
      this.subFSM.m_Update(deltaTime);
    }
    public override void Exit(Actor owner) {
      this.subFSM.Deactivate();
      this.attackData.Clear();
    }
    public override bool IsAttackBusy {
      get {
        return true;
      }
    }
    public override bool IsMoveBusy {
      get {
        return true;
      }
    }
    /// <summary>
    /// Unlike the lunge, a sliding actor reports itself as kickable.
    /// </summary>
    public override bool IsKickable {
      get {
        return true;
      }
    }
    internal AttackData attackData { get; private set; }

  }
  internal class Slide_Slide : Common.State<SlideSubState, Actor> {
    private Prop[] hits;
    private State_Slide parent;
    private float jumpTimer;
    private const float SLIDE_TIME = 0.5f;
    private const float SLIDE_RANGE_DIST_MULTIPLIER = 0.5f;
    public Slide_Slide(State_Slide parent) {
      this.parent = parent;
    }
    public override void Enter(Actor owner) {
      ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Sliding, owner.Position, 1f, 1f);
      owner.UpdateSprintState(true);
      owner.FireOnSlideEvent();
      this.jumpTimer = 0.5f;
    }
    public override void Execute(Actor owner, float deltaTime) {
      // The controller rumbles on every frame the slide lasts.
      owner.Rumble(1f, 0.25f);
      owner.SetMoveVector(owner.ForwardDir, owner.SprintSpeed);
      if (owner.FrontScan(out this.hits, 0.5f, 1f)) {
        Prop[] array = this.hits;
        for (int i = 0; i < array.Length; i++) {
          // Any vulnerable shadow enemy may dodge with probability Confidence01, with no Rock or
          // Log exception as in Lunge_Lunge; a prop that does not dodge gets the vulnerability
          // check and then knockdown damage.
          if (array[i].IsShadowEnemy() && (array[i] as Actor).IsInVulnerableState() && (array[i] as NPC).Confidence01 >= UnityEngine.Random.value) {
            (array[i] as Actor).ChangeState(ActionType.ShadowDodge);
          } else {
            if (!array[i].IsVulnerableToSlideBy(owner)) {
              this.SlideHit(owner);
              return;
            }
            owner.damageInfo.isKnockdown = true;
            if (owner.DamageSphere(owner.AttackPower, Entity.AttackDirection.Front, 0.5f, 1f)) {
              this.SlideHit(owner);
              return;
            }
          }
        }
      } else {
        // Smoke is emitted only on frames when the front scan finds nothing.
        ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, owner.Position, 1, false);
      }
      if (this.jumpTimer <= 0f && owner.IsGrounded) {
        this.fsm.ChangeState(SlideSubState.Cooldown);
      }
      this.jumpTimer -= deltaTime;
      owner.UpdateSpriteFlip(owner.ForwardDir.x);
    }
    public override void Exit(Actor owner) {
      this.data.Clear();
      owner.UpdateSprintState(false);
    }
    /// <summary>
    /// Scans again with a first argument of 1 instead of 0.5 and kicks the first Kickable found, if
    /// any, before stopping and going to Cooldown.
    /// </summary>
    protected void SlideHit(Actor owner) {
      Prop[] array;
      owner.FrontScan(out array, 1f, 1f);
      Kickable kickable = null;
      for (int i = 0; i < array.Length; i++) {
        if (array[i] is Kickable) {
          kickable = (array[i] as Kickable);
          break;
        }
      }
      if (kickable) {
        kickable.Kick(owner);
      }
      this.jumpTimer = 0f;
      owner.ClearMoveVector();
      this.fsm.ChangeState(SlideSubState.Cooldown);
    }
    private AttackData data {
      get {
        return this.parent.attackData;
      }
    }
  }
  internal class Slide_Cooldown : Common.State<SlideSubState, Actor> {
    private float attackTimer;
    private const float MIN_ATTACK_DURATION = 0.15f;
    private const float SLIDE_COOLDOWN = 0.45000002f;
    public Slide_Cooldown() {
    }
    public override void Enter(Actor owner) {
      owner.UpdateDesiredMoveDirection(Vector2.zero);
      // Same 0.45s pause with movement stopped as Lunge_Cooldown before reverting.
      this.attackTimer = SLIDE_COOLDOWN;
    }
    public override void Execute(Actor owner, float deltaTime) {
      if (this.attackTimer <= 0f) {
        owner.RevertToDefaultState(false);
        return;
      }
      this.attackTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
    }
  }
  public class State_DemoPlayerApproach : Common.State<ActionType, Actor> {
    /// <summary>
    /// Sub-machine typed on DemoPlayer, so its states receive the owner already cast.
    /// </summary>
    protected Common.StateMachine<ApproachState, DemoPlayer> subFSM;
    public State_DemoPlayerApproach() {
    }
    public State_DemoPlayerApproach(Actor a) {
      this.SetupSubFSM(a);
    }
    private void SetupSubFSM(Actor a) {
      // If a is not a DemoPlayer, the cast gives null and the sub-machine is built around null.
      DemoPlayer demoPlayer = a as DemoPlayer;
      this.subFSM = new Common.StateMachine<ApproachState, DemoPlayer>(demoPlayer);
      this.subFSM.AddState(ApproachState.Hesitate, new Approach_DemoHesitate(0.1f));
      this.subFSM.AddState(ApproachState.Approach, new Approach_DemoGo());
      this.subFSM.SetDefaultState(ApproachState.Hesitate);
    }
    public override void Enter(Actor owner) {
      // Each approach restarts at Hesitate.
      this.subFSM.RevertToDefaultState();
      this.subFSM.Activate();
    }
    public override void Execute(Actor owner, float deltaTime) {
      this.subFSM.m_Update(deltaTime);
    }
    public override void Exit(Actor owner) {
      this.subFSM.Deactivate();
    }
  }
  internal class Approach_DemoHesitate : Common.State<ApproachState, DemoPlayer> {
    private float duration;
    private float attackTimer;
    private const float COOLDOWN = 0.1f;
    public Approach_DemoHesitate(float duration = 0.1f) {
      this.duration = duration;
    }
    public override void Enter(DemoPlayer owner) {
      owner.UpdateDesiredMoveDirection(Vector2.zero);
      // Waits a random fraction of duration: duration 0.1 with Random.value 0.4 waits 0.04s, and a
      // roll of 0 moves on at the first Execute.
      this.attackTimer = this.duration * UnityEngine.Random.value;
    }
    public override void Execute(DemoPlayer owner, float deltaTime) {
      if (this.attackTimer <= 0f) {
        this.fsm.ChangeState(ApproachState.Approach);
        return;
      }
      this.attackTimer -= deltaTime;
    }
    public override void Exit(DemoPlayer owner) {
    }
  }
  internal class Approach_DemoGo : Common.State<ApproachState, DemoPlayer> {
    protected const float MAX_SPRINT_RANGE_MULTIPLIER = 10f;
    public Approach_DemoGo() {
    }
    public override void Enter(DemoPlayer owner) {
    }
    public override void Execute(DemoPlayer owner, float deltaTime) {
      // A missing target or one that is no longer vulnerable ends the approach.
      if (!(owner.Target) || !owner.Target.IsInVulnerableState()) {
        owner.RevertToDefaultState(false);
        return;
      }
      // When the target has no free attacker side and this owner is not among its attackers, the
      // owner queues instead of closing in.
      if (!owner.Target.HasFreeAttackerSide() && !owner.Target.HasAttacker(owner)) {
        owner.ChangeState(ActionType.Queueing);
        return;
      }
      owner.AcquireTargetRelativePosition();
      // Flips using the previous desired direction, since the direction is updated two lines
      // later.
      owner.UpdateSpriteFlip(owner.DesiredMoveDirection.x);
      Vector2 direction = owner.TargetPosition - owner.Position;
      owner.UpdateDesiredMoveDirection(direction);
      // Hands over to Pursue once within the front attack range computed with 2f.
      if (this.IsInPursueRange(owner)) {
        owner.ChangeState(ActionType.Pursue);
      }
    }
    public override void Exit(DemoPlayer owner) {
    }
    /// <summary>
    /// Both checks return true in every case, so anything gated on them passes.
    /// </summary>
    protected bool HasRequiredConfidence(DemoPlayer owner) {
      return true;
    }
    protected bool HasRequiredSprintBuildup(DemoPlayer owner) {
      return true;
    }
    protected bool IsInPursueRange(DemoPlayer owner) {
      return owner.Target && owner.IsNear(owner.Target, owner.GetAttackRange(owner.Target, Entity.AttackDirection.Front, 2f));
    }
  }
  public class State_DemoPlayerPursue : State_Idle {
    private Vector2 targetDirection;
    private int attackSide;
    private const float CLOSE_BUFFER = 0.5f;
    public State_DemoPlayerPursue() {
    }
    public override void Enter(Actor owner) {
      // Alternates the desired attack side on every entry: the initial 0 gives 1, then -1, 1 and
      // so on.
      this.attackSide = ((this.attackSide == 1) ? -1 : 1);
    }
    public override void Execute(Actor owner, float deltaTime) {
      DemoPlayer demoPlayer = owner as DemoPlayer;
      if (!(demoPlayer)) {
        return;
      }
      if (!demoPlayer.Target || !demoPlayer.Target.IsInVulnerableState()) {
        demoPlayer.RevertToDefaultState(false);
        return;
      }
      demoPlayer.UpdateSpriteFlip(demoPlayer.DesiredMoveDirection.x);
      Vector2 vector = demoPlayer.TargetPosition - demoPlayer.Position;
      // An x difference no larger than float.Epsilon is treated as zero.
      if (Mathf.Abs(vector.x) <= float.Epsilon) {
        vector.x = 0f;
      }
      // Within 0.5 of the target the direction gets a vertical push of 1, upward when at or above
      // the target's y and downward when below.
      if (demoPlayer.IsNear(demoPlayer.Target, 0.5f)) {
        if (demoPlayer.Position.y >= demoPlayer.TargetPosition.y) {
          vector.y += 1f;
        } else {
          vector.y -= 1f;
        }
      }
      // Eases toward the raw direction instead of snapping: with deltaTime 0.016 each frame covers
      // 1.6% of the gap, and targetDirection carries over between entries.
      this.targetDirection = Vector2.Lerp(this.targetDirection, vector, deltaTime);
      demoPlayer.UpdateDesiredMoveDirection(this.targetDirection);
      if (!this.IsInPursueRange(demoPlayer)) {
        demoPlayer.RevertToDefaultState(false);
        return;
      }
      Debug.DrawLine(demoPlayer.Position, demoPlayer.TargetPosition, Color.red);
      demoPlayer.AcquireTargetRelativePosition();
      if (demoPlayer.IsOnDesiredSide(demoPlayer.Target, this.attackSide)) {
        demoPlayer.CheckForMeleeAttack(deltaTime);
      }
    }
    public override void Exit(Actor owner) {
    }
    /// <summary>
    /// Returns curr unchanged when it already equals targ; otherwise steps it by accel toward targ.
    /// </summary>
    protected float MoveToward(float curr, float targ, float accel) {
      if (curr == targ) {
        return curr;
      }
      float sign = Mathf.Sign(targ - curr);
      curr += accel * sign;
      return (Mathf.Sign(curr - targ) == sign) ? curr : targ;
    }
    private bool IsInPursueRange(DemoPlayer npc) {
      // Stricter than the approach check: the target must also still be vulnerable.
      return npc.Target && npc.Target.IsInVulnerableState() && npc.IsNear(npc.Target, npc.GetAttackRange(npc.Target, Entity.AttackDirection.Front, 2f));
    }
  }
  public class State_Appear : Common.State<ActionType, Actor> {
    public State_Appear() {
    }
    public override void Enter(Actor owner) {
    }
    public override void Execute(Actor owner, float deltaTime) {
      // Shows the avatar if there is one and moves to Idle on the first Execute.
      if (owner.m_Avatar) {
        owner.m_Avatar.enabled = true;
      }
      owner.ChangeState(ActionType.Idle);
    }
    public override void Exit(Actor owner) {
    }
  }
  public class State_AppearGetup : Common.State<ActionType, Actor> {
    public State_AppearGetup() {
    }
    public override void Enter(Actor owner) {
    }
    public override void Execute(Actor owner, float deltaTime) {
      // Moves straight to KnockedDown; the Exit below then makes Idle the default state.
      owner.ChangeState(ActionType.KnockedDown);
    }
    public override void Exit(Actor owner) {
      owner.SetDefaultState(ActionType.Idle);
    }
  }
  public class State_BackgroundJumpIn : Common.State<ActionType, Actor> {
    private float jumpTimer;
    private const float BASE_JUMP_HEIGHT = 0.5f;
    private const float JUMP_IN_HEIGHT = 2f;
    private const float TRANSLATE_SPEED = 0.4f;
    private const float JUMP_DELAY = 1.25f;
    private readonly Color bgTint = new Color(0.9f, 0.9f, 1f, 0f);
    public State_BackgroundJumpIn() {
    }
    public override void Enter(Actor owner) {
      // Starts behind the scene: collisions off, background sorting layer, 80% scale and a tint.
      owner.m_Collider.enabled = false;
      owner.m_Avatar.SetSortingLayerName("Background/Landscape", 0);
      owner.m_Avatar.UpdateScale(0.8f);
      owner.m_Avatar.AddColorSource(this, this.bgTint);
      owner.m_Avatar.enabled = true;
      // Random delay of 1.25s to 2.5s, counted only after the fade-in finishes.
      this.jumpTimer = JUMP_DELAY + UnityEngine.Random.value * JUMP_DELAY;
    }
    public override void Execute(Actor owner, float deltaTime) {
      if (!owner.m_Avatar.enabled) {
        owner.m_Avatar.enabled = true;
      }
      // The fade-in runs first; the jump delay does not count down until alpha reaches 1.
      if (owner.m_Avatar.m_SpriteRenderer.color.a < 1f) {
        owner.m_Avatar.AddAlpha(this, deltaTime);
        return;
      }
      if (this.jumpTimer > 0f) {
        this.jumpTimer -= deltaTime;
        if (this.jumpTimer <= 0f) {
          // The jump starts on the frame the delay runs out; later frames go to the apex check
          // below.
          owner.ForceJump(4f);
          return;
        }
      } else if (owner.JumpVelocity <= 0f) {
        owner.transform.Translate(Vector3.down * (owner.GetYOffset(OffsetType.Jump) * TRANSLATE_SPEED), Space.World);
        owner.AddOffset(OffsetType.Jump, owner.GetYOffset(OffsetType.Jump) * 1.5f);
        owner.m_Avatar.UpdateScale(1f);
        owner.m_Avatar.ResetSortingLayerID();
        owner.m_Collider.enabled = true;
        owner.ChangeState(ActionType.JumpInAfterApex);
      }
    }
    public override void Exit(Actor owner) {
      owner.m_Avatar.RemoveColorSource(this);
      // A positive JumpInClimb offset is folded into the Jump offset and then cleared.
      if (owner.GetYOffset(OffsetType.JumpInClimb) > 0f) {
        owner.AddOffset(OffsetType.Jump, owner.GetYOffset(OffsetType.Jump) + owner.GetYOffset(OffsetType.JumpInClimb));
        owner.ClearOffset(OffsetType.JumpInClimb);
      }
    }
    /// <summary>
    /// Reports itself not vulnerable while jumping in, yet vulnerable to specials.
    /// </summary>
    public override bool IsVulnerable {
      get {
        return false;
      }
    }
    public override bool IsVulnerableToSpecials {
      get {
        return true;
      }
    }
  }
}
