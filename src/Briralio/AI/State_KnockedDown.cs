/*
 * Knocked-down behaviour for actors, run as a nested state machine. The outer ActionType state
 * starts its sub-machine in Supine on entry, ticks it every frame and deactivates it on exit.
 * Supine lies for a short relax time, then moves to Dying when health is zero or below, and to
 * Getup otherwise. Getup counts down half a second and returns the actor to its default state,
 * while Dying blinks or dissolves the sprite for up to a second before calling Death. The outer
 * state's busy and vulnerability flags read the current sub-state.
 */
using UnityEngine;
using Common;

namespace Briralio.AI
{
	public class State_KnockedDown : State<ActionType, Actor>
	{
		protected StateMachine<KnockDownState, Actor> subFSM;

		/// <summary>
		/// Leaves subFSM unset; derived classes that use this constructor build their own
		/// sub-machine.
		/// </summary>
		public State_KnockedDown()
		{
		}

		public State_KnockedDown(Actor a)
		{
			subFSM = new StateMachine<KnockDownState, Actor>(a);
			InitSubFSM();
		}

		private void InitSubFSM()
		{
			subFSM.AddState(KnockDownState.Supine, new KnockDown_Supine());
			subFSM.AddState(KnockDownState.Getup, new KnockDown_Getup());
			subFSM.AddState(KnockDownState.Dying, new KnockDown_Dying());
		}

		public override void Enter(Actor owner)
		{
			// Every entry restarts the sub-machine in Supine, whatever sub-state it last held.
			subFSM.ChangeState(KnockDownState.Supine);
			subFSM.Activate();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			subFSM.m_Update(deltaTime);
		}

		public override void Exit(Actor owner)
		{
			subFSM.Deactivate();
		}

		public override bool IsAttackBusy => true;

		public override bool IsRollBusy => subFSM.GetCurrentState().IsRollBusy;

		public override bool IsMoveBusy => true;

		/// <summary>
		/// Vulnerable only while the sub-machine is in Hesitate; specials hit in every sub-state
		/// except Dying.
		/// </summary>
		public override bool IsVulnerable => subFSM.IsInState(KnockDownState.Hesitate);

		public override bool IsVulnerableToSpecials => !subFSM.IsInState(KnockDownState.Dying);
	}

	internal class KnockDown_Supine : State<KnockDownState, Actor>
	{
		private float getupTimer;

		private const float KNOCKDOWN_RELAX_TIME = 0.75f;

		private const float PLAYER_KNOCKDOWN_RELAX_TIME = 0.5f;

		public override void Enter(Actor owner)
		{
			owner.UpdateDesiredMoveDirection(Vector2.zero);
			// A bracing actor that is still alive bounces with a small hop and gets a zero timer,
			// so its next Execute goes straight on to Getup.
			if (owner.IsBracingForLanding && owner.Health > 0)
			{
				ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Jump, owner.Position);
				owner.UpdateJumpVelocityForHeight(0.1f);
				getupTimer = 0f;
			}
			else
			{
				// A hidden avatar is just shown again with no landing effects; a visible one gets
				// the rumble, smoke, sound and camera shake.
				if ((bool)owner.m_Avatar)
				{
					if (owner.m_Avatar.enabled)
					{
						LandingFX(owner);
					}
					else
					{
						owner.m_Avatar.enabled = true;
					}
				}
				getupTimer = ((!owner.IsPlayer) ? KNOCKDOWN_RELAX_TIME : PLAYER_KNOCKDOWN_RELAX_TIME);
			}
			owner.ResetBracingForLanding();
			owner.FireOnSupineEvent();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (getupTimer <= 0f)
			{
				CheckForDeath(owner);
			}
			else
			{
				getupTimer -= deltaTime;
			}
		}

		public override void Exit(Actor owner)
		{
			owner.FireOnSupineEvent(false);
		}

		private void CheckForDeath(Actor owner)
		{
			if (owner.Health <= 0)
			{
				fsm.ChangeState(KnockDownState.Dying);
			}
			else
			{
				fsm.ChangeState(KnockDownState.Getup);
			}
		}

		private void LandingFX(Actor owner)
		{
			owner.Rumble(1f, 0.5f);
			if (!(owner is Heftable))
			{
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, owner.Position);
			}
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.GroundFlop, owner.Position);
			owner.ShakeCamera(owner.Weight);
		}

		public override bool IsRollBusy => true;
	}

	internal class KnockDown_Getup : State<KnockDownState, Actor>
	{
		protected float getupTimer;

		private const float GETUP_TIME = 0.5f;

		private const float GETUP_ROLL_FRACTION = 0.5f;

		public override void Enter(Actor owner)
		{
			owner.UpdateDesiredMoveDirection(Vector2.zero);
			getupTimer = 0.5f;
			owner.FireOnGetUpEvent();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (getupTimer <= 0f)
			{
				owner.RevertToDefaultState();
			}
			else
			{
				getupTimer -= deltaTime;
			}
		}

		public override void Exit(Actor owner)
		{
		}

		/// <summary>
		/// Rolling is blocked for the first half of the getup: with the 0.5 s timer it stays busy
		/// until the timer drops below 0.25.
		/// </summary>
		public override bool IsRollBusy => getupTimer >= 0.25f;
	}

	internal class KnockDown_Dying : State<KnockDownState, Actor>
	{
		private float dyingTime;

		private float getupTimer;

		private float stunnedTimer;

		private const float DYING_DELAY = 1f;

		public override void Enter(Actor owner)
		{
			owner.FireOnSupineEvent();
			owner.FireDeathGroanEvent();
			// A cliff hit skips the delay, so Death runs on the first Execute; otherwise the actor
			// lingers for one second.
			getupTimer = (owner.lastHitCliff ? 0f : 1f);
			stunnedTimer = 0.1f;
			dyingTime = 0f;
			if (owner.IsShadowEnemy())
			{
				owner.m_Avatar.SwapShader(Shader.Find("Briralio!/Sprites/Dissolve"));
			}
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			owner.ClearMoveVector();
			if (getupTimer > 0f)
			{
				// Non-shadow actors toggle the avatar every 0.1 s to blink. For shadow enemies
				// stunnedTimer keeps going negative, so the dissolve threshold rises every frame
				// as dyingTime squared, e.g. 0.25 at half a second.
				if (stunnedTimer <= 0f)
				{
					if (owner.IsShadowEnemy())
					{
						dyingTime += deltaTime;
						dyingTime = Mathf.Clamp01(dyingTime);
						owner.m_Avatar.SetMaterialFloat("_Threshold", Mathf.Pow(dyingTime, 2f));
					}
					else
					{
						owner.m_Avatar.enabled = !owner.m_Avatar.enabled;
						stunnedTimer = 0.1f;
					}
				}
				getupTimer -= deltaTime;
				stunnedTimer -= deltaTime;
			}
			else
			{
				owner.Death();
			}
		}

		public override void Exit(Actor owner)
		{
			owner.m_Avatar.RevertMaterials();
			owner.FireOnSupineEvent(false);
			owner.ClearMoveVector();
		}
	}
}
