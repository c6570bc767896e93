/// <summary>
/// Era of a piece; Scene builds the first four fully, Mix as one body piece.
/// </summary>
public enum ETerrainType
{
    Medieval,
    Western,
    Modern,
    SF,
    Mix
}
