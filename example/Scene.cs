/*
 * Builds the game's scene in code and plays the engine's part for it. The constructor first ends
 * any earlier scene through StandIn.NewScene. It then builds every object under an inactive root
 * and fills in fields, profiles and prefabs, so switching the root on at the end wakes all scripts
 * at once with their data already set. Level and Prefab make inactive templates outside the root,
 * handed to TerrainManager and AddScoreDisplay. Step moves the player, makes the trigger calls
 * that physics would make and runs one frame; Die and Restart raise the game events the scripts
 * react to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part, which a Unity scene and its physics would do: builds the scene and its prefabs in
/// code (each prefab kept inactive), plays the input and makes the trigger calls.
/// </summary>
public class Scene
{
    /// <summary>
    /// Each Step moves the player Speed * DeltaTime = 30 * 0.02 = 0.6 units, so the example's
    /// 1800-unit run takes about 3000 steps.
    /// </summary>
    public const float DeltaTime = 0.02f, Speed = 30, TerrainSize = 60;
    public static readonly ETerrainType[] Eras = { ETerrainType.Medieval, ETerrainType.Western, ETerrainType.Modern, ETerrainType.SF };

    readonly DestructibleProfile[] _buildings = { Profile(5, 10, 2, EBoostType.Power), Profile(15, 30, 5, EBoostType.Power), Profile(60, 100, 10, EBoostType.Size) };
    readonly DestructibleProfile _people = Profile(1, 5, 1, EBoostType.Size);
    public readonly Material[] Materials = { Material("Stone"), Material("Wood") };
    public readonly List<StartingTerrain> Starts = new List<StartingTerrain>();
    public readonly PlayerStats Stats;
    public readonly Player Player;
    public readonly TerrainManager Terrain;
    public readonly AddScoreDisplay Scores;
    public readonly ProgressBar Progress;
    readonly Vector3 _start;

    public Scene(ETerrainType levelType = ETerrainType.Medieval)
    {
        StandIn.NewScene();
        var root = new GameObject("Scene");
        root.SetActive(false);
        Stats = Child<PlayerStats>("PlayerStats", root.transform);
        Stats.Power = 10;
        Stats.Size = 1;
        var levels = Child<LevelManager>("LevelManager", root.transform);
        levels.LevelType = levelType;
        levels.TerrainCount = 3;
        Player = Child<Player>("Player", root.transform);
        Player.gameObject.tag = "Player";
        Player.gameObject.AddComponent<BoxCollider>();
        Child<Camera>("Main Camera", Player.transform, new Vector3(0, 20, -30)).gameObject.tag = "MainCamera";
        Terrain = Child<TerrainManager>("TerrainManager", root.transform);
        Terrain.TerrainsDisplayed = 9;
        Terrain.ObstacleColor = new Color(0.5f, 0.5f, 0.5f);
        // Per era: body pieces A and B, an End piece, and a starting zone under the root at z =
        // -TerrainSize = -60. With four eras, plus Mix after the loop, that gives 9 body prefabs,
        // 4 end prefabs and 4 starts.
        foreach (var era in Eras)
        {
            Terrain.TerrainPrefabs.Add(Level(era + " A", era, ETerrainCategory.Body));
            Terrain.TerrainPrefabs.Add(Level(era + " B", era, ETerrainCategory.Body));
            Terrain.EndPrefabs.Add(Level(era + " End", era, ETerrainCategory.End));
            Starts.Add(Child<StartingTerrain>(era + " Start", root.transform, new Vector3(0, 0, -TerrainSize)));
            Starts.Last().TerrainType = era;
        }
        Terrain.TerrainPrefabs.Add(Level("Mix", ETerrainType.Mix, ETerrainCategory.Body));
        // StartingPrefabs is private and receives the Starts list itself, so it holds the start
        // zones already live under the root.
        Set(Terrain, "StartingPrefabs", Starts);
        Scores = Child<AddScoreDisplay>("Canvas", root.transform);
        var label = Prefab<WorldScore>("WorldScore", typeof(RectTransform));
        label.gameObject.AddComponent<Text>();
        Set(Scores, "_uiPrefab", label);
        Progress = Child<ProgressBar>("ProgressBar", root.transform);
        root.SetActive(true);
        _start = Player.transform.position;
    }

    /// <summary>
    /// Builds one inactive piece template. Buildings 0, 1 and 2 sit at local (x, z) = (-4, 10), (0,
    /// 25) and (4, 40), each with a trigger box, a particle system and one kinematic shard per
    /// material at heights 1 and 3. A people group sits at (2, 35), and three hidden collectibles
    /// at z 5, 25 and 45.
    /// </summary>
    TerrainLevel Level(string name, ETerrainType type, ETerrainCategory category)
    {
        var level = Prefab<TerrainLevel>(name);
        level.Size = TerrainSize;
        level.Type = type;
        level.Category = category;
        for (int i = 0; i < _buildings.Length; i++)
        {
            var building = Child<DestructibleObject>("Building " + i, level.transform, new Vector3(4 * i - 4, 0, 10 + 15 * i));
            building.Profile = _buildings[i];
            building.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            building.particles = building.gameObject.AddComponent<ParticleSystem>();
            for (int j = 0; j < Materials.Length; j++)
            {
                var shard = Child<Rigidbody>("Shard " + j, building.transform, new Vector3(0, 2 * j + 1, 0));
                shard.isKinematic = true;
                shard.gameObject.AddComponent<BoxCollider>().enabled = false;
                shard.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { Materials[j] };
            }
        }
        var people = Child<KillablePeople>("People", level.transform, new Vector3(2, 0, 35));
        people.Profile = _people;
        people.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        people.gameObject.AddComponent<Animator>();
        for (int i = 0; i < 3; i++)
        {
            Child<Collectible>("Collectible " + i, level.transform, new Vector3(0, 1, 5 + 20 * i)).gameObject.SetActive(false);
        }
        return level;
    }

    /// <summary>
    /// One frame: the player runs forward; each element of the window that it reaches and whose collider is
    /// an enabled trigger gets OnTriggerEnter with the player's collider, as the physics engine would call
    /// it; then the engine's frame runs. Returns the elements touched.
    /// </summary>
    public List<DestructibleElement> Step()
    {
        var from = Player.transform.position.z;
        Player.transform.position += Vector3.forward * (Speed * DeltaTime);
        var to = Player.transform.position.z;
        // An element counts in the single step whose (from, to] range holds its world z. With 0.6
        // per step, a building at z 10 is touched going from 9.6 to 10.2 and not again going from
        // 10.2 to 10.8. Inactive elements are skipped, as GetComponentsInChildren is called
        // without includeInactive.
        var touched = Terrain.CurrentTerrains.SelectMany(l => l.GetComponentsInChildren<DestructibleElement>())
            .Where(e => e.transform.position.z > from && e.transform.position.z <= to)
            .Where(e => e.GetComponent<Collider>().enabled && e.GetComponent<Collider>().isTrigger).ToList();
        var collider = Player.GetComponent<Collider>();
        foreach (var element in touched)
        {
            if (element is DestructibleObject building) building.OnTriggerEnter(collider);
            else ((KillablePeople)element).OnTriggerEnter(collider);
        }
        // The frame runs after the trigger calls. A coroutine started by one of them that yields
        // null resumes within this same Step, because RunFrame raises frameCount before it checks
        // coroutines.
        StandIn.RunFrame(DeltaTime);
        return touched;
    }

    /// <summary>The scene's end of a run.</summary>
    public void Die() => Events.Instance.Raise(new OnPlayerDeathEvent());

    /// <summary>The scene's restart: the player goes back to the start and the game is reset.</summary>
    public void Restart()
    {
        Player.transform.position = _start;
        Events.Instance.Raise(new OnResetGameEvent());
    }

    static T Prefab<T>(string name, params Type[] components) where T : Component
    {
        var gameObject = new GameObject(name, components);
        gameObject.SetActive(false);
        return gameObject.AddComponent<T>();
    }

    static T Child<T>(string name, Transform parent, Vector3 position = default) where T : Component
    {
        var gameObject = new GameObject(name);
        // Parent first, then AddComponent: under the still-inactive root the script is added
        // without Awake or OnEnable, which wait until the constructor switches the root on.
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.localPosition = position;
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Each profile object is shared by every element of its kind in all pieces. Instantiate keeps
    /// references to objects outside the copied hierarchy, so copies share it too.
    /// </summary>
    static DestructibleProfile Profile(int hp, double score, float boost, EBoostType type)
    {
        var profile = ScriptableObject.CreateInstance<DestructibleProfile>();
        (profile.HP, profile.Score, profile.BoostModifier, profile.BoostType) = (hp, score, boost, type);
        return profile;
    }

    static Material Material(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>Sets a private [SerializeField], as the scene's saved values would.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
