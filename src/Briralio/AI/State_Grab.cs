/*
 * Holds two actor states. Underground pursuit hides the actor's avatar, speeds it up and sends it
 * toward its target under mole mound effects, and it resurfaces with a forced jump when the state
 * ends. Hefted covers an actor being lifted by another. A sub state machine first raises it over
 * its lastThrower for a weight-scaled time, then keeps it tracking the thrower's position and
 * offsets until the thrower is gone or the state ends.
 */
using UnityEngine;
using Common;

namespace Briralio.AI
{
	public class State_UndergroundPursue : State<ActionType, Actor> 
	{
		private const float UNDERGROUND_SPEED_MOD = 2.5f;

		public State_UndergroundPursue() { }

		public override void Enter(Actor owner)
		{
			owner.AddSpeedModifier(owner, UNDERGROUND_SPEED_MOD);
			owner.m_Avatar.enabled = false;

			ParticleFXProvider service = ServiceLocator<ParticleFXProvider>.GetService();
			service.EnqueueEffect(ParticleType.MoleMound, owner.Position, 1, false);
		}
		public override void Execute(Actor owner, float deltaTime)
		{
			NPC foe = owner as NPC;
			// Only NPCs pursue, because the target comes from the NPC type. Any other owner stays
			// here and does nothing each frame.
			if (!foe) return;

			if (!foe.Target || !foe.Target.IsInVulnerableState())
			{
				foe.RevertToDefaultState(false);
				return;
			}
			// Emits a mound effect on every 15th rendered frame, so how often the trail appears
			// depends on frame rate.
			if (Time.frameCount % 15 == 0)
			{
				ParticleFXProvider service = ServiceLocator<ParticleFXProvider>.GetService();
				service.EnqueueEffect(ParticleType.MoleMound, foe.Position, 1, false);
			}
			foe.UpdateSpriteFlip(foe.Target.Position.x - foe.Position.x);

			Vector2 pursueVector = Vector2.zero;

			// The direction sums a pull toward the camera centre and a pull toward the target.
			// Within CloseBuffer, the opposite vector cancels the target pull, leaving only the
			// camera pull.
			pursueVector += GameCamera.Position - foe.Position;
			pursueVector += foe.Target.Position - foe.Position;

			if (foe.IsNear(foe.Target, foe.CloseBuffer))
			{
				pursueVector += foe.Position - foe.Target.Position;
			}

			foe.UpdateDesiredMoveDirection(pursueVector);
			Debug.DrawLine(foe.Position, foe.TargetPosition, Color.red);
			foe.AcquireTargetRelativePosition();


			// The side is the sign of camera x minus target x, so a camera right of the target
			// gives 1. Equal x also gives 1, because Mathf.Sign(0) is 1.
			int currentGrabSide = (int)Mathf.Sign(GameCamera.m_Camera.transform.position.x - foe.Target.Position.x);
			if (owner.IsInView && foe.IsOnDesiredSide(foe.Target, currentGrabSide) && !foe.IsNear(foe.Target, foe.CloseBuffer))
			{
				owner.RevertToDefaultState(false);
			}
		}
		/// <summary>
		/// Every way out of pursuit removes the speed modifier, shows the avatar again and forces a
		/// jump.
		/// </summary>
		public override void Exit(Actor owner)
		{
			owner.ClearSpeedModifier(owner);
			ParticleFXProvider service = ServiceLocator<ParticleFXProvider>.GetService();
			service.EnqueueEffect(ParticleType.MoleMound, owner.Position, 1, false);
			owner.m_Avatar.enabled = true;
			owner.ForceJump();
		}

		public override bool IsAttackBusy { get { return true; } }
		public override bool IsVulnerable { get { return false; } }
		public override bool IsVulnerableToSpecials { get { return false; } }
	}

	/// <summary>
	/// The lifted actor's state. Its sub machine is built once per actor and reset to PickedUp on
	/// every enter, so each lift starts with the raise.
	/// </summary>
	public class State_Hefted : State<ActionType, Actor>
	{
		private StateMachine<HeftedState, Actor> subFSM;

