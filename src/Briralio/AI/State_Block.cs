/*
 * Holds an actor in a timed block. Entering stops movement, fires the block event and starts a 0.4
 * s countdown. Each update then counts down, or returns the actor to its default state once the
 * timer is at or below zero.
 */
using Common;
using UnityEngine;

namespace Briralio.AI
{
	public class State_Block : State<ActionType, Actor> 
	{
		private float timer;
		
		private const float BLOCK_DURATION = 0.4f;
	
		public State_Block()
		{
		}

		public override void Enter(Actor owner)
		{
			owner.UpdateDesiredMoveDirection(Vector2.zero);
			owner.FireOnBlockEvent();

			timer = BLOCK_DURATION;

			NPC foe = owner as NPC;
			
			if (foe)
			{
				// Only NPC owners get this. Every block passes the NPC's MaxConfidence and
				// MaxSprintConfidence to its accumulate calls.
				foe.AccumulateConfidence(foe.MaxConfidence);
				foe.AccumulateSprintDesire(foe.MaxSprintConfidence);
			}
		}
		public override void Execute(Actor owner, float deltaTime)
		{
			if (timer <= 0)
			{
				owner.RevertToDefaultState(false);
			}
			else
			{
				timer -= deltaTime;
			}
		}

		public override void Exit(Actor owner)
		{
		}

		public override bool IsAttackBusy { get { return true; } }
		public override bool IsMoveBusy { get { return true; } }
	}
}
