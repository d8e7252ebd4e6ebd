/*
 * Generic GameEvent that adds a settable Target of type T, for events aimed at a single object.
 */
using UnityEngine;

namespace Briralio
{
    public class TargetedEvent<T> : GameEvent
    {
        public T Target { get; set; }

        public TargetedEvent(object sender, T target, float dispatchDelay = 0) : base(sender, dispatchDelay)
        {
            Target = target;
        }
    }
}
