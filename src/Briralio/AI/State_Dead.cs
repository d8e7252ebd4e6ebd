/*
 * Resting state for a dead actor. It does nothing on enter or exit and zeroes the desired move
 * direction on every update. It reports itself busy and not vulnerable to attacks or specials.
 */
using UnityEngine;
using Common;

namespace Briralio.AI
{
	public class State_Dead : State<ActionType, Actor>
	{
		private float deadTime;

		public State_Dead() { }

		public override void Enter(Actor owner)
		{

		}
		public override void Execute(Actor owner, float deltaTime)
		{
			owner.UpdateDesiredMoveDirection(Vector2.zero);
		}
		public override void Exit(Actor owner)
		{

		}

		public override bool IsAttackBusy { get { return true; } }
		public override bool IsMoveBusy { get { return true; } }
		public override bool IsVulnerable { get { return false; } }
		public override bool IsVulnerableToSpecials { get { return false; } }
	}
}
