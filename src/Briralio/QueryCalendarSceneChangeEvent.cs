/*
 * Event requesting a change to TargetSceneID with its own SceneQueryDelay, which is separate from
 * the dispatch delay the event queue uses.
 */
namespace Briralio
{
    public class QueryCalendarSceneChangeEvent : GameEvent
    {
        public SceneID TargetSceneID { get; private set; }
        public float SceneQueryDelay { get; private set; }


        #region Constructors
        public QueryCalendarSceneChangeEvent(object sender, SceneID id, float sceneQueryDelay,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            TargetSceneID = id;
            SceneQueryDelay = sceneQueryDelay;
        }
        #endregion Constructors
    }
}
