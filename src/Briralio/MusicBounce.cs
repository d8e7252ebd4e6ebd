using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Punches the object's scale on each change of the beat value derived from the current music
    /// position.
    /// </summary>
    public class MusicBounce : MonoBehaviour
    {
        [SerializeField] int tempo = 120;

        [SerializeField, Space] float magnitude = 0.1f;
        [SerializeField] float duration = 0.5f;

        [SerializeField, Space] Vector3 defaultScale = Vector3.one;
        int lastBeat = 1;

        private void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (!m_Audio || !m_Audio.clip)
            {
                return;
            }

            // Playback time in seconds, kept fractional for the beat math.
            float currentTime = m_Audio.timeSamples / (float)m_Audio.clip.frequency;
            // Length of one beat in seconds.
            float currentBeat = 60f / tempo;
            // Index of the current beat, which changes once per beat.
            int currentBeatRelativeToClip = (int)(currentTime / currentBeat);

            if (lastBeat != currentBeatRelativeToClip)
            {
                lastBeat = currentBeatRelativeToClip;
                // The running tween is stopped and the scale reset so repeated punches do not
                // compound.
                iTween.Stop(this.gameObject);
                transform.localScale = defaultScale;
                iTween.PunchScale(gameObject, defaultScale * magnitude, duration);
            }
        }

        AudioSource m_Audio
        {
            get { return ServiceLocator<MusicProvider>.GetService().CurrentMusicSource; }
        }
    }
}
