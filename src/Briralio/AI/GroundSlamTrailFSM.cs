/*
 * Boss ground-slam variant that reuses the GroundSlam windup but swaps in a cooldown which spawns
 * shockwave trail actors at the boss's own position. The windup counts down parent.attackTimer;
 * this cooldown's Enter runs the impact only if that shared timer has reached zero, then reuses
 * the same timer for the cooldown wait before reverting the owner to its default state.
 */
using Common;
using UnityEngine;
namespace Briralio.AI {
//State representing Ground Slam type boss attack
public class State_GroundSlamTrail : State_Attack {
    public State_GroundSlamTrail(Actor a, params Actor[] shockwaveTrails) {
        subFSM = new StateMachine<AttackState, Actor>(a);
        subFSM.AddState(AttackState.Windup, new GroundSlam_Windup(this));
        subFSM.AddState(AttackState.Cooldown, new GroundSlamTrail_Cooldown(this, shockwaveTrails));
        subFSM.SetDefaultState(AttackState.Windup);
    }
    /// <summary>
    /// The sub-machine is built in the constructor instead, where the trail prefabs are at hand.
    /// </summary>
    protected override void InitSubFSM(Actor a) {
        //do nothing
    }
}
//state representing ground slam cooldown state
internal class GroundSlamTrail_Cooldown : Attack_Cooldown {
    private Actor[] shockwaveTrails;
    private const float SLAM_RANGE_MULTIPLIER = 0.5f; //half the normal hit range
    private const float UP_DOWN_MULTIPLIER = 1.25f; //extended to cover upwards and downwards
    private const int SMOKE_PLUME_PARTICLE_COUNT = 10;
    private const int SHOCKWAVE_PARTICLE_COUNT = 4;
    public GroundSlamTrail_Cooldown(State_Attack parent, params Actor[] fallingDebris) : base(parent) {
        this.shockwaveTrails = fallingDebris;
    }
    public override void Enter(Actor owner) {
        // Sound, spawns and damage happen only when the windup's timer actually ran out; otherwise
        // Enter just starts the cooldown wait.
        if (parent.attackTimer <= 0) {
            //play a sound to represent a loud boom
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.GroundPound, owner.Position);

            for(int i = 0; i < shockwaveTrails.Length; i++) {
                // Every trail starts at the boss's current position with a smoke plume, then drops
                // in.
                Vector2 target = owner.Position;
                ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, target);
                var dbrs = Object.Instantiate(shockwaveTrails[i], target, Quaternion.identity);
                dbrs.EnterStage(EnterStageType.DropIn);
            }

            // Damage covers half the normal reach horizontally and 1.25 times it vertically.
            owner.DamageSphere(owner.AttackPower, Entity.AttackDirection.None, SLAM_RANGE_MULTIPLIER, UP_DOWN_MULTIPLIER);
        }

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
        // Attack data is cleared on every exit, whether or not the impact fired.
        data.Clear();
    }
}
}
