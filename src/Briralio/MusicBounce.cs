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

            // Integer division truncates the playback time to whole seconds before any beat math.
            float currentTime = m_Audio.timeSamples / m_Audio.clip.frequency;
            // Integer division: 120 gives 2, and any tempo below 60 gives 0, which makes the
            // modulo below yield NaN.
            int currentBeat = tempo / 60;
            // At tempo 120, whole seconds 0,1,2,3 give 0,1,0,1, so the beat value changes once per
            // second.
            int currentBeatRelativeToClip = (int)(currentTime % currentBeat);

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
