/*
 * Event reporting a world Position as a Vector2; when queued with a delay, listeners receive it
 * that many unscaled seconds after queueing.
 */
using System.Collections.Generic;
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;


namespace Briralio
{
    public class BoomEvent : GameEvent
    {
        public Vector2 Position { get; set; }


        #region Constructors
        public BoomEvent(object sender,
            Vector2 position,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            Position = position;
        }
        #endregion Constructors
    }
}
