using Common;
using UnityEngine;
namespace Briralio.AI {
/// <summary>
/// Dodge that picks its direction by the camera and can turn into a ground pound in mid-air.
/// </summary>
public class State_NPCSmartDodge : State_NPCJump {
    float counterChance01;
    private const float MIN_POUND_HEIGHT = 1.5f;
    public State_NPCSmartDodge(float jumpHeightMultiplier, float counterChance01, float speedMultiplier = 1f) : base(jumpHeightMultiplier, Entity.AttackDirection.Behind, speedMultiplier) {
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
        if(npc) {
            //override to ground pound if high enough and near the target
            if(!npc.IsGrounded && 
                npc.GetYOffset(OffsetType.Jump) >= MIN_POUND_HEIGHT &&
                npc.IsNear(npc.Target, 1f)) {
                owner.ChangeState(ActionType.GroundPound);
                return;
            } 
            if(jumpTimer <= 0 && owner.IsGrounded && IsCounterAttack(npc)) {
                owner.ChangeState(ActionType.Sprint);
                return;
            }

        }

        base.Execute(owner, deltaTime);
    }
    private bool IsCounterAttack(NPC npc) {
        float randomInterval = counterChance01 * Mathf.Max(npc.SprintConfidence01, npc.Confidence01);
        return Random.value <= randomInterval;
    }
    protected override Vector2 GetJumpVector(Actor owner) {
        // The camera vector is not normalized, so its length can make the move faster than a unit
        // direction.
        if(!owner.IsInView) {
            //if not in view, just fly towards the camera
            return GameCamera.Position - owner.Position;
        }

        var npc = owner as NPC;
        if(!npc || !npc.Target) {
            return base.GetJumpVector(owner);
        }
        //compare the mole's horizontal distance to the target with its distance to the camera
        float camPlayerX = Mathf.Abs(npc.Position.x - GameCamera.Position.x);
        // Example: actor at x 10, camera at 4, target at 0: 10 > 6, so it dodges away from the
        // target.
        if(Mathf.Abs(npc.Position.x - npc.Target.Position.x) > camPlayerX) {
            //if the target is farther from the mole than the camera, dodge away from the target
            Vector2 dir = (owner.Position - npc.Target.Position).normalized;
            dir.y = 0;

            return dir;
        }


        //otherwise, dodge towards the camera
        Vector2 heading = (GameCamera.Position - npc.Position);
        heading.y = 0;

        return heading;
    }
}
}
