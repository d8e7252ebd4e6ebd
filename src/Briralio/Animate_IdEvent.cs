/*
 * Listens globally for IdEvent and fires a configured animator trigger whenever the event's ID
 * equals this component's serialized id. The listener is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using static Briralio.EventManager;

namespace Briralio {
    public class Animate_IdEvent : MonoBehaviour {
        [SerializeField]
        private string id;

        [Space]

        [SerializeField]
        private Animator animator;
        [SerializeField]
        private string animatorTrigger;

        private void Start() {
            AddGlobalListener<IdEvent>(HandleEventDelegate);
        }

        private void OnDestroy() {
            RemoveGlobalListener<IdEvent>(HandleEventDelegate);
        }

        private void TriggerAnimation() {
            animator.SetTrigger(animatorTrigger);
        }

        private void HandleEventDelegate(IdEvent e) {
            // Exact, case-sensitive string match.
            if(e.ID == id) {
                TriggerAnimation();
            }
        }
    }
}
