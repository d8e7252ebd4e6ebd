/*
 * Event carrying the Selectable to expunge; that reference is fixed at construction, and a queued
 * event reaches listeners after its dispatch delay.
 */
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using UnityEngine;


namespace Briralio
{
    public class ExpungeSelectableEvent : GameEvent
    {
        public Selectable m_Selectable { get; private set; }
        #region Constructors
        public ExpungeSelectableEvent(object sender, Selectable selectable,
            float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
            m_Selectable = selectable;
        }
        #endregion Constructors
    }
}
