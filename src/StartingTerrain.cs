/*
 * Marks a starting zone with the terrain type it belongs to.
 */
using UnityEngine;

public class StartingTerrain : MonoBehaviour
{
    public ETerrainType TerrainType;
}
