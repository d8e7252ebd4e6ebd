/*
 * Event carrying only its sender, requesting a save, optionally delayed.
 */
using UnityEngine;

namespace Briralio
{
    public class SaveGameEvent : GameEvent
    {
        public SaveGameEvent(object sender, float dispatchDelay = 0) : base(sender, dispatchDelay) { }
    }
}
