using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
    /// <summary>
    /// A popup text that rises and fades out, then deactivates itself so its pool can hand it out
    /// again. Set the text first, then Activate.
    /// </summary>
    public class UIDamagePopupAnim : MonoBehaviour
    {
        [SerializeField] private Text text = null;

        private const float DURATION = 0.75f;
        private const float RISE_DISTANCE = 0.75f;

        public void SetText(string value, Color c)
        {
            text.text = value;
            text.color = c;
        }

        public void SetIntText(int amount, Color c)
        {
            SetText(amount.ToString(), c);
        }

        public void SetMultiplierText(int multiplier, Color c)
        {
            SetText("x" + multiplier, c);
        }

        /// <summary>
        /// Shows the popup where it was placed and starts the animation.
        /// </summary>
        public void Activate()
        {
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(AnimateRoutine());
        }

        private IEnumerator AnimateRoutine()
        {
            Vector3 startPosition = transform.position;
            float startAlpha = text.color.a;
            // Scaled time, so popups freeze while the game is paused.
            for (float t = 0f; t < DURATION; t += Time.deltaTime)
            {
                float t01 = t / DURATION;
                transform.position = startPosition + Vector3.up * (RISE_DISTANCE * t01);
                text.SetAlpha(startAlpha * (1f - t01 * t01));
                yield return null;
            }
            gameObject.SetActive(false);
        }
    }
}
