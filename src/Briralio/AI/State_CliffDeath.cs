/*
 * Plays a two-second cliff fall before death. Entering fires the death-groan event and the slammed
 * event with true. Once the countdown runs out, each update calls Death, and leaving fires the
 * slammed event with false. The actor stays busy and invulnerable meanwhile.
 */
using UnityEngine;
using Common;

namespace Briralio.AI
{
	public class State_CliffDeath : State<ActionType, Actor>
	{
		private const float CLIFF_DELAY = 2f;

		private float timer;

		public State_CliffDeath() { }

		public override void Enter(Actor owner)
		{
			timer = CLIFF_DELAY;

			owner.FireDeathGroanEvent();
			owner.FireOnSlammedEvent(true);
		}
		public override void Execute(Actor owner, float deltaTime)
		{
			if (timer <= 0f)
			{
				owner.Death();
			}
			else
			{
				timer -= deltaTime;
			}
		}
		public override void Exit(Actor owner)
		{
			owner.FireOnSlammedEvent(false);
		}


		public override bool IsAttackBusy { get { return true; } }
		public override bool IsMoveBusy { get { return true; } }
		public override bool IsVulnerable { get { return false; } }
		public override bool IsVulnerableToSpecials { get { return false; } }
	}
}
