/*
 * Keeps an ambient AudioSource scaled to the SFX volume setting and switched off while no real SFX
 * provider is registered. It refreshes whenever the volume or the registered provider changes.
 * Once a stage completes, it fades the source out in real time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
    public class AmbiantAudioLoop : MonoBehaviour
    {
        [SerializeField] AudioSource source;
        private float defaultVolume;
        private bool started;

        private void Awake()
        {
            // The inspector volume is captured once so each refresh multiplies from it: a base of
            // 0.8 at setting 0.5 gives 0.4 every time rather than compounding on the previous
            // result.
            defaultVolume = source.volume;
        }

        void Start()
        {
            UpdateStatus();
            started = true;
        }

        private void OnEnable()
        {
            // On first activation OnEnable runs before Start, so the flag leaves that first
            // refresh to Start; later re-enables refresh at once because the handlers were
            // detached while disabled.
            if (started) UpdateStatus();
            SFXProvider.OnVolumeChange += SFXProvider_OnVolumeChange;
            ServiceLocator<SFXProvider>.OnServiceChanged += Handle_OnServiceChanged;

            EventManager.AddGlobalListener<StageCompleteEvent>(HandleEventDelegate);
        }

        private void OnDisable()
        {
            SFXProvider.OnVolumeChange -= SFXProvider_OnVolumeChange;
            ServiceLocator<SFXProvider>.OnServiceChanged -= Handle_OnServiceChanged;

            EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleEventDelegate);
        }


        private void Handle_OnServiceChanged(object sender, System.EventArgs e)
        {
            UpdateStatus();
        }

        private void HandleEventDelegate(StageCompleteEvent e)
        {
            StartCoroutine(FadeOutRoutine());
        }

        private void SFXProvider_OnVolumeChange()
        {
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            source.enabled = !ServiceLocator<SFXProvider>.IsNullOrDefaultService();
            source.volume = defaultVolume * ServiceLocator<SFXProvider>.GetService().GetVolume01();
        }

        IEnumerator FadeOutRoutine()
        { 
            while(source.volume > 0f)
            {
                // Unscaled time keeps the fade running while the game is paused; a volume of 1
                // reaches zero after about one second.
                source.volume -= Time.unscaledDeltaTime;
                yield return null;
            }
        }
    }
}
