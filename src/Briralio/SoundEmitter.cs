/*
 * Enqueues a random sound from its list at random intervals until a stage completes, which
 * disables the component and so stops its Update.
 */
using UnityEngine;

namespace Briralio
{
    public class SoundEmitter : MonoBehaviour
    {
        [SerializeField] SoundType[] soundTypes;

        float timer;
        [SerializeField] Vector2 intervals = new Vector2(5, 10);
      
        void Start()
        {
            EventManager.AddGlobalListener<StageCompleteEvent>(HandleEventDelegate);
            RerollTimer();
        }

        void OnDestroy()
        {
            EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleEventDelegate);
        }

        void RerollTimer()
        {
            // Float range, so the default interval gives a delay between 5 and 10 seconds.
            timer = Random.Range(intervals.x, intervals.y);
        }

        void HandleEventDelegate(StageCompleteEvent e)
        {
            this.enabled = false;
        }

        SoundType GetRandomSoundType()
        {
            return soundTypes[Random.Range(0, soundTypes.Length)];
        }

        void Update()
        {
            if(timer <= 0)
            {
                ServiceLocator<SFXProvider>.GetService().EnqueueSound(GetRandomSoundType(), 1, 1);
                RerollTimer();
            }

            // Uses scaled time, so a time scale of zero halts the countdown; any overshoot below
            // zero is discarded by the reroll.
            timer -= Time.deltaTime;
        }
    }
}
