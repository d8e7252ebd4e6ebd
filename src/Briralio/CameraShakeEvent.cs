/*
 * Event bundling a shake request: origin Source, Magnitude, Duration and whether to rumble as
 * well. All four are set once in the constructor and are read-only afterwards, so code outside the
 * class cannot change a queued request before it dispatches.
 */
using UnityEngine;


namespace Briralio
{
    public class CameraShakeEvent : GameEvent
    {
        public Vector2 Source { get; private set; }
        public float Magnitude { get; private set; }
        public float Duration { get; private set; }
        public bool ShouldRumble { get; private set; }


        #region Constructors
        public CameraShakeEvent(object sender, Vector2 source, float magnitude, float duration, bool shouldRumble,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            Source = source;
            Magnitude = magnitude;
            Duration = duration;
            ShouldRumble = shouldRumble;
        }
        #endregion Constructors
    }
}
