/*
 * A jump that switches into a ground pound in mid-air once the NPC's jump offset reaches 1.5 and
 * it is near its target; otherwise it runs the ordinary NPC jump, which ends in Hesitate after
 * landing.
 */
using Common;
using UnityEngine;
namespace Briralio.AI {
public class State_GroundPoundJump : State_NPCJump {
    private const float MIN_POUND_HEIGHT = 1.5f;
    private const float NEAR_RANGE_MULTIPLIER = 1f;
    public State_GroundPoundJump() : base(1f, Entity.AttackDirection.None) {

    }
    public override void Enter(Actor owner) {
        jumpTimer = 0.1f;
        // The height goes straight to Jump, bypassing BASE_JUMP_HEIGHT, and is never below 1.5, so
        // the pound threshold can be reached.
        owner.Jump(Mathf.Max(MIN_POUND_HEIGHT, owner.JumpHeight));
    }
    public override void Execute(Actor owner, float deltaTime) {
        var npc = owner as NPC;
        if (npc && !npc.IsGrounded &&
            npc.GetYOffset(OffsetType.Jump) >= MIN_POUND_HEIGHT &&
            npc.IsNear(npc.Target, NEAR_RANGE_MULTIPLIER)) {
            owner.ChangeState(ActionType.GroundPound);
        } else {
            base.Execute(owner, deltaTime);
        }
    }
}
}
