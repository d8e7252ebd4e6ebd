/*
 * Event carrying only its sender, signalling a resume, optionally delayed.
 */
using UnityEngine;

namespace Briralio
{
    public class ResumeEvent : GameEvent
    {
        public ResumeEvent(object sender, float dispatchDelay = 0) : base(sender, dispatchDelay) { }
    }
}
