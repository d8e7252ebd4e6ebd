using System.Linq;
using UnityEngine;
using Common;

namespace Briralio.AI
{
	/// <summary>
	/// Roll state. When active the actor rolls in the direction of its
	/// current velocity.
	/// </summary>
	public class State_Roll : State<ActionType, Actor>
	{
		// How long does the roll last?
		private const float ROLL_DURATION = 0.35f;
		// How many particles to spawn when we roll?
		private const int PARTICLE_COUNT = 3;

		private Vector2 velocity;
		private float rollSpeed;
		private float rollTimer;
		private float stateTimer;

		public State_Roll(float rollSpeed)
		{
			this.rollSpeed = rollSpeed;
		}

        /// <inheritdoc cref="State.Enter(T)" />
		public override void Enter(Actor owner)
		{
			// The actor rolls in the direction of its current velocity.
			rollTimer = ROLL_DURATION;
			stateTimer = ROLL_DURATION;
			// Velocity is captured once, so the roll keeps this direction for its whole duration.
			velocity = owner.Velocity;

			owner.UpdateSprintState (false);
			owner.FireOnRollEvent ();

			// Audio and VFX //
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(
				SoundType.Roll,
				owner.Position
			);

			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(
				ParticleType.SmokePlume,
				owner.Position,
				PARTICLE_COUNT,
				false
			);
		}

        /// <inheritdoc cref="State.Execute(T, float)" />
        public override void Execute(Actor owner, float deltaTime)
		{
            // Move along the roll direction, slowing down over time
            owner.SetMoveVector(velocity, rollSpeed * owner.GetAccelerationMultiplier() * Mathf.Pow(rollTimer / ROLL_DURATION, 2));

			// Exit state
			if (stateTimer <= 0f)
            {
				owner.RevertToDefaultState (false);
			}
			else
			{
				// Compensate for diagonal movement
				float accelMultiplier = Mathf.Lerp (1.5f, 1f, Mathf.Abs (Vector2.Dot (owner.Velocity, Vector2.right)));
				// Speed is rollSpeed * (rollTimer / 0.35)^2, so 0.175s left gives a quarter of
				// rollSpeed. A vertical roll (dot 0) drains rollTimer 1.5x faster. Velocity is not
				// normalised, so any horizontal speed of 1 or more gives 1x.
				rollTimer -= deltaTime * accelMultiplier;
				// Clamped so the squared factor cannot grow again from a negative timer.
				rollTimer = Mathf.Max (0f, rollTimer);
				// stateTimer runs at plain deltaTime, so the roll always ends after ROLL_DURATION
				// whatever the speed curve did.
				stateTimer -= deltaTime;
			}
		}

        /// <inheritdoc cref="State.Exit(T)" />
        public override void Exit(Actor owner)
		{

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
}
