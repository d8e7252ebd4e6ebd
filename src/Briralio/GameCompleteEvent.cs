/*
 * No payload; listeners key on this type and its sender.
 */
namespace Briralio
{
    public class GameCompleteEvent : GameEvent
    {
        public GameCompleteEvent(object sender, float dispatchDelay = 0f)
            : base(sender, dispatchDelay)
        {
        }
    }
}
