/*
 * Defines an attack whose sub-machine has a windup and a cooldown. The windup throws the held
 * heftable if its timer has run out when it exits, and drops it otherwise.
 */
using UnityEngine;
using Common;

namespace Briralio.AI
{
	/// <summary>
	/// Throws the held heftable, or drops it if the windup is interrupted.
	/// </summary>
	public class State_ThrowHeftable : State_Attack
	{
		/// <summary>
		/// Whatever dir is passed, the base receives AttackDirection.Front.
		/// </summary>
		public State_ThrowHeftable(Actor a, Entity.AttackDirection dir = Entity.AttackDirection.Front) : base(a, Entity.AttackDirection.Front)
		{

		}

		protected override void InitSubFSM(Actor a)
		{
			// Machine for the entity.
			subFSM = new StateMachine<AttackState, Actor>(a);

			subFSM.AddState (AttackState.Windup, new ThrowHeftable_Windup (this));
			subFSM.AddState (AttackState.Hit, new Attack_Cooldown (this));

			subFSM.SetDefaultState (AttackState.Windup);
		}

		public override bool IsAttackBusy
        {
			get => true;
        }

		public override bool IsMoveBusy
        {
			get => true;
        }
	}

	class ThrowHeftable_Windup : Attack_Windup
	{
		public ThrowHeftable_Windup(State_Attack parent) : base (parent)
		{

		}

		public override void Enter(Actor owner)
		{
			base.Enter (owner);
			owner.ResetAttackInfo ();
			owner.FireOnThrow ();
		}

		public override void Exit(Actor owner)
		{
			// Exit runs on both completion and interruption, so the timer decides between a throw
			// and a drop.
			if (parent.attackTimer <= 0f) 
			{
				owner.ThrowHeftable ();
			} 
			else 
			{
				owner.DropHeftable ();
			}
		}
	}
}
