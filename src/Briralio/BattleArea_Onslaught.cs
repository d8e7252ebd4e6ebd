/*
 * Repeats its battle waves. Instead of ending the battle, End counts a completion, queues a
 * loop-complete event, refills the wave queue and restarts spawning with the actors it already
 * created.
 */
using UnityEngine;

namespace Briralio
{
    // adds the ability to reset the battle waves once the area is cleared
    
    public class BattleArea_Onslaught : BattleArea
    {
        /// <summary>
        /// The field is static, so every instance's Awake resets the same shared counter.
        /// </summary>
        internal static int completions = 0;

        protected override void AwakeSetup()
        {
            base.AwakeSetup();
            completions = 0;
        }

        protected override void End()
        {
            ++completions;
            ResetBattle();
        }

        private void ResetBattle()
        {
            EventManager.QueueGlobalEvent(new OnslaughtLoopCompleteEvent(this, 0f));
            for (int i = 0; i < battleWaves.Length; ++i) { waveQueue.Enqueue(battleWaves[i]); }

            StopAllCoroutines();
            StartCoroutine(SpawnLoop(SetupMethod.Recycle));
        }
    }
}
