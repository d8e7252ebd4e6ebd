/*
 * Three stage lifecycle signals, for stage completion, stage manager start and stage readiness.
 * Each carries only its sender and an optional dispatch delay passed to GameEvent.
 */
using UnityEngine;

namespace Briralio
{
    public class StageCompleteEvent : GameEvent
    {
        public StageCompleteEvent(object sender, float dispatchDelay = 0) : base(sender, dispatchDelay) { }
    }

    public class StageManagerStartEvent : GameEvent
    {
        public StageManagerStartEvent(object sender, float dispatchDelay = 0) : base(sender, dispatchDelay) { }
    }

    public class StageReadyEvent : GameEvent
    {
        public StageReadyEvent(object sender, float dispatchDelay = 0) : base(sender, dispatchDelay) { }
    }
}
