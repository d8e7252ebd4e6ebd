/*
 * Event reporting a Vector2 Position; the value is set at construction but stays publicly writable
 * for anyone holding the event.
 */
using System.Collections.Generic;
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;


namespace Briralio
{
    public class GroundPoundEvent : GameEvent
    {
        public Vector2 Position { get; set; }


        #region Constructors
        public GroundPoundEvent(object sender,
            Vector2 position,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            Position = position;
        }
        #endregion Constructors
    }
}
