/*
 * Makes a Mole pop out of a mound, throw, and after one second put a new pickup into play. Entry
 * shows the mound, re-enables the avatar, forces a small jump and fires the throw event; Execute
 * only counts down to the default-state revert. The pickup is spawned on Exit, springing forth in
 * the mole's facing direction, jumping, following the mole's target if there is one, and being
 * added to pickupInstances.
 */
using Common;
using UnityEngine;

namespace Briralio.AI {
public class State_ThrowPickup : State<ActionType, Actor> {
    const int MAX_PICKUPS = 1;
    const float PICKUP_THROW_TIME = 1;
    Pickup pickup;

    float avoidTimer;

    public State_ThrowPickup(Pickup pickup) {
        this.pickup = pickup;
    }
    public override void Enter(Actor owner) {
        ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.MoleMound, owner.Position);
        owner.m_Avatar.enabled = true;
        owner.ForceJump(0.2f);
        owner.FireOnThrow(); //hippity hop

        avoidTimer = PICKUP_THROW_TIME;
    }
    public override void Execute(Actor owner, float deltaTime) {
        if(avoidTimer <= 0) {
            owner.RevertToDefaultState();
        }

        avoidTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
        ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.MoleMound, owner.Position);
        Mole m = owner as Mole;
        // A non-Mole owner gets only the mound effect and spawns nothing.
        if(!m) {
            return;
        }
        // With MAX_PICKUPS at 1, nothing is spawned while the list already holds one entry.
        if(m.pickupInstances.Count < MAX_PICKUPS) {
            var p = Object.Instantiate(pickup, m.transform.position, Quaternion.identity);
            p.EnterStage(EnterStageType.SpringForth);
            p.UpdateSpriteFlip(m.ForwardDirMultiplier);
            p.ForceJump();
            if(m.Target) {
                p.FollowTarget(m.Target, 10);
            }
            // Tracking the instance here is what makes the limit above apply on later throws.
            m.pickupInstances.Add(p);
        }
    }

    public override bool IsAttackBusy => true;
    public override bool IsMoveBusy => true;
}
}
