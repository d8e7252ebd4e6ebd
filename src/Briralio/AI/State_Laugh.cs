/*
 * Holds an NPC in a laughing pose, raising the laughing event on entry and clearing it on exit,
 * and resets the NPC's confidence. After at least 0.5 s the laugh ends only when there is no
 * target or the target reports IsInVulnerableState; otherwise it goes on.
 */
using Common;
using UnityEngine;
namespace Briralio.AI {
public class State_Laugh : State<ActionType, Actor> {
    private float laughTimer;
    private const float MIN_LAUGH_DURATION = 0.5f;
    public State_Laugh() { }
    public override void Enter(Actor owner) {
        laughTimer = MIN_LAUGH_DURATION;
        owner.FireOnLaughingEvent(true); //wahhahahahahah
        if(owner is NPC) {
            (owner as NPC).ResetConfidence();
        }
    }
    public override void Execute(Actor owner, float deltaTime) {
        var npc = owner as NPC;
        // Nothing below runs for a non-NPC, so such an owner never leaves this state from here.
        if(!npc) {
            return;
        }
        
        if(laughTimer <= 0) {
            if(!npc.Target || npc.Target.IsInVulnerableState()) {
                owner.RevertToDefaultState();
                return;
            }
        }

        // The timer keeps dropping past zero while the laugh continues, which does not affect the
        // check above.
        laughTimer -= deltaTime;
    }
    public override void Exit(Actor owner) {
        owner.FireOnLaughingEvent(false);
    }
    public override bool IsAttackBusy => true;
    public override bool IsMoveBusy => true;
}
}
