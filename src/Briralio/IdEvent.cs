/*
 * Event carrying one string ID, fixed at construction; null or empty values are stored as given.
 */
namespace Briralio
{
    public class IdEvent : GameEvent
    {
        public string ID { get; private set; }


        #region Constructors
        public IdEvent(object sender, string id, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
            ID = id;
        }
        #endregion Constructors
    }
}
