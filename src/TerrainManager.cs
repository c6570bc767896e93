/*
 * Builds and recycles the road of terrain chunks. It keeps one single-item pool per body and end
 * prefab and picks a list of body pools from the player cohort. A round-robin walk over that list
 * places each new chunk at the forward end of the last one. Endless modes drop the oldest chunk
 * once TerrainsDisplayed is reached; the level-based mode places a fixed count of body chunks,
 * then the level's end chunk, then nothing more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TerrainManager : MonoSingleton<TerrainManager>
{
    public List<TerrainLevel> TerrainPrefabs = new List<TerrainLevel>();
    public int TerrainsDisplayed;
    public List<TerrainLevel> CurrentTerrains = new List<TerrainLevel>();
    int _currentTerrainType = 0;
    List<Pooling<TerrainLevel>> TerrainPools;
    List<Pooling<TerrainLevel>> CurrentLevelTerrainPools;

    int _currentTerrain;

    [SerializeField]
    private List<StartingTerrain> StartingPrefabs = new List<StartingTerrain>();

    public List<TerrainLevel> EndPrefabs = new List<TerrainLevel>();
    List<Pooling<TerrainLevel>> EndingTerrain;
    
    public Color ObstacleColor;
    
    public const float WORLD_SIZE_MULTIPLIER = 0.5f;
    public const int MAX_SCALE_DIFFERENCE = 70;

    void OnEnable()
    {
        // Pools are created here before SetGame, since the pool lists and every later lookup
        // depend on them.
        TerrainPools = new List<Pooling<TerrainLevel>>(TerrainPrefabs.Count);
        EndingTerrain = new List<Pooling<TerrainLevel>>(EndPrefabs.Count);
        for (int i = 0; i < TerrainPrefabs.Count; i++)
        {
            var pool = new Pooling<TerrainLevel>(); 
            TerrainPools.Add(pool);
            pool.AddToPool(1, TerrainPrefabs[i]);
        }

        for (int i = 0; i < EndPrefabs.Count; i++)
        {
            var pool = new Pooling<TerrainLevel>(); 
            EndingTerrain.Add(pool);
            pool.AddToPool(1, EndPrefabs[i]);
        }
        SetGame();
        
        Events.Instance.AddListener<OnTerrainRemoveEvent>(HandleOnTerrainRemove);
        Events.Instance.AddListener<OnLevelFinishEvent>(HandleOnLevelFinish);
        Events.Instance.AddListener<OnResetGameEvent>(HandleOnResetGame);
    }

    private void OnDisable()
    {
        Events.Instance.RemoveListener<OnTerrainRemoveEvent>(HandleOnTerrainRemove);
        Events.Instance.RemoveListener<OnLevelFinishEvent>(HandleOnLevelFinish);
        Events.Instance.RemoveListener<OnResetGameEvent>(HandleOnResetGame);
    }

    void Start()
    {
        // Calling SetGame again only adds chunks while the list is below its target, since its
        // loops start at the current count.
        SetGame();
    }

    private void HandleOnResetGame(OnResetGameEvent e)
    {
        _currentTerrain = 0;
        _currentTerrainType = 0;
        for (int i = 0; i < CurrentTerrains.Count; i++)
        {
            // Each chunk is reset before going back to its pool. The counters and list then start
            // over, so SetGame lays the road from this object's own position.
            CurrentTerrains[i].Reset();
            CurrentTerrains[i].Remove();
        }
        CurrentTerrains.Clear();
        SetGame();
    }

    private void HandleOnLevelFinish(OnLevelFinishEvent e)
    {
    }

    void SetGame() {
        RefreshCurrentLevelPools();
        Debug.Log("StartGame");
        Debug.Log("CurrentTerrains.Count : " + CurrentTerrains.Count);
        Debug.Log("TerrainsDisplayed : " + TerrainsDisplayed);
        if (VoodooSauce.GetPlayerCohort() != "LevelBased")
        {
            for (int i = CurrentTerrains.Count; i < TerrainsDisplayed; i++) {
                AddTerrain();
            }
        }
        else
        {
            // The level-based loop uses <= and so adds one more chunk than the endless modes: with
            // TerrainsDisplayed 5 and an empty list, it makes six calls instead of five.
            for (int i = CurrentTerrains.Count; i <= TerrainsDisplayed; i++) {
                AddTerrain();
            }
        }
    }

    private void HandleOnTerrainRemove(OnTerrainRemoveEvent e)
    {
        // Level-based roads are laid out by SetGame and do not grow as the player moves.
        if (VoodooSauce.GetPlayerCohort() != "LevelBased")
        {
            AddTerrain();
        }
    }

    private void RefreshStartingZone()
    {
        if (VoodooSauce.GetPlayerCohort() == "LevelBased")
        {
            for (int i = 0; i < StartingPrefabs.Count; i++)
            {
                StartingPrefabs[i].gameObject.SetActive(StartingPrefabs[i].TerrainType == LevelManager.Instance.LevelType);
            }
        }
    }

    private void RefreshCurrentLevelPools() {
        if (VoodooSauce.GetPlayerCohort() == "RandomLevels")
        {
            RefreshStartingZone();
            CurrentLevelTerrainPools = new List<Pooling<TerrainLevel>>(TerrainPools.Count);
            ETerrainType[] types = {ETerrainType.Medieval, ETerrainType.Western, ETerrainType.Modern, ETerrainType.SF};
            for (int i = 0; i < types.Length; i++)
            {
                // Random-levels order: the body pools of each type in turn, shuffled within the
                // type, followed by the mixed pools unshuffled.
                var pools = TerrainPools.FindAll(x => x.Base.Category == ETerrainCategory.Body && x.Base.Type == types[i]);
                pools.Shuffle();
                CurrentLevelTerrainPools.AddRange(pools);
            }
            CurrentLevelTerrainPools.AddRange(TerrainPools.FindAll(x => x.Base.Category == ETerrainCategory.Body && x.Base.Type == ETerrainType.Mix));
        }
        else if (VoodooSauce.GetPlayerCohort() == "LevelBased")
        {
            RefreshStartingZone();
            CurrentLevelTerrainPools = TerrainPools.FindAll(x => x.Base.Type == LevelManager.Instance.LevelType && x.Base.Category == ETerrainCategory.Body);
        }
        else
        {
            CurrentLevelTerrainPools = TerrainPools.FindAll(x => x.Base.Category == ETerrainCategory.Body);
        }
    }

    public bool IsOldestLevel(TerrainLevel terrainLevel) {
        return terrainLevel.Equals(CurrentTerrains[0]);
    }

    public void AddTerrain()
    {
        if (VoodooSauce.GetPlayerCohort() != "LevelBased")
        {
            // Endless modes keep at most TerrainsDisplayed chunks by returning the oldest to its
            // pool first.
            if (CurrentTerrains.Count >= TerrainsDisplayed)
            {
                CurrentTerrains[0].Remove();
                CurrentTerrains.RemoveAt(0);
            }
        }
        
        TerrainLevel newTerrain = null;
        GetNextPosAndRot(out Vector3 pos, out Quaternion rot);

        if (VoodooSauce.GetPlayerCohort() == "LevelBased")
        {
            var terrainCount = LevelManager.Instance.TerrainCount;
            // With TerrainCount 5, calls 0 to 4 take body chunks, call 5 takes the end chunk and
            // later calls add nothing.
            if (_currentTerrain == terrainCount)
            {
                newTerrain = GetTerrainEnd().Use(pos, rot);
            }
            else if(_currentTerrain < terrainCount)
            {
                newTerrain = CurrentLevelTerrainPools[_currentTerrainType].Use(pos, rot);
            }
            else
            {
                return;
            }
        }
        else
        {
            newTerrain = CurrentLevelTerrainPools[_currentTerrainType].Use(pos, rot);
        }

        // The running count becomes the chunk's index, which drives its scale, its objects' HP and
        // its place in distance sums.
        newTerrain.TerrainIndex = _currentTerrain;
        if (newTerrain.Category == ETerrainCategory.End)
        {
            newTerrain.TerrainPool = GetTerrainEnd();
        }
        else
        {
            newTerrain.TerrainPool = CurrentLevelTerrainPools[_currentTerrainType];
        }
        CurrentTerrains.Add(newTerrain);
        _currentTerrainType++;
        // The pool cursor wraps around, so with three pools the chunks come from pools 0, 1, 2, 0,
        // 1 and so on.
        if (_currentTerrainType >= CurrentLevelTerrainPools.Count)
        {
            _currentTerrainType = 0;
        }
        _currentTerrain++;
    }

    private void GetNextPosAndRot(out Vector3 pos, out Quaternion rot)
    {
        if (CurrentTerrains.Count > 0)
        {
            var terrain = CurrentTerrains[CurrentTerrains.Count-1];
            // Each chunk is Size times its scale long: Size 40 at index 2 with scale 2 puts the
            // next one 80 units along the last chunk's forward axis.
            float distanceNext = terrain.Size*GetTerrainScale(terrain.TerrainIndex);
            pos = terrain.transform.position + terrain.transform.forward*distanceNext;
            rot = terrain.transform.rotation;
        }
        else
        {
            pos = transform.position;
            rot = transform.rotation;
        }
    }

    public float GetDistanceFromTerrain(int terrainNumber) {
        if (terrainNumber < 0) return 0;
        Debug.Log("CurrentTerrains.Count : " + CurrentTerrains.Count);
        // Sums the scaled sizes of chunks 0 to terrainNumber, taking each size from the current
        // list by position modulo its count, so the list must not be empty. Terrain 1 gives
        // size[1]*scale(1) + size[0]*scale(0).
        int terrainIndex = terrainNumber % CurrentTerrains.Count;
        return CurrentTerrains[terrainIndex].Size * GetTerrainScale(terrainNumber) + GetDistanceFromTerrain(terrainNumber-1);
    }

    public float GetCurrentTerrainScale()
    {
        return GetTerrainScale(_currentTerrain);
    }

    public static float GetTerrainScale(int terrainIndex)
    {
        float worldSizeMultiplier = 1;
        // Scale is 1 plus half the index, unless the player's size exceeds the index by more than
        // 70; then the base becomes size/70. Size 140 at index 10 gives 2 + 5 = 7.
        if (PlayerStats.Instance.GetCurrentSize() > terrainIndex + MAX_SCALE_DIFFERENCE)
        {
            worldSizeMultiplier = PlayerStats.Instance.GetCurrentSize() / MAX_SCALE_DIFFERENCE;
        }
        float distanceScale = worldSizeMultiplier + WORLD_SIZE_MULTIPLIER*terrainIndex;
        return distanceScale;
    }

    private Pooling<TerrainLevel> GetTerrainEnd()
    {
        // Returns null when the current level type has no end prefab.
        return  EndingTerrain.Find(x => x.Base.Type == LevelManager.Instance.LevelType && x.Base.Category == ETerrainCategory.End);
    }
}
