/*
 * Picks the closest vulnerable free player and falls back to the closest vulnerable player when
 * there is none. The choice is cached for calls made while targeting is off or the regulator is
 * not ready.
 */
using UnityEngine;

namespace Briralio {
    [DisallowMultipleComponent]
    public class TargetSystem_Enemy : TargetSystem {

        public override Actor GetMostDesirableTarget() {
            if (!shouldUpdate || !regulator.IsReady()) {
                return LastChosenTarget;
            }

            Actor p = EntityManager.GetClosestVulnerableFreePlayer(m_Entity.Position);

            if (!p) {
                p = EntityManager.GetClosestVulnerablePlayer(m_Entity.Position);
            }

            LastChosenTarget = p;

            return p;
        }
    }
}
