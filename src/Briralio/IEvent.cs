using System;
using UnityEngine;


namespace Briralio
{
    // should be readable format for an editor to show
    ///<summary>Using IEvent since other references may want the event for something but IEvent is not the intended type.
    ///<br></br>The IComparable type is also used for the event delegation.
    ///<para>See PriorityQueue to see more comparison usage.</para></summary> 
    public interface IEvent : System.IComparable<IEvent>
    {
        /// <summary>
        /// The name is derived from the runtime type, and that type is also the key for dispatching
        /// queued events.
        /// </summary>
        string m_Name { get; }
        Type m_Type { get; }
        object Sender { get; }
        int EventID { get; }
        /// <summary>
        /// Queued events are dispatched once unscaled time reaches this value.
        /// </summary>
        float DispatchTime { get; }


        #region External Methods
        void Triggered();
        void UpdateTime(float time);
        void IterateQueueID();
        #endregion External Methods
    }
}
