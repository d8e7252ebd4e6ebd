/*
 * Plays a short revive in which the actor blinks, with sparkles, while it can't be attacked or hit
 * by specials, then returns to its default state after REVIVE_INVINCIBLE_TIME. Movement stays
 * allowed but attacks are blocked.
 */
using UnityEngine;
using Common;

namespace Briralio.AI
{
	/// <summary>
	/// Revive state. Very simple revive action.
	/// </summary>
	public class State_Revive : State<ActionType, Actor>
	{
		// How long is the revived actor invincible for?
		private const float REVIVE_INVINCIBLE_TIME = 1f;

		private float stunnedTimer;
		private float attackTimer;

        public State_Revive()
		{

		}

        /// <inheritdoc cref="State.Enter(T)" />
        public override void Enter(Actor owner)
		{
            // An actor last hit by a cliff goes to FindValidPosition instead, skipping the revive
            // event, the effects and the timer setup.
            if (owner.lastHitCliff != null)
            {
                owner.ChangeState(ActionType.FindValidPosition);
                return;
            }

            owner.FireOnReviveEvent ();
            ServiceLocator<ParticleFXProvider>.GetService ().EnqueueEffect (ParticleType.StatusRecover, owner.GetGraphicMidPoint (), 1, true);

			// attackTimer paces the blinking: every 0.1 s the avatar toggles, so one second gives
			// about ten toggles.
			attackTimer = 0.1f;
			stunnedTimer = REVIVE_INVINCIBLE_TIME;
		}

        /// <inheritdoc cref="State.Execute(T, float)" />
        public override void Execute(Actor owner, float deltaTime)
		{
			if (attackTimer <= 0f)
			{
				ServiceLocator<ParticleFXProvider>.GetService ().EnqueueEffect (ParticleType.Sparkles, owner.Position + Random.insideUnitCircle, 1, true);
				owner.m_Avatar.enabled = !owner.m_Avatar.enabled;
				attackTimer = 0.1f;
			}

			if (stunnedTimer <= 0f)
            {
				
				// Get out of here!!
				owner.m_Avatar.enabled = true;

				owner.RevertToDefaultState (false);
			}

			// Both timers count down after the checks, so each threshold is acted on one tick
			// after it is crossed.
			stunnedTimer -= deltaTime;
			attackTimer -= deltaTime;
        }

        /// <inheritdoc cref="State.Exit(T)" />
        public override void Exit(Actor owner)
		{
			// Leaving early, for example through the cliff path or another change of state, still
			// leaves the avatar visible.
			owner.m_Avatar.enabled = true;
        }

        public override bool IsAttackBusy
        {
            get => true;
        }

        public override bool IsMoveBusy
		{
			get => false;
		}

		public override bool IsVulnerable
		{
			get => false;
		}

		public override bool IsVulnerableToSpecials
		{
			get => false;
		}
    }
}
