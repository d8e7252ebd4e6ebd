using UnityEngine;

namespace Briralio
{
    // instead of finishing the battle, the End step queues the stage complete event
    
    public class BattleArea_Final : BattleArea
    {
        [SerializeField] private float levelCompleteDelay = 1f;

        /// <summary>
        /// Does not call the base End, so the state stays Active and the stage completes instead.
        /// </summary>
        protected override void End()
        {
            EventManager.QueueGlobalEvent(new StageCompleteEvent(this, levelCompleteDelay));
        }
    }
}
