/*
 * Targets the closest vulnerable non-player, refreshing only when targeting is on and the
 * regulator is ready; otherwise it returns the cached target.
 */
using UnityEngine;

namespace Briralio {
    [DisallowMultipleComponent]
    public class TargetSystem_Ally : TargetSystem {
        public override Actor GetMostDesirableTarget() {
            if (!shouldUpdate || !regulator.IsReady()) {
                return LastChosenTarget;
            }

            return LastChosenTarget = EntityManager.GetClosestVulnerableNonPlayer(m_Entity.Position);
        }

    }
}
