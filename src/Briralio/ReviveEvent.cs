/*
 * Event naming the Prop to revive; Victim has a public setter, so listeners may replace it.
 */
using UnityEngine;

namespace Briralio
{
    public class ReviveEvent : GameEvent
    {
        public Prop Victim { get; set; }

        public ReviveEvent(object sender, Prop victim, float dispatchDelay = 0) : base(sender, dispatchDelay)
        {
            Victim = victim;
        }
    }
}
