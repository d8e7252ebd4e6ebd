/*
 * Event about a BattleArea; because Area is publicly writable, a listener can write an area into
 * it for the raiser to read once the synchronous raise returns.
 */
using System.Collections.Generic;
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;


namespace Briralio
{
    public class BattleAreaQueryEvent : GameEvent
    {
        public BattleArea Area { get; set; }


        #region Constructors
        public BattleAreaQueryEvent(object sender, BattleArea area, float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            Area = area;
        }
        #endregion Constructors
    }
}
