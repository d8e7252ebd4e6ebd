/*
 * Carries nothing but the sender; listeners registered for this type react simply to its being
 * raised or dequeued.
 */
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using UnityEngine;


namespace Briralio
{
    public class AssignInputDeviceEvent : GameEvent
    {
        #region Constructors
        public AssignInputDeviceEvent(object sender, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
        }
        #endregion Constructors
    }
}
