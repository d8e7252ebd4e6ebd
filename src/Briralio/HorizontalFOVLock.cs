/*
 * Keeps an orthographic camera's visible width at desiredWidth world units by recomputing
 * orthographicSize whenever the screen size changes.
 */
using UnityEngine;

namespace Briralio
{
    [RequireComponent(typeof(Camera))]
    public class HorizontalFOVLock : MonoBehaviour
    {
        [SerializeField] private float desiredWidth = 10.0f;
        private Camera cam = null;

        private int lastScreenWidth = 0;
        private int lastScreenHeight = 0;

        private float defaultOrthoSize = 0.0f;
        /// <summary>
        /// How far the ortho half-height has grown past its value at Awake; it is negative when the
        /// view got shorter.
        /// </summary>
        public float YPosAddOn { get { return cam.orthographicSize - defaultOrthoSize; } }

        private void Awake()
        {
            cam = GetComponent<Camera>();
            defaultOrthoSize = cam.orthographicSize;
        }

        private void Update()
        {
            // Both stored sizes start at 0, so the first Update always computes the size.
            if (lastScreenHeight != Screen.height || lastScreenWidth != Screen.width)
            {
                UpdateFOV();
            }
        }

        private void UpdateFOV()
        {
            // Half-height equals world units per pixel times half the pixel height. For example, a
            // width of 10 on 1920x1080 gives 10/1920*540 = 2.8125.
            cam.orthographicSize = (desiredWidth / Screen.width) * (Screen.height / 2.0f);
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;
        }
    }
}
