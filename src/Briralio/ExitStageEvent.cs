/*
 * Event naming the Prop that leaves the stage; Victim stays publicly writable after construction.
 */
namespace Briralio
{
    public class ExitStageEvent : GameEvent
    {
        public Prop Victim { get; set; }


        #region Constructors
        public ExitStageEvent(object sender, Prop victim, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
            Victim = victim;
        }
        #endregion Constructors
    }
}
