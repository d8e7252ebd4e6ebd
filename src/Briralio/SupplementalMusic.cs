/*
 * Plays an extra audio layer in step with the current music. Begin fades it in from the music
 * source's playback position, and End fades it out, which also happens on stage completion. The
 * AudioSource is enabled only while a non-default music service is registered, checked at Start
 * and whenever the service changes. Start records the source's volume as the fade-in target.
 */
using System.Collections;
using UnityEngine;

namespace Briralio
{
    public class SupplementalMusic : MonoBehaviour
    {
        [SerializeField] private AudioSource source = null;
        [SerializeField] private int tempo = 120;
        [SerializeField] private float fadeMultiplier = 0.5f;
        private float defaultVol;

        private void Start()
        {
            defaultVol = source.volume;
            UpdateStatus();
        }

        private void OnEnable()
        {
            ServiceLocator<MusicProvider>.OnServiceChanged += Handle_OnServiceChanged;
            EventManager.AddGlobalListener<StageCompleteEvent>(HandleEventDelegate);
        }

        private void OnDisable()
        {
            ServiceLocator<MusicProvider>.OnServiceChanged -= Handle_OnServiceChanged;
            EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleEventDelegate);
        }

        public void Begin()
        {
            if (!isActiveAndEnabled) { return; }

            StopAllCoroutines();
            StartCoroutine(FadeInRoutine());
        }

        public void End()
        {
            if (!isActiveAndEnabled) { return; }

            StopAllCoroutines();
            StartCoroutine(FadeOutRoutine());
        }

        private void Handle_OnServiceChanged(object sender, System.EventArgs e)
        {
            UpdateStatus();
        }

        private void HandleEventDelegate(StageCompleteEvent e)
        {
            End();
        }

        private void UpdateStatus()
        {
            source.enabled = !ServiceLocator<MusicProvider>.IsNullOrDefaultService();
        }

        private IEnumerator FadeInRoutine()
        {
            // Wrapping the music time by this clip's length keeps the layer aligned even when the
            // clips differ in length: 75 s into the music with a 30 s clip starts at 15 s.
            source.time = ServiceLocator<MusicProvider>.GetService().CurrentMusicSource.time % source.clip.length;
            source.Play();

            while (source.volume < defaultVol)
            {
                // Volume rises by fadeMultiplier per real second, so 0.5 takes two seconds to go
                // from 0 to 1, even while game time is scaled.
                source.volume += Time.unscaledDeltaTime * fadeMultiplier;
                yield return null;
            }
            source.volume = defaultVol;
        }

        private IEnumerator FadeOutRoutine()
        {
            while (source.volume > 0f)
            {
                source.volume -= Time.unscaledDeltaTime * fadeMultiplier;
                yield return null;
            }
        }
    }
}
