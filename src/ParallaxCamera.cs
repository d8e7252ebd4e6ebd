/*
 * Calls onCameraTranslate from LateUpdate with the old-minus-new position whenever the camera's x
 * has changed, then stores the new position.
 */
using UnityEngine;

public class ParallaxCamera : MonoBehaviour
{
    public ParallaxCameraDelegate onCameraTranslate;
    private Transform myTransform;
    private Vector2 oldPosition;

    private void Start()
    {
        myTransform = transform;
        oldPosition = transform.position;
    }

    private void LateUpdate()
    {
        // Only an x change triggers the call. Pure y movement is not reported alone; it is carried
        // into the delta of the next x change. oldPosition updates even with no subscribers, so
        // old deltas never pile up.
        if (!Mathf.Approximately(myTransform.position.x, oldPosition.x))
        {
            // Only runs if something exists in the delegate method
            if (onCameraTranslate != null)
            {
                // Change in position
                Vector2 delta = oldPosition - (Vector2)myTransform.position;
                onCameraTranslate(delta);
            }
            oldPosition = myTransform.position;
        }
    }

    public delegate void ParallaxCameraDelegate(Vector2 deltaMovement);
}
