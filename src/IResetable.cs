/// <summary>
/// Declares a single Reset method that takes no arguments and returns nothing.
/// </summary>
public interface IResetable
{
    void Reset();
}
