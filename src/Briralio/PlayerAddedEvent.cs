/*
 * Event pairing an integer ID with the Player added under it; both are fixed at construction
 * because their setters are private.
 */
using System.Collections.Generic;
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;


namespace Briralio
{
    public class PlayerAddedEvent : GameEvent
    {
        public Player m_Player { get; private set; }
        public int m_ID { get; private set; }


        #region Constructors
        public PlayerAddedEvent(object sender, int id, Player player,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            m_Player = player;
            m_ID = id;
        }
        #endregion Constructors
    }
}
