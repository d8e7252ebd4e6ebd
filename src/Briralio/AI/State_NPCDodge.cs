using Common;
using UnityEngine;
namespace Briralio.AI {
/// <summary>
/// Jumps away from the target and may turn a landing into a sprint counterattack.
/// </summary>
public class State_NPCDodge : State_NPCJump {
    float counterChance01;
    /// <summary>
    /// Behind gives the fallback direction opposite the facing when there is no target.
    /// </summary>
    public State_NPCDodge(float counterChance01, float dodgeSpeedMultiplier = 1f) : base(1f, Entity.AttackDirection.Behind, dodgeSpeedMultiplier) {
        this.counterChance01 = counterChance01;
    }
    public override void Enter(Actor owner) {
        base.Enter(owner);
        //when dodging, always face the direction of the target.
        //this is so that if the mole ends the state in a sprint state, it can immediately start the attack.
        owner.UpdateSpriteFlip(-Dir.x);
    }
    public override void Execute(Actor owner, float deltaTime) {
        var npc = owner as NPC;
        if(npc && jumpTimer <= 0 && owner.IsGrounded && IsCounterAttack(npc)) {
            owner.ChangeState(ActionType.Sprint);
        } else {
            base.Execute(owner, deltaTime);
        }
    }
    private bool IsCounterAttack(NPC npc) {
        // Example: chance 0.5 with confidences 0.4 and 0.8 gives 0.4, so 40% per tick.
        float randomInterval = counterChance01 * Mathf.Max(npc.SprintConfidence01, npc.Confidence01);
        return Random.value <= randomInterval;
    }
    protected override Vector2 GetJumpVector(Actor owner) {
        var npc = owner as NPC;
        if(!npc || !npc.Target) {
            return base.GetJumpVector(owner);
        }

        Vector2 dir = (owner.Position - npc.Target.Position).normalized;
        // Horizontal only; the jump's height comes from the jump itself.
        dir.y = 0;
        return dir;
    }
}
}
