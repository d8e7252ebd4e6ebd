/*
 * Payload-free event; only its type and sender reach listeners.
 */
namespace Briralio
{
    public class PauseEvent : GameEvent
    {
        #region Constructors
        public PauseEvent(object sender, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
        }
        #endregion Constructors
    }
}
