using Common;
using UnityEngine;
namespace Briralio.AI {
//State representing Ground Slam type boss attack
public class State_GroundSlam : State_Attack {

    /// <summary>
    /// Builds its own sub-machine here and leaves InitSubFSM empty, because the debris list must be
    /// passed to the cooldown state.
    /// </summary>
    public State_GroundSlam(Actor a, params Actor[] fallingDebris) {
        subFSM = new StateMachine<AttackState, Actor>(a);
        subFSM.AddState(AttackState.Windup, new GroundSlam_Windup(this));
        subFSM.AddState(AttackState.Cooldown, new GroundSlam_Cooldown(this, fallingDebris));
        subFSM.SetDefaultState(AttackState.Windup);
    }
    protected override void InitSubFSM(Actor a) {
        //do nothing
    }
}
//state representing ground slam windup state
internal class GroundSlam_Windup : Attack_Windup {
    private const float GROUND_SLAM_DURATION = 0.75f;
    private const float SHOCKWAVE_DELAY = 6f;
    private const float SUBSEQUENT_SHOCKWAVE_DELAY = 5f;
    public GroundSlam_Windup(State_Attack parent) : base(parent) {

    }
    /// <summary>
    /// Only the last assignment to attackTimer counts: the windup always lasts
    /// GROUND_SLAM_DURATION, so the earlier values have no effect.
    /// </summary>
    public override void Enter(Actor owner) {
        parent.attackTimer = SHOCKWAVE_DELAY + SUBSEQUENT_SHOCKWAVE_DELAY + Random.value;

        owner.FireOnAttack("Attack Trigger 2");
        owner.ClearMoveVector();

        if (data.WindupDuration <= 0) {
            parent.attackTimer = 0;
        } else {
            parent.attackTimer = data.WindupDuration;
        }

        parent.attackTimer = GROUND_SLAM_DURATION;
    }
    public override void Execute(Actor owner, float deltaTime) {
        // The timer is checked before decrementing, so the change happens one tick after it
        // reaches zero.
        if (parent.attackTimer <= 0) {
            fsm.ChangeState(AttackState.Cooldown);
        } else {
            parent.attackTimer -= deltaTime;
        }
    }
    public override void Exit(Actor owner) {

    }
}
//state representing ground slam cooldown state
internal class GroundSlam_Cooldown : Attack_Cooldown {
    private Actor[] fallingDebris;
    private const float SLAM_RANGE_MULTIPLIER = 0.5f; //half the normal hit range
    private const float UP_DOWN_MULTIPLIER = 1.25f; //extended to cover upwards and downwards
    private const int SMOKE_PLUME_PARTICLE_COUNT = 10;
    private const int SHOCKWAVE_PARTICLE_COUNT = 4;
    public GroundSlam_Cooldown(State_Attack parent, params Actor[] fallingDebris) : base(parent) {
        this.fallingDebris = fallingDebris;
    }
    /// <summary>
    /// The slam effects fire only when the windup timer ran out; entering Cooldown any other way
    /// skips the hit and just waits.
    /// </summary>
    public override void Enter(Actor owner) {
        if (parent.attackTimer <= 0) {
            //spawn in a wave blast type effect as a particle fx, and play a sound to represent a loud boom
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Shockwave, owner.Position, SHOCKWAVE_PARTICLE_COUNT, false);
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, owner.Position, SMOKE_PLUME_PARTICLE_COUNT, false);
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.GroundPound, owner.Position);

            // One debris instance per prefab, each at its own random point in view with a smoke
            // plume where it lands.
            for(int i = 0; i < fallingDebris.Length; i++) {
                var target = GetTargetPointInView(owner);
                ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, target);
                var dbrs = Object.Instantiate(fallingDebris[i], target, Quaternion.identity); //make debris spawn on random points in view
                dbrs.EnterStage(EnterStageType.DropIn);
            }

            // Hit area is half the normal reach but extended 1.25 times vertically around the
            // actor.
            owner.DamageSphere(owner.AttackPower, Entity.AttackDirection.None, SLAM_RANGE_MULTIPLIER, UP_DOWN_MULTIPLIER);
        }

        // Overwrites the windup timer, so from here attackTimer counts down the cooldown.
        parent.attackTimer = data.Cooldown; //cooldown timer set to default.
    }
    public override void Execute(Actor owner, float deltaTime) {
        if (parent.attackTimer <= 0) {
            owner.RevertToDefaultState();
        } else {
            parent.attackTimer -= deltaTime;
        }
    }
    public override void Exit(Actor owner) {
        // Clears the attack data when leaving, so the next attack starts fresh.
        data.Clear();
    }
    //picks a random point in the lower part of the camera view
    private Vector2 GetTargetPointInView(Actor owner) {
        var cam = GameCamera.m_Camera;
        //randomize between 20-80% horizontally and 10-40% vertically of viewport
        Vector3 pos = cam.ViewportToWorldPoint(new Vector3(UnityEngine.Random.Range(0.2f, 0.8f), Random.Range(0.1f, 0.4f), owner.transform.position.z));

        return new Vector2(pos.x, pos.y);
    }
    /// <summary>
    /// Mean of the owner and all live players; the divisor counts every player slot, so missing
    /// players pull the average toward the origin.
    /// </summary>
    private Vector2 GetAveragePos(Actor owner) {
        var ppv = ServiceLocator<PlayerProvider>.GetService();

        Vector2 pos = owner.Position;

        for(int i = 0; i < ppv.Players.Count; i++) {
            var player = ppv.Players[i].m_Player;
            if (player) {
                pos += player.Position;
            }
        }

        pos/= Mathf.Max(1, ppv.Players.Count + 1);

        return pos;
    }
}
}