		public State_Hefted(Actor a)
		{
			subFSM = new StateMachine<HeftedState, Actor>(a);
			subFSM.AddState(HeftedState.PickedUp, new Hefted_Pickup());
			subFSM.AddState(HeftedState.Held, new Hefted_Holding());
			subFSM.SetDefaultState(HeftedState.PickedUp);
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

		public override void Exit(Actor owner) { subFSM.Deactivate(); }

		public override bool IsAttackBusy { get { return true; } }
		public override bool IsMoveBusy { get { return true; } }
	}

	internal class Hefted_Pickup : State<HeftedState, Actor>
	{
		private const float MAX_DURATION_MULTIPLIER = 2f;
		private const float ENEMY_HEFT_DURATION = 0.4f;

		private float duration;
		private float attackTimer;

		public Hefted_Pickup() { }

		public override void Enter(Actor owner)
		{
			owner.FireOnHeftedEvent(true);
			owner.UpdateJumpVelocity(0f);
			attackTimer = ENEMY_HEFT_DURATION;

			if (owner.lastThrower)
			{
				// The multiplier is half the actor's own weight minus the thrower's weight,
				// clamped to 1..2. Example: weight 8 lifted by weight 1 gives 4 - 1 = 3, clamped
				// to 2, so the raise lasts 0.8 s.
				attackTimer *= Mathf.Min(MAX_DURATION_MULTIPLIER, Mathf.Max(1f, (owner.Weight / 2f) - owner.lastThrower.Weight));
			}

			// duration keeps the full length so the lerp below can use attackTimer / duration as
			// its progress.
			duration = attackTimer;
			owner.Indisposed();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			// Losing the thrower during the raise sends the actor straight back to its default
			// state.
			if (!owner.lastThrower)
			{
				owner.RevertToDefaultState(false);
				return;
			}

			if (attackTimer <= 0f)
			{
				fsm.ChangeState(HeftedState.Held);
			}
			else
			{
				attackTimer -= deltaTime;
				attackTimer = Mathf.Max(0f, attackTimer);
				owner.transform.position = owner.lastThrower.transform.position;
				// As the timer falls from duration to 0, the heft offset rises from 0 to the
				// thrower's heft height. At full time Lerp(h, 0, 1) is 0, and at zero time it is
				// h.
				owner.AddOffset(OffsetType.Heft, Mathf.Lerp(owner.lastThrower.GetHeftHeight(), 0f, attackTimer / duration));
			}
		}

		public override void Exit(Actor owner)
		{
			owner.FireOnHeftedEvent(false);
		}
	}

	internal class Hefted_Holding : State<HeftedState, Actor>
	{
		private const float LERP_SPEED = 2f;

		public Hefted_Holding() { }

		public override void Enter(Actor owner)
		{
			owner.FireOnHeftedEvent(true);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (!owner.lastThrower)
			{
				// The heft height reached so far is moved into the jump offset before the heft
				// offset is cleared, then the actor is knocked down.
				owner.AddOffset(OffsetType.Jump, owner.GetYOffset(OffsetType.Heft));
				owner.ClearOffset(OffsetType.Heft);
				owner.ChangeState(ActionType.KnockedDown);
				return;
			}

			owner.transform.position = owner.lastThrower.transform.position;
			// Copying the thrower's jump, ledge, mount and hover offsets makes the held actor
			// follow the thrower's vertical motion.
			owner.CopyOffset(OffsetType.Jump, owner.lastThrower);
			owner.CopyOffset(OffsetType.Ledge, owner.lastThrower);
			owner.CopyOffset(OffsetType.Mount, owner.lastThrower);
			owner.CopyOffset(OffsetType.Hover, owner.lastThrower);
			owner.UpdateSpriteFlip(-owner.lastThrower.ForwardDirMultiplier);
			owner.AddOffset(OffsetType.Heft, owner.lastThrower.GetHeftHeight());
		}

		public override void Exit(Actor owner)
		{
			if (owner.lastThrower)
			{
				// Passes the current jump offset plus three quarters of the heft height to
				// AddOffset for the jump slot. Example: jump 0.2 and heft 1.0 give 0.95.
				owner.AddOffset(OffsetType.Jump, (owner.GetYOffset(OffsetType.Jump) + (owner.GetYOffset(OffsetType.Heft) * 0.75f)));
			}
			owner.ClearOffset(OffsetType.Heft);
			owner.FireOnHeftedEvent(false);
		}
	}
}
