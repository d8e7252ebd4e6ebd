/*
 * Plays a random one-shot music clip from its list whenever a global IdEvent carries this
 * component's ID; it listens from Start until the object is destroyed.
 */
using UnityEngine;

namespace Briralio
{
    public class IdEventResponder_Music : MonoBehaviour
    {
        [SerializeField] string id;
        [SerializeField] MusicType[] soundTypes;

        // Use this for initialization
        void Start()
        {
            EventManager.AddGlobalListener<IdEvent>(HandleEventDelegate);
        }

        private void OnDestroy()
        {
            EventManager.RemoveGlobalListener<IdEvent>(HandleEventDelegate);
        }
        
        MusicType GetRandomType()
        {
            // Integer Range excludes the maximum, so three entries give index 0, 1 or 2; the array
            // needs at least one entry.
            return soundTypes[Random.Range(0, soundTypes.Length)];
        }

        void PlayMusic()
        {
            ServiceLocator<MusicProvider>.GetService().PlayOneShotMusicClip(GetRandomType(), 1, 1);
        }

        private void HandleEventDelegate(IdEvent e)
        {
            if (e.ID == id)
            {
                PlayMusic();
            }
        }

        private void OnValidate()
        {
            // Empty IDs are left as they are.
            if (id.IsNullOrEmpty())
            {
                return;
            }

            id = id.ToDatabaseID();
        }
    }
}
