/*
 * Event naming the GameObject of the player to remove; it holds a GameObject rather than a Player,
 * and the reference can be reassigned.
 */
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using UnityEngine;


namespace Briralio
{
    public class PlayerRemoveEvent : GameEvent
    {
        public GameObject PlayerGO { get; set; }


        #region Constructors
        public PlayerRemoveEvent(object sender, GameObject player,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            PlayerGO = player;
        }
        #endregion Constructors
    }
}
