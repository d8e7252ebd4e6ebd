/*
 * Event carrying a Color for listeners of this type; when queued through EventManager, it fires
 * only after its optional dispatch delay.
 */
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using UnityEngine;


namespace Briralio
{
    public class AmbientAffectorBeginEvent : GameEvent
    {
        public Color m_Color { get; set; }


        #region Constructors
        public AmbientAffectorBeginEvent(object sender, Color color, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
            m_Color = color;
        }
        #endregion Constructors
    }
}
