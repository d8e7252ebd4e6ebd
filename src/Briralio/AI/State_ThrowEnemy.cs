/*
 * Covers both sides of a throw. The thrower's state reuses the attack framework with a windup and
 * a cooldown. The windup's exit throws the held enemy if the attack timer has run out, and drops
 * it otherwise. The thrown actor flies off from a small hop and damages what its back scan meets.
 * It lands with damage and a knockdown.
 */
using Common;
using UnityEngine;

namespace Briralio.AI
{
	public class State_ThrowEnemy : State_Attack
	{
		public State_ThrowEnemy(Actor a, Entity.AttackDirection dir = Entity.AttackDirection.Front) : base(a, Entity.AttackDirection.Front) { }

		protected override void InitSubFSM(Actor a)
		{
			subFSM = new StateMachine<AttackState, Actor>(a);
			subFSM.AddState(AttackState.Windup, new ThrowEnemy_Windup(this));
			// Only two sub states are registered, and AttackState.Hit maps to Attack_Cooldown.
			subFSM.AddState(AttackState.Hit, new Attack_Cooldown(this));
			subFSM.SetDefaultState(AttackState.Windup);
		}

		public override bool IsAttackBusy { get { return true; } }
		public override bool IsMoveBusy { get { return true; } }
	}

	internal class ThrowEnemy_Windup : Attack_Windup
	{
		public ThrowEnemy_Windup(State_Attack parent) : base(parent) { }

		public override void Enter(Actor owner)
		{
			base.Enter(owner);

			owner.ResetAttackInfo();
			owner.FireOnThrow();
		}

		public override void Exit(Actor owner)
		{
			if (parent.attackTimer <= 0f)
			{
				owner.ThrowHeldEnemy();
			}
			else
			{
				owner.DropHeldEnemy();
			}
		}
	}

	public class State_Thrown : State<ActionType, Actor>
	{
		private const float LUNGE_TIME = 0.5f;
		private const float LUNGE_RANGE_DIST_MULTIPLIER = 0.25f;
		private const float GRAVITY = -9.8f;
		private const float UP_FORCE = 0.25f;
		private const float BASE_JUMP_HEIGHT = 0.5f;

		private Prop[] hits;
		private float jumpTimer;
		private Vector2 lastThrowDir;

		public State_Thrown(Actor a) { }

		public override void Enter(Actor owner)
		{
			if (owner.lastThrower)
			{
				// The throw direction follows the thrower's facing sign, and the thrown actor is
				// flipped to face back toward the thrower.
				lastThrowDir = Vector2.right * owner.lastThrower.ForwardDirMultiplier;
				owner.UpdateSpriteFlip(-lastThrowDir.x);
			}

			owner.FireOnSlammedEvent(true);

			jumpTimer = LUNGE_TIME;

			// Launch speed is sqrt(2 * 9.8 * 0.25), about 2.21, which is the speed that reaches a
			// height of 0.25 under gravity 9.8.
			owner.UpdateJumpVelocity(CalculateJumpVerticalSpeed(UP_FORCE));
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			// Moving opposite its own forward carries the actor in the throw direction while it
			// faces back.
			owner.SetMoveVector(-owner.ForwardDir, owner.SprintSpeed);

			if (owner.BackScan(out hits, LUNGE_RANGE_DIST_MULTIPLIER))
			{
				foreach (Prop p in hits)
				{
					if (p.IsShadowEnemy() && (p as Actor).IsInVulnerableState())
					{
						(p as Actor).ChangeState(ActionType.ShadowDodge);
					}
					else
					{
						owner.damageInfo.isKnockdown = true;

						// A hit counts only when the thrower's thrown-damage sphere reports
						// success. ThrownHit always returns true, which ends this update.
						if (owner.lastThrower != null && owner.lastThrower.DamageSphere_Thrown(owner, Entity.AttackDirection.Behind, LUNGE_RANGE_DIST_MULTIPLIER) && ThrownHit(owner, p))
						{
							return;
						}
					}
				}
			}

			if (jumpTimer <= 0f && owner.IsGrounded)
			{
				// Bracing skips the landing damage, which is thrower power plus own weight,
				// rounded: 3 + 4.6 gives 8.
				if (!owner.IsBracingForLanding && owner.lastThrower)
				{
					owner.Hit(new DamageInfo(
						owner.lastThrower,
						owner,
						Mathf.RoundToInt(owner.lastThrower.AttackPower + owner.Weight),
						DamageType.Standard));
				}

				owner.ChangeState(ActionType.KnockedDown);
				return;
			}

			jumpTimer -= deltaTime;
		}

		public override void Exit(Actor owner)
		{
			owner.ClearLastThrower();
			owner.UpdateSprintState(false);
			owner.FireOnSlammedEvent(false);
		}

		private bool ThrownHit(Actor thrown, Entity hitEntity)
		{
			Actor foeHit = hitEntity as Actor;

			if (thrown.lastThrower)
			{
				DamageInfo info = new DamageInfo(thrown.lastThrower, thrown, thrown.lastThrower.AttackPower, DamageType.Standard, hitEntity.Position, true);
				thrown.Hit(info);
			}
			// The ratio is clamped to 0..0.9, so the multiplier falls from 0.95 at the start of
			// the flight to 0.5 once the timer is spent. A ratio of 0.5 gives 0.75.
			float timerMultiplier = 1f - (0.5f * (1f - Mathf.Clamp(jumpTimer / LUNGE_TIME, 0f, 0.9f)));
			Debug.DrawLine(hitEntity.GraphicPosition, thrown.GraphicPosition, Color.red, 10f);
			thrown.UpdateSpriteFlip(hitEntity.Position.x - thrown.Position.x);

			if (foeHit)
			{
				// Knockdown strength is the combined horizontal speed of both actors, scaled by
				// that multiplier.
				thrown.Knockdown(Mathf.Abs(thrown.Velocity.x + foeHit.Velocity.x) * timerMultiplier);
			}
			else
			{
				thrown.Knockdown(Mathf.Abs(thrown.Velocity.x) * timerMultiplier);
			}

			return true;
		}
		protected float CalculateJumpVerticalSpeed(float targetJumpHeight)
		{
			return Mathf.Sqrt(2f * -GRAVITY * targetJumpHeight);
		}

		public override bool IsAttackBusy { get { return true; } }
		public override bool IsMoveBusy { get { return true; } }
	}
}
