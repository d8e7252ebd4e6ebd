/*
 * Enqueues the configured music type once, through the music provider, when the object starts.
 */
using UnityEngine;

namespace Briralio
{
    public class PlayMusic : MonoBehaviour
    {
        [SerializeField] MusicType type;
      
        void Start()
        {
            ServiceLocator<MusicProvider>.GetService().EnqueueMusic(type, 1, 1);
        }
    }
}
