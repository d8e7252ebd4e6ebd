/*
 * Configures an NPC with a cautious approach, an Avoid state lasting between MIN_AVOID_TIME and
 * MAX_AVOID_TIME, a Pursue state capped at MAX_PURSUE_DURATION seconds, and a faster dodge. It is
 * also always vulnerable to lunges.
 */
using Briralio.AI;

namespace Briralio {
	public class Spearat : NPC {
		const float COUNTER_CHANCE_01 = 0.25f;
		const float DODGE_SPEED_MULTIPLIER = 1.1f;
		const float AVOID_CHANCE_01 = 0.3f;
		const float MIN_AVOID_TIME = 0.5f;
		const float MAX_AVOID_TIME = 1f;
		const float MAX_PURSUE_DURATION = 2f;
		private float avoidTimer;

		protected override void SetupUniqueFSMStates() {
			FSM.AddState(ActionType.WaitForBattleClear, new State_WaitForBattleClear());
			FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
			FSM.AddState(ActionType.Idle, new State_NPCIdle());
			FSM.AddState(ActionType.Lunge, new State_Lunge(this));
			FSM.AddState(ActionType.Attacking, new State_NPCAttack(this));
			FSM.AddState(ActionType.Laugh, new State_Laugh());
			// The approach hesitates for the Avoid state's minimum avoid time before closing in.
			FSM.AddState(ActionType.Approach, new State_CautiousApproach(this, AVOID_CHANCE_01, MIN_AVOID_TIME));
			FSM.AddState(ActionType.Avoid, new State_Avoid(MIN_AVOID_TIME, MAX_AVOID_TIME));
			FSM.AddState(ActionType.KnockedDown, new State_NPCKnockedDown(this));
			FSM.AddState(ActionType.Pursue, new State_Pursue(MAX_PURSUE_DURATION));
			FSM.AddState(ActionType.Queueing, new State_Queueing());
			// The chance scales with difficulty, so tier 2 gives 2 × 0.25 = 0.5.
			FSM.AddState(ActionType.JumpBack, new State_NPCDodge(difficultyTier * COUNTER_CHANCE_01, dodgeSpeedMultiplier: DODGE_SPEED_MULTIPLIER));  // counter attack chance
			FSM.AddState(ActionType.JumpForward, new State_NPCJump(1, Entity.AttackDirection.Front));
			FSM.AddState(ActionType.Hesitate, new State_Hesitate(0.45f));
		}

		/// <summary>
		/// Returns true for any attacker, including null.
		/// </summary>
		public override bool IsVulnerableToLungeBy(Actor attacker) =>
			true;
	}
}
