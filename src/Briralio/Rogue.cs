/*
 * Gives this NPC its behaviour by mapping each ActionType to a state object. All other behaviour
 * comes from NPC.
 */
using Briralio.AI;

namespace Briralio {
	public class Rogue : NPC {

		protected override void SetupUniqueFSMStates() {
			FSM.AddState(ActionType.WaitForBattleClear, new State_WaitForBattleClear());
			FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
			FSM.AddState(ActionType.Idle, new State_NPCIdle());
			FSM.AddState(ActionType.Lunge, new State_Lunge(this));
			FSM.AddState(ActionType.Attacking, new State_NPCAttack(this));
			FSM.AddState(ActionType.Laugh, new State_Laugh());
			FSM.AddState(ActionType.Approach, new State_RogueApproach(this));
			FSM.AddState(ActionType.KnockedDown, new State_NPCKnockedDown(this));
			FSM.AddState(ActionType.Pursue, new State_Pursue());
			FSM.AddState(ActionType.Queueing, new State_Queueing());
			// The dodge state's first argument is BASE_REACTION_TIME multiplied by difficultyTier,
			// with a dodge speed multiplier of 1.
			FSM.AddState(ActionType.JumpBack, new State_NPCDodge(BASE_REACTION_TIME * difficultyTier, dodgeSpeedMultiplier: 1));
			FSM.AddState(ActionType.JumpForward, new State_NPCJump(1, Entity.AttackDirection.Front));
			FSM.AddState(ActionType.Hesitate, new State_Hesitate(0.45f));
		}
	}
}
