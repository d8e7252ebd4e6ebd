/*
 * Runs a spinning charge attack as a two-step sub-machine: a windup where the actor laughs,
 * triggers its attack animation and stands still, then a whirl where it moves faster, zig-zags
 * vertically, bounces off the camera's side edges and damages what it touches. State_Hammernado
 * owns the sub-machine and the stateTime budget that the whirl sets and counts down. Entering
 * plays a crumbling sound and always restarts at the windup; exiting deactivates the sub-machine.
 * Every state here reports IsAttackBusy.
 */
using Common;
using UnityEngine;
namespace Briralio.AI {
public class State_Hammernado : State<ActionType, Actor> {
    protected StateMachine<HammernadoState, Actor> subFSM;
    internal float stateTime;
    public State_Hammernado() { }
    public State_Hammernado(Actor a) {
        subFSM = new StateMachine<HammernadoState, Actor>(a);
 
        InitSubFSM();
    }
    private void InitSubFSM() {
        // The windup gets 0.5 s here rather than its 0.45 default; with the random extra of up to
        // 0.5 s it lasts 0.5 to 1.0 s.
        subFSM.AddState(HammernadoState.Windup, new Hammernado_Windup(0.5f));
        subFSM.AddState(HammernadoState.Whirl, new Hammernado_Whirl(this));
    }
    public override void Enter(Actor owner) {
        ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Crumbling, owner.Position);

        subFSM.ChangeState(HammernadoState.Windup);
        subFSM.Activate();
    }
    public override void Execute(Actor owner, float deltaTime) {
        subFSM.m_Update(deltaTime);
    }
    public override void Exit(Actor owner) {
        subFSM.Deactivate();
    }
    public override bool IsAttackBusy => true;
}
public class Hammernado_Windup : State<HammernadoState, Actor> {
    float duration;
    float attackTimer;
    private const float MIN_ATTACK_DURATION = 0.15f;
    private const float COOLDOWN = 0.45000002f; //duration for this state to run
    public Hammernado_Windup(float duration = COOLDOWN) {
        this.duration = duration;
    }
    public override void Enter(Actor owner) {
        ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.EvilLaugh, owner.Position);

        owner.FireOnAttack("Attack Trigger");
        owner.ClearMoveVector();

        // Example: duration 0.5 and Random.value 0.4 give 0.7 s of windup.
        attackTimer = duration + Random.value * 0.5f;
    }
    public override void Execute(Actor owner, float deltaTime) {
        if(attackTimer <= 0) {
            fsm.ChangeState(HammernadoState.Whirl);
        } else {
            attackTimer -= deltaTime;
        }
    }
    public override void Exit(Actor owner) {
    }
    public override bool IsAttackBusy => true;
    public override bool IsMoveBusy => true;
}
public class Hammernado_Whirl : State<HammernadoState, Actor> {
    State_Hammernado parent;
    int dirX;
    int dirY;
    float lastY;
    float yTimer;
    private const float REACH_MULTIPLIER = 0.25f;
    private const float UP_DOWN_MULTIPLIER = 1.1f;
    private const float UP_DOWN_FLIP_TIMER = 0.25f;
    private const float SPEED_MOD = 1.4f;
    private const float STATE_TIME = 10f; //duration for this state to run
    private const float FLIP_DURATION = 0.075f;

    readonly Color nadoColor = new Color(1, 0.5f, 0f);
    public Hammernado_Whirl(State_Hammernado parent) {
        this.parent = parent;
    }
    public override void Enter(Actor owner) {
        // The whirl lasts 10 to 11 s counted only over frames in which nothing is hit.
        parent.stateTime = STATE_TIME + Random.value;

        owner.FireOnHammernadoEvent(true);
        owner.m_Avatar.SetColor(nadoColor);
        owner.AddSpeedModifier(this, SPEED_MOD);
        // dirX keeps the sign of the actor's facing, while dirY starts up or down at random.
        dirX = owner.ForwardDirMultiplier; //use mole's last forward dir when entering state
        dirY = Random.value > 0.5f ? 1 : -1;
        yTimer = UP_DOWN_FLIP_TIMER;
    }
    public override void Execute(Actor owner, float deltaTime) {
       
        // Smoke is emitted every sixth rendered frame, so its rate follows the frame rate.
        if(Time.frameCount % 6 == 0) {
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, owner.GraphicPosition);
        }

        var npc = owner as NPC;

        // Only NPCs can whirl; any other owner leaves the attack at once.
        if (!npc) {
            owner.RevertToDefaultState();
            return;
        }

        //flip y dir over cooldown time
        if(yTimer <= 0) {
            // dirY flips only after yTimer is used up, and yTimer drains only on frames without
            // vertical movement (see below).
            yTimer = UP_DOWN_FLIP_TIMER;
            dirY *= -1;
        }

        Vector2 moveDir = new Vector2(dirX, dirY);
        owner.UpdateDesiredMoveDirection(moveDir);

        var cam = GameCamera.m_Camera;

        // Viewport x runs 0 to 1 across the screen, so 0.1 and 0.9 bound the middle 80 percent.
        Vector3 camPos = cam.WorldToViewportPoint(owner.Position3D);
        //flip x dir when hitting camera bounds
        if(camPos.x <= 0.1f && dirX < 0 || camPos.x >= 0.9f && dirX > 0) {
            dirX *= -1;
        }

        // Since yTimer counts down only while the height is unchanged since the last frame, the
        // vertical direction reverses after 0.25 s of being blocked rather than on a fixed beat.
        if(Mathf.Abs(lastY - owner.Position.y) <= float.Epsilon) {
            yTimer -= deltaTime;
        }

        lastY = owner.Position.y;

        // A hit in front reverses dirX and a hit behind keeps it; in both cases stateTime is left
        // as is that frame, so hits extend the whirl.
        if(owner.DamageSphere(owner.AttackPower, Entity.AttackDirection.Front, REACH_MULTIPLIER, UP_DOWN_MULTIPLIER)) {
            dirX *= -1;
        } else if (owner.DamageSphere(owner.AttackPower, Entity.AttackDirection.Behind, REACH_MULTIPLIER, UP_DOWN_MULTIPLIER)) {
        } else {
            if (parent.stateTime <= 0) {
                owner.RevertToDefaultState();
            } else {
                parent.stateTime -= deltaTime;
            }
        }

    }
    /// <summary>
    /// Exit undoes each Enter change: the speed modifier keyed by this state, the hammernado event,
    /// and the tint back to white.
    /// </summary>
    public override void Exit(Actor owner) {
        owner.ClearSpeedModifier(this);
        owner.FireOnHammernadoEvent(false);
        owner.m_Avatar.SetColor(Color.white);
    }
    public override bool IsAttackBusy => true;
}
}
