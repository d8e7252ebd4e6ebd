/*
 * Switches a mole into its pickup-throwing action on a countdown. Each frame the countdown falls
 * while the mole is not ready; once it is ready, the countdown is reset and the state changes to
 * ThrowPickup.
 */
using UnityEngine;
using Common;
namespace Briralio.AI
{
    public class GlobalState_Mole : Common.State<ActionType, Actor>
    {
        const float SHOCKWAVE_DELAY = 6f;
        const float SUBSEQUENT_SHOCKWAVE_DELAY = 5f;
        /// <summary>
        /// Starts at 6 seconds for the first toss. Enter does not reset it, so the count carries
        /// across re-entries.
        /// </summary>
        float pickupTossTimer = SHOCKWAVE_DELAY;

        public GlobalState_Mole() : base()
        {
        }

        public override void Enter(Actor owner)
        {
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            Mole mole = owner as Mole;
            if (!mole)
                return;

            // Ready to throw a pickup
            if (IsReadyForPickupToss(mole))
            {
                // Reset and start throw pickup
                ResetTimer();
                owner.ChangeState(ActionType.ThrowPickup);
            }
            // Not ready to throw a pickup? Update the timer
            else
            {
                pickupTossTimer -= deltaTime;
            }
        }
        public override void Exit(Actor owner)
        {
        }

        #region Helpers
        void ResetTimer()
        {
            // Later tosses wait 11 plus a random 0 to 1 seconds, so 11 to 12 seconds.
            pickupTossTimer = (SUBSEQUENT_SHOCKWAVE_DELAY + 6) + UnityEngine.Random.value;
        }
        bool IsReadyForPickupToss(Mole owner)
        {
            // The timer keeps falling below zero while the other checks fail, so the toss happens
            // on the first frame they all pass.
            return pickupTossTimer <= 0
                && owner.ShouldThrowPickups()
                && owner.HasEnteredStage && owner.IsInView
                && !owner.IsAttackBusy && !owner.IsMoveBusy
                && !owner.IsInState(ActionType.WaitForBattleClear)
                && !owner.IsInState(ActionType.Special)
                && !owner.IsInState(ActionType.SpecialFungiBeeline);
        }
        #endregion
    }
}
