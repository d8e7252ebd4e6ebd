using UnityEngine;
using Common;

namespace Briralio.AI
{
    /// <summary>
    /// Idle for ordinary NPCs: waits for a vulnerable target, laughs when the target is not
    /// vulnerable, and otherwise starts an approach.
    /// </summary>
    public class State_NPCIdle : State_Idle
    {
        public State_NPCIdle() : base()
        {
        }

        public override void Enter(Actor owner)
        {
            base.Enter(owner);
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            // Transition into thinking if confused
            owner.UpdateDesiredMoveDirection(Vector2.zero);

            // Confusion is checked before the NPC cast so any living actor can enter the Confused
            // state from here.
            if (owner.IsAlive && owner.IsConfused())
            {
                owner.ChangeState(ActionType.Confused);
                return;
            }

            NPC npc = owner as NPC;
            if (!npc)
                return;

            // Don't boot up if there is no target
            if (!npc.Target)
                return;

            // Wait for target to finish their attack, because if you are in idle that means you/they finished.
            if (npc.Target && !npc.Target.IsInVulnerableState())
            {
                // An invulnerable target sends the NPC to Laugh each idle update rather than into
                // an approach.
                npc.ChangeState(ActionType.Laugh);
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
        protected virtual void UniqueIdleLogic(NPC npc, float deltaTime)
        {
            // Default
            {
                // Rerolling before acquiring the relative position gives each approach a fresh
                // offset around the target.
                npc.RerollRandomnessVector();
                npc.AcquireTargetRelativePosition();
                npc.ChangeState(ActionType.Approach);
            }
        }
    }
}
