/*
 * Event with no payload; only its type and sender matter.
 */
namespace Briralio
{
    public class GameAbortedEvent : GameEvent
    {
        public GameAbortedEvent(object sender, float dispatchDelay = 0f)
            : base(sender, dispatchDelay)
        {
        }
    }
}
