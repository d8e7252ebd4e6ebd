/*
 * Event reporting as a Vector2 where a confusion effect is active; Position stays publicly
 * writable, so a listener earlier in the delegate chain can change what later ones read.
 */
using System.Collections.Generic;
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;


namespace Briralio
{
    public class ConfusionEffectActiveEvent : GameEvent
    {
        public Vector2 Position { get; set; }


        #region Constructors
        public ConfusionEffectActiveEvent(object sender,
            Vector2 position,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            Position = position;
        }
        #endregion Constructors
    }
}
