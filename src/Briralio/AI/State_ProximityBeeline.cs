using Common;
using UnityEngine;
namespace Briralio.AI
{
    /// <summary>
    /// Pursues the closest entity of type T, then falls back to the default state when it gets
    /// within distance, the target vanishes, the owner leaves view or duration runs out.
    /// </summary>
    public class State_ProximityBeeline<T> : State_Beeline<T> where T : Entity
    {
        private float timer;
        private float distance;
        private float duration;

        public State_ProximityBeeline(float duration, float distance)
        {
            this.distance = distance;
            this.duration = duration;
        }

        public override void Enter(Actor owner)
        {
            // The state has a duration and is going to change the character's state when done
            // During this period, don't ever change out of idle or special
            owner.SetDefaultState(ActionType.Idle);
            // The timer restarts on every entry, so re-entering after a hit grants the full
            // duration again.
            timer = duration;
            // The target is picked once on entry; a closer entity appearing later is not
            // considered.
            pickupTarget = EntityManager.GetClosestEntity<T>(owner);
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            base.Execute(owner, deltaTime);
            // Checked after the base update so a destroyed or disabled target ends the state
            // without steering towards a stale position.
            if (!owner.IsInView || !pickupTarget || !pickupTarget.isActiveAndEnabled)
            {
                owner.RevertToDefaultState();
                return;
            }
            // WE reached our target! 
            if ((pickupTarget.Position - owner.Position).sqrMagnitude < (distance * distance))
                owner.RevertToDefaultState();

            // Timer 
            if (timer <= 0)
                owner.RevertToDefaultState();
            else
            {
                timer -= deltaTime;
            }
        }
        public override void Exit(Actor owner)
        {
            base.Exit(owner);
        }
    }
}
