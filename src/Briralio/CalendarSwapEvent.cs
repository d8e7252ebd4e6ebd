/*
 * Data-free event; only its type matters to the listeners registered for it.
 */
namespace Briralio
{
    public class CalendarSwapEvent : GameEvent
    {
        #region Constructors
        public CalendarSwapEvent(object sender, float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
        }
        #endregion Constructors
    }
}
