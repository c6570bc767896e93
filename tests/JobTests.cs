/*
 * Drives the example scene headlessly, one test per job. Start sets the COHORT variable and builds
 * a Scene, RunTo steps the scene until the player reaches a z, and Wait advances engine frames on
 * their own. Building and Labels pull components out of a piece or the score canvas for the
 * assertions. Each constructor clears saved prefs and reseeds the random generator, so the chosen
 * pieces and collectibles repeat from run to run.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scenes share the engine's static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test for each job of shared/gaps.md, through the scene that the example builds.</summary>
public class JobTests
{
    public JobTests()
    {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
    }

    internal static Scene Start(string cohort = null, ETerrainType levelType = ETerrainType.Medieval)
    {
        // The variable is set before the Scene is built, and null removes it, so a test without a
        // cohort never inherits one from an earlier test.
        Environment.SetEnvironmentVariable("COHORT", cohort);
        return new Scene(levelType);
    }

    internal static void RunTo(Scene scene, float z)
    {
        while (scene.Player.transform.position.z < z) scene.Step();
    }

    internal static void Wait(float seconds)
    {
        // Runs whole frames until the summed time reaches the given seconds, so a fraction of a
        // frame rounds up to a full one.
        for (float t = 0; t < seconds; t += Scene.DeltaTime) StandIn.RunFrame(Scene.DeltaTime);
    }

    /// <summary>
    /// Inactive children are included, so an object keeps its index after it is broken and
    /// disabled.
    /// </summary>
    internal static DestructibleObject Building(TerrainLevel level, int index) => level.GetComponentsInChildren<DestructibleObject>(true)[index];

    /// <summary>
    /// Only active labels are found, so a label returned to its pool drops out of the result.
    /// </summary>
    internal static WorldScore[] Labels(Scene scene) => scene.Scores.GetComponentsInChildren<WorldScore>();

    [Fact]
    public void TheWindowPlacesPiecesRoundRobinAndRecyclesTheOldestOnceFarBehind()
    {
        var scene = Start();
        var window = scene.Terrain.CurrentTerrains;
        Assert.Equal(scene.Terrain.TerrainPrefabs.Select(p => p.gameObject.name + "(Clone)"), window.Select(l => l.gameObject.name));
        // The gaps grow by 30 (60, 90, 120 … 270), so the next piece after 1320 goes at 1320 + 300
        // = 1620.
        Assert.Equal(new float[] { 0, 60, 150, 270, 420, 600, 810, 1050, 1320 }, window.Select(l => l.transform.position.z));
        var oldest = window[0];
        // The oldest piece survives at z 119 and is recycled by z 121; it moves to the end as
        // index 9.
        RunTo(scene, 119);
        Assert.Same(oldest, window[0]);
        RunTo(scene, 121);
        Assert.Equal(Enumerable.Range(1, 9), window.Select(l => l.TerrainIndex));
        Assert.Same(oldest, window.Last());
        Assert.Equal(1620, window.Last().transform.position.z);
    }

    [Fact]
    public void RandomLevelsShufflesInsideEachEraAndKeepsTheErasInOrder()
    {
        var firstPieces = Enumerable.Range(0, 8).Select(seed =>
        {
            UnityEngine.Random.InitState(seed);
            var window = Start("RandomLevels").Terrain.CurrentTerrains;
            // Each era in Scene.Eras gives two pieces in order, followed by one Mix piece.
            Assert.Equal(Scene.Eras.SelectMany(e => new[] { e, e }).Append(ETerrainType.Mix), window.Select(l => l.Type));
            return window[0].gameObject.name;
        }).ToList();
        // Over seeds 0 to 7 both Medieval pieces appear first, which shows the order is shuffled
        // within an era.
        Assert.Contains("Medieval A(Clone)", firstPieces);
        Assert.Contains("Medieval B(Clone)", firstPieces);
    }

    [Fact]
    public void LevelBasedShowsItsTypeThenItsEndAndNothingAfter()
    {
        var scene = Start("LevelBased", ETerrainType.Western);
        // Only the Western start is active.
        Assert.Equal(new[] { "Western Start" }, scene.Starts.Where(s => s.gameObject.activeSelf).Select(s => s.gameObject.name));
        var window = scene.Terrain.CurrentTerrains;
        var expected = new[] { ETerrainCategory.Body, ETerrainCategory.Body, ETerrainCategory.Body, ETerrainCategory.End };
        Assert.Equal(expected.Select(c => (ETerrainType.Western, c)), window.Select(l => (l.Type, l.Category)));
        var first = window[0];
        // After the player reaches z 600, the window still holds the same four pieces and the
        // first stays active, so nothing is recycled or added.
        RunTo(scene, 600);
        Assert.Equal(4, window.Count);
        Assert.True(first.gameObject.activeSelf);
    }

    [Fact]
    public void PiecesGrowWithTheirIndexOnceSettledAndSoDoesHP()
    {
        var window = Start().Terrain.CurrentTerrains;
        // Right after the start, piece 4 still has scale 1; after 0.2 s piece i has scale 1 +
        // 0.5·i, so piece 4 is at 3.
        Assert.Equal(1, window[4].transform.localScale.x);
        Wait(0.2f);
        Assert.Equal(Enumerable.Range(0, 9).Select(i => 1 + 0.5f * i), window.Select(l => l.transform.localScale.x));
        Assert.Equal(15, Building(window[4], 0).HP);
    }

    [Fact]
    public void AStrongEnoughPlayerBreaksAnObjectAndAWeakerOneFindsItSolid()
    {
        var scene = Start();
        var piece = scene.Terrain.CurrentTerrains[0];
        var (strong, weak) = (Building(piece, 0), Building(piece, 1));
        // By z 11 the first building is broken, power reads 12 and one label shows 10.
        RunTo(scene, 11);
        Assert.False(strong.IsReset);
        Assert.Equal(12, scene.Stats.GetCurrentPower());
        Assert.Equal("10", Assert.Single(Labels(scene)).GetComponent<Text>().text);
        Assert.False(strong.GetComponent<Collider>().enabled);
        Assert.True(strong.particles.isPlaying);
        var shards = strong.GetComponentsInChildren<Rigidbody>();
        Assert.All(shards, s => Assert.True(!s.isKinematic && s.velocity.magnitude > 0));
        // After 2.05 s the shards have shrunk to 0.1 but the object stays active; it is disabled
        // within the next 0.5 s.
        Wait(2.05f);
        Assert.All(shards, s => Assert.Equal(0.1f, s.transform.localScale.x, 4));
        Assert.True(strong.gameObject.activeSelf);
        Wait(0.5f);
        Assert.False(strong.gameObject.activeSelf);

        // The second building is still reset and active at z 26, and its collider is solid rather
        // than a trigger.
        RunTo(scene, 26);
        Assert.True(weak.IsReset && weak.gameObject.activeSelf);
        Assert.False(weak.GetComponent<Collider>().isTrigger);
    }

    [Fact]
    public void ObjectsStrongerThanThePlayerShareOneTintUntilPowerCatchesUp()
    {
        var scene = Start();
        Wait(0.2f);
        // The second renderer of building 2 in every piece shares one material object tinted with
        // ObstacleColor.
        var renderers = scene.Terrain.CurrentTerrains.Select(l => Building(l, 2).GetComponentsInChildren<MeshRenderer>(true)[1]).ToList();
        var tinted = renderers[0].sharedMaterial;
        Assert.All(renderers, r => Assert.Same(tinted, r.sharedMaterial));
        Assert.Equal(scene.Terrain.ObstacleColor, tinted.color);
        Assert.Same(scene.Materials[0], Building(scene.Terrain.CurrentTerrains[0], 0).GetComponentsInChildren<MeshRenderer>(true)[0].sharedMaterial);

        // A large power boost swaps every tinted renderer to Materials[1] at once, without waiting
        // for a frame.
        scene.Stats.AddBoost(EBoostType.Power, 1000);
        Assert.All(renderers, r => Assert.Same(scene.Materials[1], r.sharedMaterial));
    }

    [Fact]
    public void PeopleAreKilledOncePerEnableAndResetPutsThemBack()
    {
        var scene = Start();
        var people = scene.Terrain.CurrentTerrains[0].GetComponentsInChildren<KillablePeople>()[0];
        var collider = people.GetComponent<Collider>();
        // By z 36 the person's collider is no longer a trigger and size reads 2.
        RunTo(scene, 36);
        Assert.False(collider.isTrigger);
        Assert.Equal(2, scene.Stats.GetCurrentSize());
        // Calling the trigger again leaves size at 2, so a person counts once per enable.
        people.OnTriggerEnter(scene.Player.GetComponent<Collider>());
        Assert.Equal(2, scene.Stats.GetCurrentSize());

        people.transform.localPosition = new Vector3(9, 9, 9);
        // Reset restores the trigger and the local position (2, 0, 35), whatever the position was
        // before.
        people.Reset();
        Assert.True(collider.isTrigger);
        Assert.Equal(new Vector3(2, 0, 35), people.transform.localPosition);
    }

    [Fact]
    public void AScoreLabelShowsTheScoreAtTheClampedScreenPointThenGoesBack()
    {
        var scene = Start();
        RunTo(scene, 11);
        var label = Assert.Single(Labels(scene));
        Assert.Equal("10", label.GetComponent<Text>().text);
        // The label sits at the clamped screen point (405, 720) and is gone from the active labels
        // after 1.1 s.
        Assert.Equal(new Vector3(405, 720, 0), label.transform.position);
        Wait(1.1f);
        Assert.Empty(Labels(scene));
    }

    [Fact]
    public void TheBestDistanceIsKeptAndTheTopMovesPastItTerrainByTerrain()
    {
        var scene = Start();
        scene.Player.transform.position = new Vector3(0, 0, 2000);
        scene.Die();
        Assert.Equal(2000, scene.Progress.BestDistance);
        // 2310 is the first piece start past 2000 in the same gap sequence: 1620 + 330 = 1950,
        // then 1950 + 360 = 2310.
        Assert.Equal(2310, scene.Progress.TopDistance, 3);
        Assert.Equal(2000 / 2310f, scene.Progress.GetPlayerDistancePercent(), 4);

        // Prefs are cleared only in the constructor, so the second scene still reads the best
        // distance of 2000.
        var next = Start();
        next.Die();
        Assert.Equal(2000, next.Progress.BestDistance);
        Assert.Equal(2000 / 2310f, next.Progress.GetBestDistancePercent(), 4);
    }

    [Fact]
    public void ARestartResetsEveryPieceAndRebuildsTheWindowFromTheStart()
    {
        var scene = Start();
        RunTo(scene, 230);
        scene.Die();
        // After a restart past z 230, the indices run 0 to 8 again from z 0.
        scene.Restart();
        Wait(0.2f);
        var window = scene.Terrain.CurrentTerrains;
        Assert.Equal(Enumerable.Range(0, 9), window.Select(l => l.TerrainIndex));
        Assert.Equal(new float[] { 0, 60, 150 }, window.Take(3).Select(l => l.transform.position.z));
        Assert.Equal(2, window[2].transform.localScale.x);
        var elements = window.SelectMany(l => l.GetComponentsInChildren<DestructibleElement>(true)).ToList();
        // Every element, inactive ones included, is active again with a trigger collider.
        Assert.All(elements, e => Assert.True(e.gameObject.activeSelf && e.GetComponent<Collider>().isTrigger));
        Assert.All(elements.OfType<DestructibleObject>(), o => Assert.True(o.IsReset));
    }

    [Fact]
    public void AnEnabledLevelShowsOneRandomCollectibleHalfOfTheTime()
    {
        var shown = Start().Terrain.CurrentTerrains.Select(l => l.GetComponentsInChildren<Collectible>().Length).ToList();
        // Each piece shows zero or one collectible, and with seed 7 both counts occur among the
        // nine pieces.
        Assert.All(shown, n => Assert.InRange(n, 0, 1));
        Assert.Contains(0, shown);
        Assert.Contains(1, shown);
    }

    [Fact]
    public void APooledLevelThatComesBackWithBrokenObjectsOrKilledPeopleIsReset()
    {
        var scene = Start();
        var piece = scene.Terrain.CurrentTerrains[0];
        var building = Building(piece, 0);
        // Piece 0 comes back as index 9 with its broken building active and reset, its collider
        // enabled as a trigger, and the shard colliders off.
        RunTo(scene, 121);
        Assert.Equal(9, piece.TerrainIndex);
        Assert.True(building.IsReset && building.gameObject.activeSelf);
        Assert.True(building.GetComponent<Collider>().enabled && building.GetComponent<Collider>().isTrigger);
        Assert.All(building.GetComponentsInChildren<Rigidbody>(), s => Assert.False(s.GetComponent<Collider>().enabled));

        var weak = Start();
        // A second scene with zero power runs to the recycle point; the first person's collider is
        // a trigger again once piece 0 returns.
        weak.Stats.Power = 0;
        var people = weak.Terrain.CurrentTerrains[0].GetComponentsInChildren<KillablePeople>()[0];
        RunTo(weak, 121);
        Assert.True(people.GetComponent<Collider>().isTrigger);
    }
}
