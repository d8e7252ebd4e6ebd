/*
 * Zone that gives each Actor inside it an acceleration adjustment keyed to this zone, and clears
 * that adjustment when the Actor leaves.
 */
using UnityEngine;

namespace Briralio
{
    public class Zone_Friction : Zone
    {
        [Header("Acceleration Adjust"), SerializeField]
        private float accelerationAdjust = 0.1f;


        public override void Enter(Entity e)
        {
            // Entities already contained return early, so a repeated Enter does not add the
            // adjustment a second time.
            if (Contains(e)) { return; }
            base.Enter(e);

            if (e is Actor)
            {
                (e as Actor).AddAccelerationAdjust(this, accelerationAdjust);
            }
        }
        public override void Exit(Entity e)
        {
            // Only contained entities are handled; non-Actor entities still go through base.Exit
            // but have nothing to clear.
            if (!Contains(e)) { return; }
            base.Exit(e);

            if (e is Actor)
            {
                (e as Actor).ClearAccelerationAdjust(this);
            }
        }

        protected override void DrawGizmos() {}
    }
}
