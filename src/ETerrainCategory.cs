/// <summary>
/// Marks a terrain piece as a body piece or an end piece.
/// </summary>
public enum ETerrainCategory
{
    Body,
    End
}
