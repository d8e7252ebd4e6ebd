/*
 * Data-free event; its type alone is the toggle signal for listeners.
 */
namespace Briralio
{
    public class MenuToggleEvent : GameEvent
    {
        #region Constructors
        public MenuToggleEvent(object sender, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
        }
        #endregion Constructors
    }
}
