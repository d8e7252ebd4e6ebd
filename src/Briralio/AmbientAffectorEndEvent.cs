/*
 * Event with no payload: its type alone marks the end, and its optional delay applies only when it
 * goes through EventManager's queue.
 */
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using UnityEngine;


namespace Briralio
{
    public class AmbientAffectorEndEvent : GameEvent
    {
        #region Constructors
        public AmbientAffectorEndEvent(object sender, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
        }
        #endregion Constructors
    }
}
