/*
 * Data-free event; raising or queueing it is the whole signal to its listeners.
 */
namespace Briralio
{
    public class FinalBossDefeatedEvent : GameEvent
    {
        #region Constructors
        public FinalBossDefeatedEvent(object sender, float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
        }
        #endregion Constructors
    }
}
