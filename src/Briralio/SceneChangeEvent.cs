/*
 * Two events that bracket a scene change. The begin event names its target by SceneID, while the
 * end event carries a plain integer scene index, so listeners deal with two identifier forms.
 */
using UnityEngine;

namespace Briralio
{
    public class SceneChangeBeginEvent : GameEvent
    {
        public SceneID TargetSceneID { get; private set; }

        public SceneChangeBeginEvent(object sender, SceneID id, float dispatchDelay = 0) : base(sender, dispatchDelay)
        {
            TargetSceneID = id;
        }
    }

    public class SceneChangeEndEvent : GameEvent
    {
        public int TargetSceneIndex { get; private set; }

        public SceneChangeEndEvent(object sender, int sceneIndex, float dispatchDelay = 0) : base(sender, dispatchDelay)
        {
            TargetSceneIndex = sceneIndex;
        }
    }
}
