/*
 * Event carrying only the integer ID whose player info was added, fixed at construction.
 */
namespace Briralio
{
    public class PlayerInfoAddedEvent : GameEvent
    {
        public int m_ID { get; private set; }


        #region Constructors
        public PlayerInfoAddedEvent(object sender, int id, float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            m_ID = id;
        }
        #endregion Constructors
    }
}
