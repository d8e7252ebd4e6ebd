/*
 * Base for AI target choice: Start builds a Regulator from the serialized delay and caches the
 * Entity, and subclasses use both to refresh LastChosenTarget. The static shouldUpdate flag,
 * flipped by the console command, applies to every instance at once.
 */
using UnityEngine;

namespace Briralio {
    [DisallowMultipleComponent]
    public abstract class TargetSystem : MonoBehaviour {

        protected static bool shouldUpdate = true;

        protected Regulator regulator;
        protected Entity m_Entity { get; private set; }
        protected Actor LastChosenTarget { get; set; }

        [SerializeField] private float minDelayBetweenChecks = 2f;

        private void Start() {
            regulator = new Regulator(minDelayBetweenChecks);
            m_Entity = this.GetSafeComponent<Entity>();
        }

        public abstract Actor GetMostDesirableTarget();


        [CUDLR.Command ("targeting", "toggle ai targeting")]
        public static void ToggleAI() {
            shouldUpdate = !shouldUpdate;
            CUDLR.Console.Log("TargetSystem updating = "+shouldUpdate);
        }

    }
}
