using System.Collections;
using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// gets enemies from a BattleWaveData and repeats the battle indefinitely.
    /// </summary>

    public class EnemyRecycler : BattleArea
    {
        /// <summary>
        /// Static and shared with every recycler, and reset when any of them wakes.
        /// </summary>
        internal static int completions = 0;
        [SerializeField] private float loopDelay = 10f;

        protected override void AwakeSetup()
        {
            base.AwakeSetup();
            completions = 0;
        }

        // this runs when the camera enters the zone containing this battle area
        // the battle manager needs to be informed we are entering
        protected override void TriggerEnter(Collider2D other)
        {
            // Skips the BattleManager's queue and goes straight to Active.
            if (other.CompareTag("MainCamera")) { Engage(); }
        }

        private void Engage()
        {
            state = BattleAreaState.Active;
            entryCollider.enabled = false;
            Begin();
        }

        protected override void End()
        {
            ++completions;
            ResetBattle();
        }

        private void ResetBattle()
        {
            for (int i = 0; i < battleWaves.Length; ++i) { waveQueue.Enqueue(battleWaves[i]); }

            StopAllCoroutines();
            // Each loop starts after loopDelay seconds, then respawns the same actors.
            StartCoroutine(LoopDelayRoutine());
        }

        private IEnumerator LoopDelayRoutine()
        {
            yield return YieldUtility.Get(loopDelay);
            yield return StartCoroutine(SpawnLoop(SetupMethod.Recycle));
        }
    }
}
