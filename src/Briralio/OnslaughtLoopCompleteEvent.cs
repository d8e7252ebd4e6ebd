/*
 * Carries nothing but the sender; listeners act on this type being raised or dequeued.
 */
namespace Briralio
{
    public class OnslaughtLoopCompleteEvent : GameEvent
    {
        #region Constructors
        public OnslaughtLoopCompleteEvent(object sender, float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
        }
        #endregion Constructors
    }
}
