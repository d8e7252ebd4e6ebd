using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// In charge of moving the camera to a position that contains all its assigned targets.
    /// </summary>

    public class CameraTracker : MonoBehaviour
    {
        [SerializeField] private Transform[] targets = null;
        [SerializeField] private float trackingSpeed = 5f;

        private Vector3 targetPos = Vector3.zero;

        private void LateUpdate()
        {
            Vector2 target = Vector2.zero;

            for (int i = 0; i < targets.Length; ++i)
            {
                target += (Vector2)targets[i].position;
            }
            // The average of all targets; an empty array divides by zero and yields NaN.
            target /= targets.Length;

            // Moves a trackingSpeed-by-frame-time fraction of the gap each frame on unscaled time,
            // e.g. 5 at 60 fps covers about 8 percent.
            targetPos = Vector2.Lerp(transform.position, target, trackingSpeed * Time.unscaledDeltaTime);
            // Keeps the camera's own z so its depth from the scene does not change.
            transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);
        }
    }
}
