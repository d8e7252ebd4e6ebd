/*
 * Carries no data; only its type and sender reach listeners.
 */
namespace Briralio
{
    public class GameOverCheckEvent : GameEvent
    {
        public GameOverCheckEvent(object sender, float dispatchDelay = 0f)
            : base(sender, dispatchDelay)
        {
        }
    }
}
