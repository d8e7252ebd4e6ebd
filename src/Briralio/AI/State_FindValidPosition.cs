/*
 * Moves an actor off ledge colliders before reviving it. Each update checks a circle whose radius
 * is the collider's bounds diagonal. While that circle overlaps a ledge, the actor sprints right
 * in a zigzag; once clear it changes to Revive. Leaving calls Exit on the last hit cliff and
 * clears it.
 */
using Common;
using UnityEngine;

namespace Briralio.AI
{
	public class State_FindValidPosition : State<ActionType, Actor> 
	{
		public State_FindValidPosition()
		{
		}

		public override void Enter(Actor owner)
		{
		}
		public override void Execute(Actor owner, float deltaTime)
		{
			bool isOverlapping = Physics2D.OverlapCircle(owner.Position, owner.m_Collider.bounds.size.magnitude, Masks.Ledge);

			if (isOverlapping)
			{
				// The y component sweeps from -1 to 1 and back every 0.4 seconds, since PingPong
				// over length 2 repeats every 4 input units.
				Vector2 moveVector = new Vector2(1f, (2f * Mathf.PingPong(Time.time * 10f, 2f)) - 1f);
				owner.SetMoveVector(moveVector, owner.SprintSpeed);
			}
			else
			{
				owner.ChangeState(ActionType.Revive);
			}
		}
		public override void Exit(Actor owner)
		{
			if (owner.lastHitCliff)
			{
				owner.lastHitCliff.Exit(owner);
				owner.lastHitCliff = null;
			}
		}

		public override bool IsAttackBusy { get { return true; } }
		public override bool IsMoveBusy { get { return true; } }
		public override bool IsVulnerable { get { return false; } }
		public override bool IsVulnerableToSpecials { get { return false; } }
	}
}
