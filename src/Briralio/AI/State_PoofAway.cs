/*
 * Removes an actor from the stage in a puff of smoke. On its first Execute it plays a poof sound,
 * puts smoke at the graphic's position and top plus ten plumes scattered within one unit of the
 * actor, deactivates the actor's GameObject and queues an ExitStageEvent naming this state and the
 * actor.
 */
using Common;
using UnityEngine;
namespace Briralio.AI {
public class State_PoofAway : State<ActionType, Actor> {
    public State_PoofAway() { }
    void EmitSmoke(Actor a) {
        ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.SmokePoof, a.GraphicPosition);
        ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, a.GraphicPosition);
        ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, a.GetGraphicTopPoint());

        const float COUNT = 10;
        // Random.insideUnitCircle has radius one, so each plume lands within one unit of the
        // actor.
        for(int i = 0; i < COUNT; i++) {
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, Random.insideUnitCircle + a.Position);
        }
    }
    public override void Enter(Actor owner) {
    
    }
    public override void Execute(Actor owner, float deltaTime) {
        EmitSmoke(owner);

        owner.gameObject.SetActive(false);

        // The event is queued after deactivation, so listeners see the actor already inactive.
        EventManager.QueueGlobalEvent<ExitStageEvent>(new ExitStageEvent(this, owner));
    }
    public override void Exit(Actor owner) {
      
    }
}
}
