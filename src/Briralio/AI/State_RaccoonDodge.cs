using Common;
using UnityEngine;
namespace Briralio.AI {
/// <summary>
/// Smart dodge that jumps higher and is invincible when dodging toward the camera.
/// </summary>
public class State_RaccoonDodge : State_NPCJump {
    float counterChance01;
    private const float MIN_POUND_HEIGHT = 1.5f;
    bool shouldGroundPound = true;
    bool isInInvincibleState;
    float initialJumpHeightMultiplier;
    public State_RaccoonDodge(float jumpHeightMultiplier, float counterChance01, float speedMultiplier = 1f) : base(jumpHeightMultiplier, Entity.AttackDirection.Behind, speedMultiplier) {
        this.counterChance01 = counterChance01;
        initialJumpHeightMultiplier = jumpHeightMultiplier;
    }
    public override void Enter(Actor owner) {
        // Reset before base.Enter, which calls GetJumpVector and may set the flag again.
        isInInvincibleState = false;
        jumpHeightMultiplier = initialJumpHeightMultiplier;

        base.Enter(owner);
        //when dodging, always face the direction of the target.
        //this is so that if the mole ends the state in a sprint state, it can immediately start the attack.
        owner.UpdateSpriteFlip(-Dir.x);
    }
    public override void Execute(Actor owner, float deltaTime) {
        var npc = owner as NPC;
        if(npc) {
            //override to ground pound if high enough and near the target
            if(shouldGroundPound && GroundPoundChecks(npc)) {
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
        if(Mathf.Abs(npc.Position.x - npc.Target.Position.x) > camPlayerX) {
            //if the target is farther from the mole than the camera, dodge away from the target
            Vector2 dir = (owner.Position - npc.Target.Position).normalized;
            dir.y = 0;

            return dir;
        }

        
        //otherwise, dodge towards the camera
        Vector2 heading = (GameCamera.Position - npc.Position);
        heading.y = 0;
        //flag to make jump higher
        jumpHeightMultiplier = 3;
        //flag to make state invincibile 
        isInInvincibleState = true;

        return heading;
    }
    private bool GroundPoundChecks(NPC npc) {
        if(!npc.IsGrounded && npc.GetYOffset(OffsetType.Jump) >= MIN_POUND_HEIGHT && npc.IsNear(npc.Target, 1f)) {
            npc.ChangeState(ActionType.GroundPound);
            return true;
        }

        return false;
    }
    /// <summary>
    /// Invincible only for camera-ward dodges; otherwise follows the base rule.
    /// </summary>
    public override bool IsVulnerable => !isInInvincibleState && base.IsVulnerable;
}
}
