/// <summary>
/// Declares one parameterless FireEvent method, with no result, that implementers must provide.
/// </summary>
public interface IEventRelayer
{
    void FireEvent();
}
