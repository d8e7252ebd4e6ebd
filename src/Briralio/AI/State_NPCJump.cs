/*
 * Base jump state for NPCs: entry picks a direction through the overridable GetJumpVector, then
 * jumps at 0.25 times the height multiplier. Each frame it moves the NPC along that direction at
 * sprint speed times speedMultiplier and, after a 0.1 s minimum, hands over to Hesitate once
 * grounded. Subclasses override Enter, Execute and GetJumpVector to add dodges, counters and
 * ground pounds; Exit clears desired movement and sprinting.
 */
using UnityEngine;
namespace Briralio.AI {
public class State_NPCJump : Common.State<ActionType, Actor> {
    Entity.AttackDirection direction;
    float speedMultiplier;
    protected Vector2 Dir { get; private set; }
    protected float jumpTimer;
    protected float jumpHeightMultiplier;
    private const float BASE_JUMP_HEIGHT = 0.25f;
    public State_NPCJump(float jumpHeightMultiplier = 1f, Entity.AttackDirection dir = Entity.AttackDirection.None, float speedMultiplier = 1) {
        this.direction = dir;
        this.speedMultiplier = speedMultiplier;
        this.jumpHeightMultiplier = jumpHeightMultiplier;
    }
    public override void Enter(Actor owner) {
        // The landing check waits for this timer, so the state lasts at least 0.1 s even if the
        // owner is still grounded at first.
        jumpTimer = 0.1f;
        // The direction is chosen first, since a subclass may raise the height multiplier there.
        Dir = GetJumpVector(owner);
        // Example: a multiplier of 3 gives a jump height of 0.75.
        owner.Jump(BASE_JUMP_HEIGHT * jumpHeightMultiplier);
    }
    public override void Execute(Actor owner, float deltaTime) {
        if(!(owner as NPC)) {
            owner.RevertToDefaultState();
            return;
        }

        // Dir is used as given, so a longer vector only sets direction if SetMoveVector applies
        // the speed separately.
        owner.SetMoveVector(Dir, owner.SprintSpeed * speedMultiplier);

        if(jumpTimer <= 0 && owner.IsGrounded) {
            owner.ChangeState(ActionType.Hesitate);
        }

        jumpTimer -= deltaTime;

        // The sprite follows the current forward direction every frame, overriding any facing set
        // on entry once Execute runs.
        owner.UpdateSpriteFlip(owner.ForwardDir.x);
    }
    public override void Exit(Actor owner) {
        owner.UpdateDesiredMoveDirection(Vector2.zero);
        owner.UpdateSprintState(false);
    }
    protected virtual Vector2 GetJumpVector(Actor owner) {
        // Front and Behind follow the actor's facing; None or any other value gives a zero vector,
        // a jump in place.
        switch(direction) {
            case Entity.AttackDirection.Front:
            return owner.ForwardDir;
            case Entity.AttackDirection.Behind:
            return -owner.ForwardDir;
            default:
            return Vector2.zero;
        }
    }
}
}
