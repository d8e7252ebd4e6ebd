using System;

/// <summary>
/// Events are ordered through IComparable, so a queue of them can be sorted, for example by
/// dispatch time or queue ID.
/// </summary>
public interface IEvent : IComparable<IEvent>
{
    string m_Name { get; }
    int EventID { get; }
    Type m_Type { get; }
    object Sender { get; }
    float DispatchTime {get;}

    /// <summary>
    /// Called once per broadcast when queued, to set unique IDs.
    /// </summary>
    void IterateQueueID();

    /// <summary>
    /// Called every frame to update the dispatch time.
    /// </summary>
    /// <param name="t">Game time at the time of scheduling (not dispatch).</param>
    void UpdateTime(float t);

    /// <summary>
    /// Event triggered, used for logging.
    /// </summary>
    void Triggered();

}
