/// <summary>
/// Declares only Reset, taking no arguments and returning nothing.
/// </summary>
public interface IPoolable
{
    void Reset();
}
