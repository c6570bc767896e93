/*
 * MonoSingleton holding level era and terrain count, which Scene sets; declares the finish event.
 */
using UnityEngine;

public class OnLevelFinishEvent : GameEvent
{
}

public class LevelManager : MonoSingleton<LevelManager>
{
    public ETerrainType LevelType;
    public int TerrainCount;
}
