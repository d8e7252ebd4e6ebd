/*
 * Runs a special move as a nested state machine while the game's timescale is held at zero. Intro
 * stuns the actor briefly. Effect fires one swirl at the camera centre per special point. Damage
 * raises a global begin event, waits until no special is active and for MIN_DURATION, then calls
 * the actor's RevertToPreviousState.
 */
using UnityEngine;
using Common;

namespace Briralio.AI
{
	/// <summary>
	/// Special state.
	/// </summary>
	public class State_Special : State<ActionType, Actor>
	{
		StateMachine<SpecialState, Actor> subFSM;
		public State_Special(Actor a)
		{
			// Machine for the entity.
			subFSM = new StateMachine<SpecialState, Actor>(a);

			subFSM.AddState (SpecialState.Intro, new Special_Intro ());
			subFSM.AddState (SpecialState.Effect, new Special_Effect ());
			subFSM.AddState (SpecialState.Damage, new Special_Damage ());

			subFSM.SetDefaultState (SpecialState.Intro);
		}

		public override void Enter(Actor owner)
		{
			// Rewinding to Intro on every entry makes each special start from the beginning, since
			// the sub-machine is built only once.
			subFSM.RevertToDefaultState ();
			subFSM.Activate ();
			// The timescale mod is keyed by this state, and Exit removes it with the same key.
			ServiceLocator<TimescaleProvider>.GetService ().AddTimescaleMod (this, 0f);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			// Unscaled time is used because scaled time stops under the zero timescale; the
			// sub-state timers would otherwise never run down.
			subFSM.m_Update (Time.unscaledDeltaTime);
		}

		public override void Exit(Actor owner)
		{
			ServiceLocator<TimescaleProvider>.GetService ().RemoveTimescaleMod (this);
			subFSM.Deactivate ();
		}

		public override bool IsAttackBusy
		{
			get => true;
		}

		public override bool IsMoveBusy
        {
			get => true;
        }

		public override bool IsVulnerable
		{
			get => false;
		}

		public override bool IsVulnerableToSpecials
		{
			get => false;
		}

		public override string GetStateName () 
		{
			// For "State_Special" the base drops the first six characters, giving "Special", and
			// the sub-state's name follows on a new line.
			return (base.GetStateName () + "\n" + subFSM.GetCurrentState ().GetStateName ());
		}
	}

	class Special_Intro : State<SpecialState, Actor>
	{
		const float STUN_TIME = 0.5f;

		float stunnedTimer = STUN_TIME;

		public Special_Intro()
		{

		}

		public override void Enter(Actor owner)
		{
			owner.ClearMoveVector ();
			stunnedTimer = STUN_TIME;

			// Particles and VFX
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(
				SoundType.Special_FungiFlyAway,
				owner.GraphicPosition
			);

			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(
				ParticleType.FungiFlyAway,
				owner.GraphicPosition,
				owner.SpecialPoints
			);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			// Sparkles are paced by frame count, not time, so their rate follows the frame rate.
			if (Time.frameCount % 2 == 0) {
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(
					ParticleType.Sparkles_Special,
					owner.GraphicPosition
				);
			}

			owner.UpdateJumpVelocity (0f);

			if (stunnedTimer <= 0)
            {
				fsm.ChangeState (SpecialState.Effect);
			}
			else
			{
				stunnedTimer -= deltaTime;
			}
		}

		public override void Exit (Actor owner)
		{

		}
	}

	class Special_Effect : State<SpecialState, Actor>
	{
		const float FUNGI_DELAY = 0.4f;

		int fungiCount;
		float getupTimer = FUNGI_DELAY;

		/// <summary>
		/// Recomputed on every access from the viewport centre, so each swirl lands where the
		/// camera is at that moment.
		/// </summary>
		Vector3 CameraCenter => GameCamera.m_Camera.ViewportToWorldPoint(
			new Vector3 (0.5f, 0.5f, 0)
		);

		public Special_Effect()
		{

		}

		public override void Enter(Actor owner)
		{
			// Example: with 3 points, a swirl fires after each 0.4 s countdown, so Effect lasts
			// about 1.2 s before switching to Damage. With 0 points it switches on its first tick.
			fungiCount = owner.SpecialPoints;
			getupTimer = FUNGI_DELAY;
			owner.FireOnSpecialEvent ();
		}

		public override void Execute(Actor owner, float deltaTime)
		{

			if (Time.frameCount % 2 == 0) {
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(
					ParticleType.Sparkles_Special,
					owner.GraphicPosition
				);
			}

			owner.UpdateJumpVelocity (0f);

			if (fungiCount <= 0)
            {
				fsm.ChangeState (SpecialState.Damage);
			}
			else if (getupTimer <= 0)
			{
				fungiCount--;
				getupTimer = FUNGI_DELAY;

				// Particles and VFX
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(
					ParticleType.FungiSwirl,
					new Vector2 (CameraCenter.x, CameraCenter.y)
				);

				ServiceLocator<SFXProvider>.GetService().EnqueueSound(
					SoundType.Special_FungiSwirl,
					new Vector2 (CameraCenter.x, CameraCenter.y)
				);
			}
			else
			{
				getupTimer -= deltaTime;
			}
        }

		public override void Exit(Actor owner)
		{

		}
	}

	class Special_Damage : State<SpecialState, Actor>
	{
		// Minimum duration to ensure that the indicator hits the light
		const float MIN_DURATION = 0.5f;

		bool isInSpecial;
		float timer;

		public Special_Damage()
		{

		}

		public override void Enter(Actor owner)
		{
			isInSpecial = false;
			timer = MIN_DURATION;
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			owner.UpdateJumpVelocity (0f);

			// While any special is active nothing below runs, so MIN_DURATION counts only time
			// after the manager reports none active.
			if (SpecialsManager.HasActiveSpecial)
            {
				return;
			}

			if (!isInSpecial)
            {
				// The isInSpecial flag limits this to one begin event per entry into Damage.
				EventManager.RaiseGlobalEvent (new SpecialBeginEvent (this, owner, owner.SpecialPoints));
				isInSpecial = true;
			}
			else if (timer <= 0 && !SpecialsManager.HasActiveSpecial)
            {
				owner.RevertToPreviousState ();
			}
			else
            {
				timer -= deltaTime;
			}
        }

		public override void Exit(Actor owner)
		{
			// This runs when the outer state's Exit deactivates the sub-machine, so points are
			// spent and the end event queued only if the special reached Damage.
			owner.DepleteSpecialPoints ();
			EventManager.QueueGlobalEvent (new SpecialEndEvent (this));
		}
	}
}
