/*
 * No data beyond the sender; listeners react to this type being raised.
 */
namespace Briralio
{
    public class GameOverEvent : GameEvent
    {
        public GameOverEvent(object sender, float dispatchDelay = 0f)
            : base(sender, dispatchDelay)
        {
        }
    }
}
