using UnityEngine;
using Common;
namespace Briralio.AI
{
    /// <summary>
    /// Global state for the boss that chooses, in priority order, a full special, a beeline to a
    /// special pickup, or a timed ground slam.
    /// </summary>
    public class GlobalState_GreySquirrel : Common.State<ActionType, Actor>
    {
        const float FAR_ENEMY_DISTANCE = 2f;
        const float FAR_ENEMY_SQR_DIST = FAR_ENEMY_DISTANCE * FAR_ENEMY_DISTANCE;
        const float LOW_HP_01 = .5f;
        const float SHOCKWAVE_DELAY = 8f;
        const float SUBSEQUENT_SHOCKWAVE_DELAY = 7f;
        /// <summary>
        /// Overwritten by ResetGroundSlamTimer on Enter, so the first slam actually waits about 15
        /// to 16 seconds.
        /// </summary>
        float shockwaveTimer = SHOCKWAVE_DELAY;

        public GlobalState_GreySquirrel() : base()
        {
        }

        public override void Enter(Actor owner)
        {
            ResetGroundSlamTimer();
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            // When you are not supposed to do attacks or specials, return early
            if (
                owner.IsInState(ActionType.WaitForBattleClear) ||
                owner.IsInState(ActionType.EntranceQueue) ||
                owner.IsAttackBusy)
                return;

            // Fully ready for special
            if (IsReadyForSpecial(owner))
            {
                owner.ChangeState(ActionType.Special);
            }
            else if (IsReadyForBeeline(owner))
            {
                owner.ChangeState(ActionType.SpecialFungiBeeline);
            }
            // Ready for a ground slam
            else if (IsReadyForGroundSlam(owner))
            {
                // Roll a random move if there is no special to do
                owner.ChangeState(RollRandomAction(owner));
                return;
            }
            // Not supposed to do a ground slam.
            else
            {
                // Update the timer
                shockwaveTimer -= deltaTime;
            }
        }
        public override void Exit(Actor owner)
        {
        }

        /// <summary>
        /// Determines which action to choose.
        /// </summary>
        /// <returns></returns>
        ActionType RollRandomAction(Actor owner)
        {
            // Resetting on every roll makes slams at least 15 seconds apart; the extra random
            // fraction of a second de-synchronizes several bosses.
            ResetGroundSlamTimer();

            // If low hp, prefer to just spin
            if (owner.Health01 <= LOW_HP_01)
                return UnityEngine.Random.value > .4f ? ActionType.Hammernado : ActionType.GroundSlam;

            // Copied from ActionRoller
            NPC npcToTarget = owner as NPC;

            // check if any enemy is far away
            if (npcToTarget && npcToTarget.Target && npcToTarget.IsInView)
            {
                float distToTarget = (npcToTarget.Target.Position - owner.Position).sqrMagnitude;
                // Squared distances are compared against 2 squared, which is 4, so a target 2 or
                // more units away gives 60% GroundSlam_Trail.
                if (distToTarget >= FAR_ENEMY_SQR_DIST)
                    return UnityEngine.Random.value > .4f ? ActionType.GroundSlam_Trail : ActionType.GroundSlam;
            }

            //otherwise, GroundSlam w/ more chance
            return ActionType.GroundSlam;
        }
        void ResetGroundSlamTimer()
        {
            shockwaveTimer = SHOCKWAVE_DELAY + SUBSEQUENT_SHOCKWAVE_DELAY + UnityEngine.Random.value;
        }

        #region Helpers
        bool IsReadyForSpecial(Actor owner)
        {
            return owner.SpecialPoints >= owner.MaxSpecialPoints
                && owner.HasEnteredStage && owner.IsInView
                && !owner.IsAttackBusy && !owner.IsMoveBusy
                && !owner.IsInState(ActionType.WaitForBattleClear)
                && !owner.IsInState(ActionType.Special)
                && !owner.IsInState(ActionType.SpecialFungiBeeline);
        }
        /// <summary>
        /// Unlike a special, the beeline needs no special points, only a SpecialPickup present in
        /// the stage.
        /// </summary>
        bool IsReadyForBeeline(Actor owner)
        {
            return owner.HasEnteredStage && owner.IsInView
                && !owner.IsAttackBusy && !owner.IsMoveBusy
                && !owner.IsInState(ActionType.WaitForBattleClear)
                && !owner.IsInState(ActionType.Special)
                && !owner.IsInState(ActionType.SpecialFungiBeeline)
                && EntityManager.GetEntity<SpecialPickup>() != null;
        }
        /// <summary>
        /// Does not require the owner to be in view, unlike special and beeline.
        /// </summary>
        bool IsReadyForGroundSlam(Actor owner)
        {
            return shockwaveTimer <= 0
                && owner.HasEnteredStage
                && !owner.IsAttackBusy && !owner.IsMoveBusy
                && !owner.IsInState(ActionType.WaitForBattleClear)
                && !owner.IsInState(ActionType.Special)
                && !owner.IsInState(ActionType.SpecialFungiBeeline);
        }
        #endregion
    }
}
