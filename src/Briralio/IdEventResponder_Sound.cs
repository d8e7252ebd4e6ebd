/*
 * Enqueues a random sound from its list whenever a global IdEvent carries this component's ID; it
 * listens from Start until the object is destroyed.
 */
using UnityEngine;

namespace Briralio
{
    public class IdEventResponder_Sound : MonoBehaviour
    {
        [SerializeField] string id;
        [SerializeField] SoundType[] soundTypes;

        // Use this for initialization
        void Start()
        {
            EventManager.AddGlobalListener<IdEvent>(HandleEventDelegate);
        }

        private void OnDestroy()
        {
            EventManager.RemoveGlobalListener<IdEvent>(HandleEventDelegate);
        }
        
        SoundType GetRandomSoundType()
        {
            // The maximum is excluded, so every entry is equally likely; the array needs at least
            // one entry.
            return soundTypes[Random.Range(0, soundTypes.Length)];
        }

        void PlaySound()
        {
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(GetRandomSoundType(), 1, 1);
        }

        private void HandleEventDelegate(IdEvent e)
        {
            // Exact string match against the ID normalized in OnValidate.
            if (e.ID == id)
            {
                PlaySound();
            }
        }

        private void OnValidate()
        {
            if (id.IsNullOrEmpty())
            {
                return;
            }

            id = id.ToDatabaseID();
        }
    }
}
