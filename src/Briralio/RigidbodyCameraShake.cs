/*
 * Pushes a 2D rigidbody away from camera-shake sources and then lets its velocity decay. Each
 * CameraShakeEvent within range applies an impulse pointing from the source toward this object,
 * scaled by the event's magnitude and forceMultiplier, and resets a 2-second timer. FixedUpdate
 * waits for the timer to run out, then multiplies the velocity by decayMultipier on every physics
 * step.
 */
using UnityEngine;
using static Briralio.EventManager;

namespace Briralio
{
    public class RigidbodyCameraShake : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody2D body;

        [SerializeField]
        private float forceMultiplier = 1f;
        [SerializeField]
        private float maxReactDistance = 10f;

        [SerializeField]
        private float decayMultipier = 0.99f;

        private float timer;

        private const float DELAY_TO_DECAY = 2f;

        private void OnEnable()
        {
            AddGlobalListener<CameraShakeEvent>(HandleEventDelegate);
        }

        private void OnDisable()
        {
            RemoveGlobalListener<CameraShakeEvent>(HandleEventDelegate);
        }

        private void FixedUpdate()
        {
            if (timer <= 0f)
            {
                // At 0.99 per step and 50 steps per second, about 60% of the velocity remains
                // after one second (0.99^50 ≈ 0.605).
                body.velocity *= decayMultipier;
            }
            else
            {
                timer -= Time.fixedDeltaTime;
            }
        }

        private void HandleEventDelegate(CameraShakeEvent e)
        {
            // Only the horizontal distance is checked, so a source far above or below still has an
            // effect.
            if (Mathf.Abs(e.Source.x - transform.position.x) > maxReactDistance)
            {
                return;
            }

            timer = DELAY_TO_DECAY;
            // A source exactly at this position gives a zero vector after normalizing, so no force
            // is applied.
            Vector2 dir = (Position - e.Source).normalized;
            body.AddForce(e.Magnitude * dir * forceMultiplier, ForceMode2D.Impulse);
        }

        private Vector2 Position
        {
            get
            {
                return new Vector2(transform.position.x, transform.position.y);
            }
        }
    }
}
