/// <summary>
/// Boost kind stored on each DestructibleProfile beside its BoostModifier.
/// </summary>
public enum EBoostType
{
    Power,
    Size
}
