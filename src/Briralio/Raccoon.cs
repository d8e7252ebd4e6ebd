/*
 * Raccoon NPC that registers the standard state set but approaches cautiously with a one-in-three
 * avoid chance and a 0.2-second hesitation. It caps pursuit at 0.8 seconds and uses its own dodge
 * for jumping back and a boss knockdown state.
 */
using UnityEngine;
using Briralio.AI;

namespace Briralio
{
    /// <summary>
    /// Raccoon NPC type.
    /// </summary>
    public class Raccoon : NPC
    {
        private const float HESITATE_DURATION = 0.2f;
        private const float COUNTER_CHANCE_01 = 1f;
        private const float MAX_PURSUE_DURATION = 0.8f;
        private const float AVOID_CHANCE_01 = 0.33333334f;

        protected override void SetupUniqueFSMStates()
        {
            FSM.AddState(ActionType.WaitForBattleClear, new State_WaitForBattleClear(true, false));

            FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
            FSM.AddState(ActionType.Idle, new State_NPCIdle());
            FSM.AddState(ActionType.Lunge, new State_Lunge(this, 1f));
            FSM.AddState(ActionType.Attacking, new State_NPCAttack(this, AttackDirection.Front));
            FSM.AddState(ActionType.Laugh, new State_Laugh());
            // HESITATE_DURATION feeds both this approach and the standalone Hesitate state, so
            // changing it alters both.
            FSM.AddState(ActionType.Approach, new State_CautiousApproach(this, AVOID_CHANCE_01, HESITATE_DURATION));
            FSM.AddState(ActionType.Avoid, new State_Avoid(0.5f, 1f));
            FSM.AddState(ActionType.KnockedDown, new State_BossKnockedDown(this));
            FSM.AddState(ActionType.Pursue, new State_Pursue(MAX_PURSUE_DURATION));
            FSM.AddState(ActionType.Jump, new State_GroundPoundJump());
            FSM.AddState(ActionType.Queueing, new State_Queueing());
            FSM.AddState(ActionType.JumpBack, new State_RaccoonDodge(1f, 1f, 1f));
            FSM.AddState(ActionType.JumpForward, new State_NPCJump(1f, AttackDirection.Front, 1f));
            FSM.AddState(ActionType.Hesitate, new State_Hesitate(HESITATE_DURATION));
        }
    }
}
