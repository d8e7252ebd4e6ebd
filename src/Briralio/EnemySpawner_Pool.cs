/*
 * While enabled, takes one actor from the pool every updateDelay seconds if one is available,
 * places it at a random point and activates it.
 */
using System.Collections;
using UnityEngine;

namespace Briralio
{
    public class EnemySpawner_Pool : MonoBehaviour
    {
        [SerializeField] private ActorPool pool = null;
        [SerializeField] private float updateDelay = 1f;

        #region Methods
        private void OnEnable()
        {
            // Each enable starts a new loop, and OnDisable stops it.
            StartCoroutine(Loop());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        IEnumerator Loop()
        {
            while (enabled)
            {
                if (pool.AvailableComponents > 0)
                {
                    Entity entity = pool.GetPooledComponent();
                    // x falls between -1 and 1 and y between 0 and 2, in world space rather than
                    // relative to this object.
                    entity.transform.position = new Vector3(Random.Range(-1f, 1f), Random.Range(0f, 2f), 0f);
                    entity.gameObject.SetActive(true);
                }
                yield return YieldUtility.Get(updateDelay);
            }
        }
        #endregion
    }
}
