/*
 * Base for every event on the bus. It stores the sender, a dispatch delay and a unique EventID,
 * and computes DispatchTime as creation time plus delay once UpdateTime is called. CompareTo
 * orders events by DispatchTime and breaks ties with the smaller EventID, which gives the queue a
 * consistent ordering.
 */
using System;
using System.Threading;
using UnityEngine;


namespace Briralio
{
    [Serializable]
    public abstract class GameEvent : IEvent, IResetable, IComparable<GameEvent>
    {
        /// <summary>can be changed; the total dispatch time is the sum of dispatch time and the cretion time</summary>
        [SerializeField]
        private float dispatchDelay;


        /// <summary>
        /// Shared by all subclasses; Interlocked.Increment makes IDs distinct even when events are
        /// built concurrently, and the first ID is 1.
        /// </summary>
        private static int counter = 0; // default assignment to 0 isn't necessary
        protected float creationTime;


        public string m_Name => m_Type.ToString();
        public Type m_Type => GetType();
        public object Sender { get; protected set; }
        public int EventID { get; private set; } // can be an ulong, if needed
        /// <summary>
        /// Stays 0 until UpdateTime runs, which EventManager does when it queues the event.
        /// </summary>
        public float DispatchTime { get; protected set; }


        #region Constructors
        protected GameEvent()
        {
            // An ID is assigned here at construction and again when the event is queued, so the
            // queue-time ID decides ties.
            IterateQueueID();
        }
        protected GameEvent(object sender, float dispatchDelay = 0f)
            : this()
        {
            Sender = sender;
            this.dispatchDelay = dispatchDelay;
        }
        #endregion Constructors

        #region External Methods
        public event EventHandler OnTrigger;
        public void Reset()
        {
        }
        public void Triggered()
        {
            EventHandlerExtensions.Fire(OnTrigger, this, EventArgs.Empty);
        }
        public void UpdateSender(object newSender)
        {
            Sender = newSender;
        }
        public void UpdateDispatchDelay(float newDelay)
        {
            dispatchDelay = newDelay;
            // Recomputes from the stored creation time: created at 10.0 with a delay of 0.5 gives
            // 10.5, and changing the delay to 2 gives 12.0.
            UpdateTime(creationTime); // so DispatchTime can update appropriately
        }
        public void UpdateTime(float time)
        {
            creationTime = time;
            DispatchTime = creationTime + dispatchDelay; // only the updating should set the DispatchTime variable
        }
        public void IterateQueueID()
        {
            EventID = GetUniqueID();
        }

        public int CompareTo(IEvent other)
        {
            // A null other returns -1, placing this event before it.
            if (other == null) { return -1; }


            int value = DispatchTime.CompareTo(other.DispatchTime);
            // When dispatch times are equal it falls back to EventID, so the event with the lower
            // number ranks first.
            if(value == 0) { value = EventID.CompareTo(other.EventID); }

            return value;
        }
        public int CompareTo(GameEvent other)
        {
            if (other == null) { return -1; }


            int value = DispatchTime.CompareTo(other.DispatchTime);
            if(value == 0) { value = EventID.CompareTo(other.EventID); }

            return value;
        }


        private static int GetUniqueID()
        {
            return Interlocked.Increment(ref counter);
        }
        #endregion External Methods
    }
}
