using UnityEngine;
using Common;

namespace Briralio.AI
{
	/// <summary>
	/// Pickup heftable state. Very simple pickup action.
	/// </summary>
	public class State_PickupHeftable : State<ActionType, Actor>
	{
		// How long does the pickup take?
		private const float HEFT_DURATION = 0.4f;

		private float timer;

        public State_PickupHeftable()
		{

		}

        /// <inheritdoc cref="State.Enter(T)" />
        public override void Enter(Actor owner)
		{
			// The pickup lasts HEFT_DURATION (0.4s) of game time before Execute reverts to the
			// default state.
			timer = HEFT_DURATION;
			owner.FireOnHeftEvent ();
		}

        /// <inheritdoc cref="State.Execute(T, float)" />
        public override void Execute(Actor owner, float deltaTime)
		{
			if (timer <= 0f)
            {
                // Get out of here!!
                owner.RevertToDefaultState (false);
			}
			else
			{
				timer -= deltaTime;
			}
        }

        /// <inheritdoc cref="State.Exit(T)" />
        public override void Exit(Actor owner)
		{

			if (owner.m_Heftable && owner.m_Heftable.m_Hefter == null) 
			{
				// The heftable is attached only if the full duration elapsed and nobody else holds
				// it; an interrupted pickup leaves it free.
				if (timer <= 0f) 
				{
					owner.m_Heftable.SetHefter (owner);

				}
			}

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
