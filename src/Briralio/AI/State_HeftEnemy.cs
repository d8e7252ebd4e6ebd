/*
 * Lets an actor lift and hold another actor. Pickup picks the actor in a front scan with the
 * smallest horizontal distance, makes it m_HeftedEnemy, tells it that it is hefted, and waits a
 * weight-scaled time. Holding counts down a hold time and may drop the enemy or go on to a throw.
 * The holder is busy only during pickup.
 */
using Common;
using UnityEngine;

namespace Briralio.AI
{
	public class State_HeftEnemy : State<ActionType, Actor>
	{
		private StateMachine<HeftEnemyState, Actor> subFSM;

		public State_HeftEnemy(Actor a)
		{
			subFSM = new StateMachine<HeftEnemyState, Actor>(a);
			subFSM.AddState(HeftEnemyState.Pickup, new HeftEnemy_Pickup());
			subFSM.AddState(HeftEnemyState.Holding, new HeftEnemy_Holding());
			subFSM.SetDefaultState(HeftEnemyState.Pickup);
		}

		public override void Enter(Actor owner)
		{
			subFSM.RevertToDefaultState();
			subFSM.Activate();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			subFSM.m_Update(deltaTime);
		}

		public override void Exit(Actor owner)
		{
			owner.GetLastAttackData().Clear();
			subFSM.Deactivate();
		}

		public override bool IsAttackBusy { get { return subFSM.IsInState(HeftEnemyState.Pickup); } }
		public override bool IsMoveBusy { get { return subFSM.IsInState(HeftEnemyState.Pickup); } }
	}

	internal class HeftEnemy_Pickup : State<HeftEnemyState, Actor>
	{
		private const float MAX_DURATION_MULTIPLIER = 2f;
		private const float ENEMY_HEFT_DURATION = 0.4f;

		private float attackTimer;

		public HeftEnemy_Pickup() { }

		public override void Enter(Actor owner)
		{
			owner.FireOnHeftEvent();

			Prop[] props;
			owner.FrontScan(out props, 1f, 1f);

			Actor closestFoe = null;
			float closestDist = float.MaxValue;

			for (int i = 0; i < props.Length; i++)
			{
				if (!(props[i] is Actor)) continue;

				float dist = Mathf.Abs(props[i].Position.x - owner.Position.x);

				if (dist < closestDist)
				{
					closestFoe = props[i] as Actor;
					closestDist = dist;
				}
			}

			if (closestFoe)
			{
				attackTimer = ENEMY_HEFT_DURATION;
				// Same scaling as on the lifted side: half the foe's weight minus the holder's
				// weight, clamped to 1..2, times 0.4 s.
				attackTimer *= Mathf.Min(MAX_DURATION_MULTIPLIER, Mathf.Max(1f, (closestFoe.Weight / 2f) - owner.Weight));

				owner.m_HeftedEnemy = closestFoe;
				owner.m_HeftedEnemy.Hefted(owner);
			}
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (attackTimer <= 0f)
			{
				fsm.ChangeState(HeftEnemyState.Holding);
			}
			else
			{
				attackTimer -= deltaTime;
			}
		}

		public override void Exit(Actor owner)
		{
			// A positive timer means pickup was cut short, so the enemy is dropped instead of
			// being carried into Holding.
			if (attackTimer > 0f)
			{
				owner.DropHeldEnemy();
			}
		}
	}

	internal class HeftEnemy_Holding : State<HeftEnemyState, Actor>
	{
		private float attackTimer;

		private const float BASE_HOLD_ENEMY_DURATION = 2f;

		public HeftEnemy_Holding() { }

		public override void Enter(Actor owner)
		{
			owner.FireOnHefting();
			// Hold time is 2 s plus 8 minus the enemy's weight, floored at zero. Weight 5 gives 5
			// s and weight 10 gives 2 s.
			attackTimer = BASE_HOLD_ENEMY_DURATION + (owner.m_HeftedEnemy ? Mathf.Max(0f, 8f - owner.m_HeftedEnemy.Weight) : 8f);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (attackTimer <= 0f)
			{
				Squish(owner);
				return;
			}
			else if (attackTimer <= BASE_HOLD_ENEMY_DURATION && Time.frameCount % 30 == 0)
			{
				owner.m_Avatar.PunchScale(0.1f, Color.red);
			}


			// The hold ends with a drop if the enemy is gone, if a non-player holder is confused
			// or a special is active, or if the enemy has left both hefted states.
			if (owner.m_HeftedEnemy == null || (owner.IsConfused() && !owner.IsPlayer) || (!owner.IsPlayer && SpecialsManager.HasActiveSpecial)
				|| !owner.m_HeftedEnemy.IsInState(ActionType.HeldHefted) && !owner.m_HeftedEnemy.IsInState(ActionType.Hefted))
			{
				owner.DropHeldEnemy();
				owner.RevertToDefaultState(false);
				return;
			}

			owner.FireOnHefting();

			// Non-player holders and DemoPlayer move to the throw on their first holding update
			// that gets this far.
			if (!owner.IsPlayer || owner is DemoPlayer)
			{
				owner.ChangeState(ActionType.ThrowEnemy);
			}

			attackTimer -= deltaTime;
		}

		public override void Exit(Actor owner)
		{
		}

		private void Squish(Actor owner)
		{
			// The holder takes damage from the enemy equal to its weight truncated plus 10, so
			// weight 6.7 deals 16.
			owner.Hit(new DamageInfo(
				owner.m_HeftedEnemy, owner, (int)owner.m_HeftedEnemy.Weight + 10,
				DamageType.Standard));

			owner.ChangeState(ActionType.KnockedDown);
		}
	}
}
