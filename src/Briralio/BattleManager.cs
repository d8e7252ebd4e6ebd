/*
 * Runs battle areas one at a time, in the order their query events arrive. Each
 * BattleAreaQueryEvent enqueues an area, and each m_Update call processes only the area at the
 * head of the queue. When the last queued area is removed, a QueryGoEvent is queued. The queue and
 * the area list are static but are created in AwakeSetup, so they exist only after the singleton
 * has woken.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
    public class BattleManager : Singleton<BattleManager>
    {
        private static Queue<BattleArea> battleQueue;
        private static List<BattleArea> battleAreas;

        protected override void AwakeSetup()
        {
            battleQueue = new Queue<BattleArea>();
            battleAreas = new List<BattleArea>();
            EventManager.AddGlobalListener<BattleAreaQueryEvent>(HandleOnQuery);
        }

        protected override void Destroy()
        {
            EventManager.RemoveGlobalListener<BattleAreaQueryEvent>(HandleOnQuery);
        }

        /// <summary>
        /// Requires AwakeSetup to have run first, because the list is created there.
        /// </summary>
        internal static void AddPossibleBattleArea(BattleArea ba)
        {
            battleAreas.Add(ba);
        }

        internal static bool RemovePossibleBattleArea(BattleArea ba)
        {
            return battleAreas.Remove(ba);
        }
        public static void m_Update()
        {
            if (battleQueue == null || battleQueue.Count == 0)
                return;
            // Peek leaves the area queued, and it is removed only once Process returns Finished.
            // An Active area is therefore processed again on the next call, and a destroyed head
            // returns without being processed or dequeued.
            BattleArea current = battleQueue.Peek();
            if (!current)
                return;

            BattleAreaState state = current.Process();

            switch (state)
            {
                case BattleAreaState.Active:
                    break;
                case BattleAreaState.Finished:
                    battleQueue.Dequeue();
                    break;
                default:
                    break;
            }
            // If we have no battles left, allow the player to move again
            if (battleQueue.Count == 0)
                EventManager.QueueGlobalEvent(new QueryGoEvent(instance));
        }

        private void HandleOnQuery(BattleAreaQueryEvent e)
        {
            battleQueue.Enqueue(e.Area);
        }

        public static int BattleQueueCount
        {
            get { return battleQueue != null ? battleQueue.Count : 0; }
        }
    }
}
