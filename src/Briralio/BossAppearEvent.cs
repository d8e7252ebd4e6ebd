/*
 * Event pairing a boss Actor with ShouldAppear, so one type covers both showing and hiding; both
 * values are fixed at construction because their setters are private.
 */
using System.Collections.Generic;
using IEnumerator = System.Collections.IEnumerator;


namespace Briralio
{
    public class BossAppearEvent : GameEvent
    {
        public Actor Boss { get; private set; }
        public bool ShouldAppear { get; private set; }


        #region Constructors
        public BossAppearEvent(object sender, Actor boss, bool appear,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            Boss = boss;
            ShouldAppear = appear;
        }
        #endregion Constructors
    }
}
