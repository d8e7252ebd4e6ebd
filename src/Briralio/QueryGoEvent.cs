/*
 * Data-free event; listeners respond to its type alone.
 */
namespace Briralio
{
    public class QueryGoEvent : GameEvent
    {
        #region Constructors
        public QueryGoEvent(object sender, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
        }
        #endregion Constructors
    }
}
