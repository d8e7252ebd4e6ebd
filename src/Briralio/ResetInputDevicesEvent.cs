/*
 * Event carrying only its sender, signalling an input device reset.
 */
using UnityEngine;

namespace Briralio
{
    public class ResetInputDevicesEvent : GameEvent
    {
        public ResetInputDevicesEvent(object sender, float dispatchDelay = 0) : base(sender, dispatchDelay) { }
    }
}
