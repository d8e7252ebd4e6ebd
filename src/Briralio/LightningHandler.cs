/*
 * Plays a lightning animation at random intervals once activated. The component starts disabled;
 * an IdEvent whose ID equals the configured id enables it, and a StageCompleteEvent disables it
 * again. While it is enabled, Update counts down and, at zero, fires the animator trigger, picks a
 * new delay and queues an IdEvent carrying "LIGHTNING". Listeners are added in Awake and removed
 * in OnDestroy, so they keep working while the component is disabled.
 */
using UnityEngine;
using static Briralio.EventManager;

namespace Briralio
{
    public class LightningHandler : MonoBehaviour
    {
        [Space, SerializeField]
        private string id;

        [Space, SerializeField]
        private Animator animator;
        [SerializeField]
        private string animationTrigger;

        private float timer;

        private const string ID = "LIGHTNING";

        private const float MIN_DELAY = 5f;
        private const float MAX_DELAY = 15f;

        private void Awake()
        {
            AddGlobalListener<StageCompleteEvent>(HandleOnStageComplete);
            AddGlobalListener<IdEvent>(HandleOnIdEvent);
            // The timer starts at 0, so the first Update after enabling strikes at once.
            enabled = false;
        }

        private void OnDestroy()
        {
            RemoveGlobalListener<StageCompleteEvent>(HandleOnStageComplete);
            RemoveGlobalListener<IdEvent>(HandleOnIdEvent);
        }

        private void Update()
        {
            if (timer <= 0)
            {
                ExecuteLightning();
            }
            else
            {
                timer -= Time.deltaTime;
            }
        }

        private void ExecuteLightning()
        {
            // The float overload of Random.Range gives a delay from 5 to 15 seconds, bounds
            // inclusive.
            timer = Random.Range(MIN_DELAY, MAX_DELAY);
            animator.SetTrigger(animationTrigger);
            QueueGlobalEvent(new IdEvent(this, ID));
        }

        private void HandleOnStageComplete(GameEvent e)
        {
            enabled = false;
        }

        private void HandleOnIdEvent(IdEvent e)
        {
            if (e.ID.Equals(id))
            {
                enabled = true;
            }
        }

        private void OnValidate()
        {
            // Trimming and uppercasing the inspector value matters because HandleOnIdEvent
            // compares case-sensitively, so events must carry the uppercase id.
            id = id.Trim(' ');
            id = id.ToUpper();
        }
    }
}
