/*
 * Pauses an actor for a set time. It clears movement on enter, counts down, returns to the default
 * state when done and clears the last attack data on exit.
 */
using Common;
using UnityEngine;

namespace Briralio.AI
{
	public class State_Hesitate : State<ActionType, Actor> 
	{
		private const float MIN_ATTACK_DURATION = 0.15f;
		private const float BASE_DURATION = 0.45000002f;

		private float duration;
		private float hesitateTimer;

		public State_Hesitate(float duration = BASE_DURATION)
		{
			// Durations below 0.15 s are raised to 0.15; the default is 0.45 s.
			this.duration = Mathf.Max(MIN_ATTACK_DURATION, duration);
		}
		public override void Enter(Actor owner)
		{
			owner.UpdateDesiredMoveDirection(Vector2.zero);
			hesitateTimer = duration;
		}
		public override void Execute(Actor owner, float deltaTime)
		{
			if (hesitateTimer <= 0)
			{
				owner.RevertToDefaultState(false);
			}
			else
			{
				hesitateTimer -= deltaTime;
			}
		}
		public override void Exit(Actor owner)
		{
			owner.GetLastAttackData().Clear();
		}

		public override bool IsAttackBusy { get { return true; } }
		public override bool IsMoveBusy { get { return true; } }
	}
}
