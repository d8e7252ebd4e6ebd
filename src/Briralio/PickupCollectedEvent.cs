/*
 * Event for a collected pickup and the Vector2 position where it was collected.
 */
using UnityEngine;


namespace Briralio
{
    public class PickupCollectedEvent : GameEvent
    {
        public Pickup CollectedPickup { get; set; }
        public Vector2 Position { get; private set; }


        #region Constructors
        public PickupCollectedEvent(Pickup sender, Vector2 position, float dispatchDelay=0.0f
            )
            : base(sender, dispatchDelay)
        {
            // The sender is always the Pickup itself, stored a second time as CollectedPickup.
            CollectedPickup = sender;
            Position = position;
        }
        #endregion Constructors
    }
}
