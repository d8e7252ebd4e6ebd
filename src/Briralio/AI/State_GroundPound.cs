/*
 * Runs a ground-pound attack as three sub states. A 0.25 s windup holds the actor's height, a fall
 * pulls it down and damages props it meets, and a 0.65 s cooldown plays impact effects before
 * returning to the default state. The parent copies the last attack data on enter and clears the
 * actor's copy on exit. The actor is kickable only during cooldown.
 */
using Common;
using System.Collections.Generic;
using UnityEngine;

namespace Briralio.AI
{
	public class State_GroundPound : State<ActionType, Actor>
	{
		internal AttackData attackData;

		private StateMachine<GroundPoundState, Actor> subFSM;

		public State_GroundPound(Actor a)
		{
			attackData = new AttackData();

			subFSM = new StateMachine<GroundPoundState, Actor>(a);
			subFSM.AddState(GroundPoundState.Windup, new GroundPound_Windup());
			subFSM.AddState(GroundPoundState.Falling, new GroundPound_Falling());
			subFSM.AddState(GroundPoundState.Cooldown, new GroundPound_Cooldown());
		}

		public override void Enter(Actor owner)
		{
			attackData.CopyValues(owner.GetLastAttackData());
			// No default state is set for this sub machine, so enter picks Windup explicitly.
			subFSM.ChangeState(GroundPoundState.Windup);
			subFSM.Activate();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			subFSM.m_Update(deltaTime);
		}

		public override void Exit(Actor owner)
		{
			subFSM.Deactivate();
			owner.GetLastAttackData().Clear();
		}

		public override bool IsAttackBusy { get { return true; } }
		public override bool IsMoveBusy { get { return true; } }

		public override bool IsKickable { get { return subFSM.IsInState(GroundPoundState.Cooldown); } }
	}

	internal class GroundPound_Windup : State<GroundPoundState, Actor>
	{
		private const float WINDUP_DURATION = 0.25f;

		private float timer;

		public GroundPound_Windup() { }

		public override void Enter(Actor owner)
		{
			timer = WINDUP_DURATION;
			owner.FireOnGroundPoundBeginEvent();
			owner.ClearMoveVector();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			// Zeroing jump velocity on every windup frame keeps the actor at its current height.
			owner.UpdateJumpVelocity(0f);

			if (timer <= 0f)
			{
				fsm.ChangeState(GroundPoundState.Falling);
			}
			else
			{
				timer -= deltaTime;
			}
		}

		public override void Exit(Actor owner) { }
	}

	internal class GroundPound_Falling : State<GroundPoundState, Actor>
	{
		private const float GROUND_POUND_TIMER = 0.1f;
		private const float GRAVITY = -9.8f;
		private const float GROUND_DIST_MULTIPLIER = 0.55f;
		private const float AIRBORNE_DIST_MULTIPLIER = 0.35f;
		private const float AIRBORNE_UP_DOWN_MULTIPLIER = 1f;
		private const float UP_DOWN_MULTIPLIER = 1.25f;

		private HashSet<Prop> prevHits;
		private Prop[] hits;
		private int tempAttackPower;
		private int startAttackPower;
		private float jumpTimer;

		public GroundPound_Falling() 
		{
			prevHits = new HashSet<Prop>();
		}

		public override void Enter(Actor owner)
		{
			// Attack power starts as the current height rounded up, so a pound from height 2.3
			// starts at 3.
			startAttackPower = Mathf.CeilToInt(owner.GetYOffset());
			tempAttackPower = startAttackPower;
			jumpTimer = GROUND_POUND_TIMER;
			owner.UpdateJumpVelocity(GRAVITY);
		}
		public override void Execute(Actor owner, float deltaTime)
		{
			owner.ClearMoveVector();

			if (owner.FrontBackScan(out hits, AIRBORNE_DIST_MULTIPLIER, AIRBORNE_UP_DOWN_MULTIPLIER))
			{
				foreach (Prop p in hits)
				{
					// prevHits lets each prop count only once per fall; it is emptied on exit.
					if (prevHits.Contains(p)) continue;
					prevHits.Add(p);

					if (p.IsShadowEnemy() && (p as Actor).IsInVulnerableState())
					{
						(p as Actor).ChangeState(ActionType.ShadowDodge);
					}
					else
					{
						// Example: start 3, prop height 0.4 (floor 0) and AttackPower 2 give
						// max(2, 3 * 2) = 6, and the sphere then deals 2 + 6 = 8.
						tempAttackPower = startAttackPower - Mathf.FloorToInt(p.GetYOffset());

						tempAttackPower = Mathf.Max(owner.AttackPower, tempAttackPower * owner.AttackPower);
						owner.damageInfo.isKnockdown = true;

						Actor foeHit = p as Actor;

						// A foe that is not vulnerable to this owner's pound is skipped, but it
						// stays in prevHits and is not checked again during this fall.
						if (foeHit && !foeHit.IsVulnerableToGroundPoundBy(owner))
						{
							continue;
						}

						owner.DamageSphere(owner.AttackPower + tempAttackPower, Entity.AttackDirection.None, AIRBORNE_DIST_MULTIPLIER, UP_DOWN_MULTIPLIER);
					}
				}
			}

			// The timer must run out first, so a pound that starts on the ground lasts at least
			// 0.1 s before cooldown.
			if (jumpTimer <= 0f && owner.IsGrounded)
			{
				fsm.ChangeState(GroundPoundState.Cooldown);
			}

			jumpTimer -= deltaTime;
		}

		public override void Exit(Actor owner)
		{
			prevHits.Clear();

			// Landing grounded deals a shockwave sphere with the last computed power and distance
			// multiplier 0.55. Leaving while airborne deals nothing.
			if (owner.IsGrounded)
			{
				owner.DamageSphere(owner.AttackPower + tempAttackPower, DamageType.Shockwave, Entity.AttackDirection.None,
					GROUND_DIST_MULTIPLIER, UP_DOWN_MULTIPLIER);
			}
		}

		private void GroundPoundHit(Actor owner)
		{
			owner.Jump(0.5f);
			owner.ClearMoveVector();

			fsm.ChangeState(GroundPoundState.Cooldown);
		}
	}

	internal class GroundPound_Cooldown : State<GroundPoundState, Actor>
	{
		private const int SHOCKWAVE_PARTICLE_COUNT = 1;
		private const float GROUND_POUND_COOLDOWN = 0.65f;

		private float getupTimer;

		public GroundPound_Cooldown() { }

		public override void Enter(Actor owner)
		{
			owner.Rumble(1f, 1f);
			EventManager.QueueGlobalEvent<GroundPoundEvent>(new GroundPoundEvent(this, owner.Position, 0f));
			// The camera shake grows with weight: weight 2 shakes at 2.5.
			owner.ShakeCamera(owner.Weight + 0.5f);

			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Shockwave, owner.Position, SHOCKWAVE_PARTICLE_COUNT, false);
			owner.FireOnGroundPoundHitEvent();

			getupTimer = GROUND_POUND_COOLDOWN;
		}
		public override void Execute(Actor owner, float deltaTime)
		{
			if (getupTimer <= 0f)
			{
				owner.RevertToDefaultState(false);
			}
			else
			{
				getupTimer -= deltaTime;
			}
		}
		public override void Exit(Actor owner) { }
	}
}
