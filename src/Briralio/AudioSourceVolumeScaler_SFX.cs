/*
 * Scales an AudioSource's volume by the SFX volume setting, refreshing whenever the setting or the
 * registered SFX provider changes.
 */
using UnityEngine;

namespace Briralio
{
    public class AudioSourceVolumeScaler_SFX : MonoBehaviour
    {
        [SerializeField] AudioSource source;
        private float defaultVolume;
        private bool started;

        private void Awake()
        {
            // Captured once so refreshes always scale the inspector value: 0.6 at setting 0.5
            // stays 0.3 however often it runs.
            defaultVolume = source.volume;
        }

        void Start()
        {
            UpdateStatus();
            started = true;
        }

        private void OnEnable()
        {
            // OnEnable precedes Start on first activation, so the flag defers that first refresh
            // to Start; on later re-enables it catches changes missed while the handlers were
            // detached.
            if (started) UpdateStatus();
            SFXProvider.OnVolumeChange += SFXProvider_OnVolumeChange;
            ServiceLocator<SFXProvider>.OnServiceChanged += Handle_OnServiceChanged;
        }

        private void OnDisable()
        {
            SFXProvider.OnVolumeChange -= SFXProvider_OnVolumeChange;
            ServiceLocator<SFXProvider>.OnServiceChanged -= Handle_OnServiceChanged;
        }

        private void Handle_OnServiceChanged(object sender, System.EventArgs e)
        {
            UpdateStatus();
        }

        private void SFXProvider_OnVolumeChange()
        {
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            source.volume = defaultVolume * ServiceLocator<SFXProvider>.GetService().GetVolume01();
        }
    }
}
