/*
 * An angrier NPC getup built on the base half-second getup countdown. Once a delay that grows as
 * health drops has passed, it jumps at an airborne target within 0.5 units. When the countdown
 * ends, it tries to turn the getup into a swing, a jump or a sprint. If none applies, it falls
 * back to the default state.
 */
using UnityEngine;

namespace Briralio.AI
{
	internal class NPCKnockDown_AngryGetup : KnockDown_Getup
	{
		private float defenseTimer;

		private const float LOW_HP_RELAX_ADDITION = 0.25f;

		private const float SUPINE_GROUNDPOUND_RANGE = 0.5f;

		private const float MAX_SPRINT_RANGE_MULTIPLIER = 10f;

		public override void Enter(Actor owner)
		{
			base.Enter(owner);
			// Lower health gives a longer delay before the defense check: Health01 0.2 gives 0.25
			// × 0.8 = 0.2 seconds, and full health gives zero.
			defenseTimer = 0.25f * (1f - owner.Health01);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (defenseTimer > 0f)
			{
				defenseTimer -= deltaTime;
			}
			else if (IsGroundPoundDefenseValid(owner))
			{
				// Leaving for Jump returns before the getup countdown ticks in this frame; while
				// the delay is still running, the countdown ticks alongside it.
				owner.ChangeState(ActionType.Jump);
				return;
			}
			if (getupTimer <= 0f)
			{
				if (!InterruptTransition(owner))
				{
					owner.RevertToDefaultState();
				}
			}
			else
			{
				getupTimer -= deltaTime;
			}
		}

		private bool IsGroundPoundDefenseValid(Actor owner)
		{
			if (owner is Porcupine)
			{
				return false;
			}
			NPC nPC = owner as NPC;
			if ((bool)nPC && !nPC.Target)
			{
				nPC.LocateTarget();
			}
			// Porcupines, and NPCs that are dead or confused, never defend. The LocateTarget
			// result is not kept here; the check reads Target again afterwards.
			return (bool)nPC && nPC.IsAlive && !nPC.IsConfused() && (bool)nPC.Target && !nPC.Target.IsGrounded && nPC.Target.IsNear(owner, 0.5f);
		}

		private bool InterruptTransition(Actor owner)
		{
			NPC nPC = owner as NPC;
			if (!nPC)
			{
				return false;
			}
			if (!nPC.HasEnteredStage || nPC.IsConfused())
			{
				return false;
			}
			// Each call that gets past the stage and confusion checks adds 0.25 to both confidence
			// and sprint desire before deciding.
			nPC.AccumulateConfidence(0.25f);
			nPC.AccumulateSprintDesire(0.25f);
			if (!nPC.Target)
			{
				Actor actor = nPC.LocateTarget();
				if ((bool)actor)
				{
					nPC.SwapTarget(actor);
				}
				if (!nPC.Target)
				{
					return false;
				}
			}
			if (nPC.IsNear(nPC.Target, nPC.GetAttackRange(nPC.Target)))
			{
				if (nPC.HasRequiredConfidence())
				{
					nPC.UpdateSpriteFlip(nPC.Target.Position.x - nPC.Position.x);
					if (owner.IsGrounded && !nPC.Target.IsGrounded)
					{
						nPC.ForceJump(nPC.Target.GetYOffset());
					}
					// Close and confident: the swing plays a sound, fires the hammernado event,
					// damages around the owner with its attack power and moves this sub-machine to
					// Hesitate.
					ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Swing, owner.Position, 1f, 0.8f);
					owner.FireOnHammernadoEvent(true);
					owner.DamageSphere(owner.AttackPower, Entity.AttackDirection.None, 1f);
					fsm.ChangeState(KnockDownState.Hesitate);
					return true;
				}
				if (!nPC.Target.IsGrounded)
				{
					nPC.ChangeState(ActionType.Jump);
					return true;
				}
			}
			if (!nPC.IsInView || nPC.HasRequiredSprintBuildup())
			{
				// A sprint is only considered off-screen or with enough buildup. It is taken when
				// the NPC is on the wrong side, or is farther than MinSprintDistance and the front
				// scan finds the target.
				if (!nPC.IsOnDesiredSide(nPC.Target, nPC.attackSide) || (Mathf.Abs(nPC.Target.Position.x - nPC.Position.x) > nPC.MinSprintDistance && nPC.FrontScanTarget(out nPC.damageInfo.hit, 10f)))
				{
					nPC.ChangeState(ActionType.Sprint);
					return true;
				}
			}
			return false;
		}
	}
}
