/*
 * Event describing one hit: the Entity struck, the damage, the successive-hit count and a Vector2
 * position.
 */
using UnityEngine;


namespace Briralio
{
    public class HitEvent : GameEvent
    {
        public Entity HitEntity { get; private set; }
        public int Damage { get; private set; }
        public int ComboCount { get; private set; }
        public Vector2 Position { get; private set; }


        #region Constructors
        public HitEvent(object sender, DamageInfo info, Vector2 position, float dispatchDelay=0.0f)
            : base(sender, dispatchDelay)
        {
            // Values are read out of info when the event is built, so later assignments to info's
            // fields do not reach it.
            HitEntity = info.hit;
            Damage = info.damage;
            ComboCount = info.successiveHitCount;
            Position = position;
        }
        #endregion Constructors
    }
}
