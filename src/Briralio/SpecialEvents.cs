/*
 * Two events that bracket a special. The begin event targets an Actor through TargetedEvent and
 * carries an integer Power, while the end event carries only its sender.
 */
using UnityEngine;

namespace Briralio
{
    public class SpecialBeginEvent : TargetedEvent<Actor>
    {
        public int Power { get; private set; }

        public SpecialBeginEvent(object sender, Actor target, int power, float dispatchDelay = 0) : base(sender, target, dispatchDelay)
        {
            Power = power;
        }
    }

    public class SpecialEndEvent : GameEvent
    {
        public SpecialEndEvent(object sender, float dispatchDelay = 0) : base(sender, dispatchDelay) { }
    }
}
