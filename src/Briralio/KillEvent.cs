/*
 * Event naming killer, victim and KillType; the two entities can be reassigned later, while the
 * kill type is fixed at construction.
 */
namespace Briralio
{
    public class KillEvent : GameEvent
    {
        public Entity Victim { get; set; }
        public Entity Killer { get; set; }
        public KillType m_KillType { get; private set; }


        #region Constructors
        public KillEvent(object sender, Entity killer, Entity victim, KillType type,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            Killer = killer;
            Victim = victim;

            m_KillType = type;
        }
        #endregion
    }
}
