using UnityEngine;
using Common;

namespace Briralio.AI
{
    /// <summary>
    /// Idle for the demo player: walks towards the right of the screen when it has no target,
    /// otherwise attacks or approaches its target.
    /// </summary>
    public class State_DemoIdle : State_Idle
    {
        const float EXIT_STAGE_Y_ADJUST = 1.25f;    // Visually more apt
        public State_DemoIdle() : base()
        {
        }

        public override void Enter(Actor owner)
        {
            base.Enter(owner);

            DemoPlayer npc = owner as DemoPlayer;
            if (!npc)
                return;

            // Acquire a target if one is not already picked
            npc.LocateTarget();
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            // Movement is cleared first so every branch that returns early leaves the actor
            // standing still.
            owner.UpdateDesiredMoveDirection(Vector2.zero);
            // Transition into thinking if confused
            if (owner.IsAlive && owner.IsConfused())
            {
                owner.ChangeState(ActionType.Confused);
                return;
            }

            DemoPlayer npc = owner as DemoPlayer;
            if (!npc)
                return;

            // Has no target - wait for a target to walk by. 
            if (!npc.Target)
            {
                // Move far right ish
                float yOffset = GameCamera.Position.y - EXIT_STAGE_Y_ADJUST - owner.Position.y;
                Vector2 desiredDir = Vector2.right + Vector2.up * yOffset;
                owner.UpdateDesiredMoveDirection(desiredDir);
                owner.UpdateSpriteFlip(desiredDir.x);
                // If you have reached sufficient offsetm, reset to hesitate
                if (GameCamera.m_Camera.WorldToViewportPoint(npc.Position3D).x >= .95f)
                {
                    npc.ChangeState(ActionType.Hesitate);
                }
                return;
            }
            // Wait for target to finish their attack, because if you are in idle that means you/they finished.
            else if (npc.Target && !npc.Target.IsInVulnerableState())
            {
                // A target that is not vulnerable is swapped for another candidate instead of
                // waiting on it.
                npc.LocateTarget();
                return;
            }
            // Default idle "do" behavior for npc's with a valid target. 
            else
            {
                UniqueIdleLogic(npc, deltaTime);
            }
        }
        public override void Exit(Actor owner)
        {
        }

        // Variable lines of code of idling animation.
        protected virtual void UniqueIdleLogic(DemoPlayer npc, float deltaTime)
        {
            // 100% chance to attack if you have acquired a heftable prop
            if (npc.m_Heftable)
            {
                // Return after attacking so the default approach does not also start this frame.
                npc.Attack();
                return;
            }
            // Determine if a strong weapon is in front. If not, go after the target
            else if (UnityEngine.Random.value > 0.5f && npc.BackScan(out _))
            {
                npc.PowerAttack();
                return;
            }

            // Default
            {
                npc.RerollRandomnessVector();
                npc.AcquireTargetRelativePosition();
                npc.ChangeState(ActionType.Approach);
            }
        }
    }
}
