/*
 * Makes a Fly leave the stage. The Fly is marked as exiting and drifts toward a far random point
 * until it leaves the view or a one-second failsafe ends. Then it is deactivated and an
 * ExitStageEvent is queued.
 */
using UnityEngine;
using Common;
using System;

namespace Briralio.AI
{
    public class State_FlyAway : State_Idle
    {
        private float leaveTimer;
        private Vector2 targetPoint;

        private const float FAILSAFE_DURATION = 1f;
        private float flyAwaySpeed = 6f;
        public State_FlyAway(float flyAwaySpeed = 6f) : base()
        {
            this.flyAwaySpeed = flyAwaySpeed;
        }

        public override void Enter(Actor owner)
        {
            (owner as Fly).UpdateExitingStatus(true);
            PlayFlyAwaySound(owner);
            leaveTimer = FAILSAFE_DURATION;
            // A random direction scaled to 1000 units, so the point stays far away for the whole
            // flight.
            targetPoint = UnityEngine.Random.onUnitSphere * 1000;
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            leaveTimer -= deltaTime;
            // Fallback check just in case
            if (owner.IsInView && leaveTimer > 0)
            {
                owner.UpdateJumpVelocity(flyAwaySpeed);
                // Moves at one unit per second along the normalized direction.
                owner.transform.Translate((targetPoint - owner.Position).normalized * deltaTime);
                return;
            }
            // Reached once the fly is out of view or the failsafe has run out, whichever comes
            // first.
            owner.gameObject.SetActive(false);
            EventManager.QueueGlobalEvent<ExitStageEvent>(new ExitStageEvent(this, owner));
        }

        public override void Exit(Actor owner)
        {
            (owner as Fly).UpdateExitingStatus(false);
        }

        void PlayFlyAwaySound(Actor owner)
        {
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.FlyFlyAway, owner.Position, 1f, 1f);
        }
    }
}
