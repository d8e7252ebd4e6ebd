/*
 * Event asking for a change to TargetSceneID; it carries no delay beyond the queue's own dispatch
 * delay.
 */
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using UnityEngine;


namespace Briralio
{
    public class QuerySceneChangeEvent : GameEvent
    {
        public SceneID TargetSceneID { get; private set; }


        #region Constructors
        public QuerySceneChangeEvent(object sender, SceneID id,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            TargetSceneID = id;
        }
        #endregion Constructors
    }
}
