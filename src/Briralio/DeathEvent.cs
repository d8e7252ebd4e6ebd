/*
 * Event naming the Prop that died; anyone holding the event can reassign Victim.
 */
namespace Briralio
{
    public class DeathEvent : GameEvent
    {
        public Prop Victim { get; set; }


        #region Constructors
        public DeathEvent(object sender, Prop victim, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
            Victim = victim;
        }
        #endregion Constructors
    }
}
