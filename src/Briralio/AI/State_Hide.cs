/*
 * Hides the actor underground for two seconds: entry disables the avatar and shows a mound effect,
 * and exit shows another mound, re-enables the avatar and forces a jump out. While hidden the
 * state reports attack-busy and is not vulnerable to normal or special hits.
 */
using Common;
using UnityEngine;
namespace Briralio.AI {
public class State_Hide : State<ActionType, Actor> {
    private float avoidTimer;
    private const float HIDE_TIME = 2;
    public State_Hide() { }
    public override void Enter(Actor owner) {
        avoidTimer = HIDE_TIME;
        owner.m_Avatar.enabled = false;
        ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.MoleMound, owner.Position);
    }
    public override void Execute(Actor owner, float deltaTime) {
        // The revert is checked before the decrement, so it fires on the first frame after the
        // timer reaches zero.
        if(avoidTimer <= 0) {
            owner.RevertToDefaultState();
        }

        avoidTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
        ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.MoleMound, owner.Position);
        owner.m_Avatar.enabled = true;
        owner.ForceJump();
    }
    public override bool IsAttackBusy => true;
    public override bool IsVulnerable => false;
    public override bool IsVulnerableToSpecials => false;
}
}
