/*
 * Event carrying only its sender, requesting that an input device be unassigned.
 */
using UnityEngine;

namespace Briralio
{
    public class UnassignInputDeviceEvent : GameEvent
    {
        public UnassignInputDeviceEvent(object sender, float dispatchDelay = 0) : base(sender, dispatchDelay) { }
    }
}
