/*
 * Event naming the BattleArea that is beginning; Area has a public setter, so a listener can swap
 * the area before later listeners in the chain read it.
 */
using System.Collections.Generic;
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;


namespace Briralio
{
    public class BattleAreaBeginEvent : GameEvent
    {
        public BattleArea Area { get; set; }


        #region Constructors
        public BattleAreaBeginEvent(object sender, BattleArea area, float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            Area = area;
        }
        #endregion Constructors
    }
}
