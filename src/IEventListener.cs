/// <summary>
/// Listeners accept either any IEvent or a typed T event, each returning a bool.
/// </summary>
public interface IEventListener
{
    bool HandleEvent(IEvent e);
}

public interface IEventListener<T> : IEventListener where T : IEvent
{
    bool HandleEvent(T e);
}
