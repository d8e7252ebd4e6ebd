/*
 * Spawns one instance of the assigned sprite mask as a child at the object's local origin when the
 * object starts.
 */
using UnityEngine;

namespace Briralio
{
    [DisallowMultipleComponent]
    public class GroundMask : MonoBehaviour
    {
        [SerializeField] private SpriteMask maskPrefab;

        private SpriteMask maskInstance;
        
        private void Start()
        {
            Debug.LogError("Clean this up!");
            maskInstance = Instantiate(maskPrefab, transform);
            maskInstance.transform.localPosition = Vector3.zero;
        }
    }
}
