using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
    /// <summary>
    /// Full-screen cover that SceneManager fades in and out around scene loads, and the audio
    /// listener used while the loading scene is up. The game is paused during loads, so the
    /// fades run on unscaled time.
    /// </summary>
    public class HUDLoadingCanvas : MonoBehaviour
    {
        [SerializeField] private Graphic fadeGraphic = null;
        [SerializeField] private AudioListener audioListener = null;

        private const float FADE_DURATION = 0.25f;

        private void Awake()
        {
            // Starts clear and silent; the first scene is already loaded when this is created.
            SetAlpha(0f);
            EnableAudioListener(false);
        }

        /// <summary>
        /// Fades the cover in until the screen is hidden.
        /// </summary>
        public IEnumerator FadeInAsync()
        {
            return FadeRoutine(1f);
        }

        /// <summary>
        /// Fades the cover out until the screen shows again.
        /// </summary>
        public IEnumerator FadeOutAsync()
        {
            return FadeRoutine(0f);
        }

        public void EnableAudioListener(bool value)
        {
            audioListener.enabled = value;
        }

        private IEnumerator FadeRoutine(float targetAlpha)
        {
            float alpha = fadeGraphic.color.a;
            while (alpha != targetAlpha)
            {
                // Starts from the current alpha, so a fade cut short resumes where it stopped.
                alpha = Mathf.MoveTowards(alpha, targetAlpha, Time.unscaledDeltaTime / FADE_DURATION);
                SetAlpha(alpha);
                yield return null;
            }
        }

        private void SetAlpha(float alpha)
        {
            fadeGraphic.SetAlpha(alpha);
            // A clear cover is switched off so it does not block the screen underneath.
            fadeGraphic.enabled = alpha > 0f;
        }
    }
}
