/*
 * Edge cases of the scene that JobTests builds, reusing its Start, RunTo, Building and Labels
 * helpers through the static import. The cases are the terrain scale once the player outgrows a
 * piece, an object with no profile, labels placed far off screen, and a label pool asked for more
 * than it holds.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static JobTests;

/// <summary>The branches that the jobs rest on and that no job test takes.</summary>
public class BranchTests
{
    public BranchTests()
    {
        // Saved prefs are cleared and the random seed is fixed before each test, so stored
        // distances and random picks repeat from run to run.
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
    }

    [Fact]
    public void TheScaleBaseIsThePlayerSizeOver70OncePastIndexPlus70()
    {
        var scene = Start();
        // Size 71 is past 0 + 70 but not past 1 + 70, so piece 0 scales by 71/70 while piece 1
        // keeps its index-based 1.5.
        scene.Stats.Size = 71;
        Assert.Equal(71 / 70f, TerrainManager.GetTerrainScale(0));
        Assert.Equal(1.5f, TerrainManager.GetTerrainScale(1));
    }

    [Fact]
    public void AnObjectWithoutProfileNeverBreaks()
    {
        var scene = Start();
        var building = Building(scene.Terrain.CurrentTerrains[0], 0);
        building.Profile = null;
        scene.Stats.Power = float.MaxValue;
        RunTo(scene, 11);
        Assert.True(building.IsReset);
        Assert.False(building.GetComponent<Collider>().isTrigger);
    }

    [Fact]
    public void LabelsAreClampedOnTheOtherSidesAndLeftAloneInTheMiddle()
    {
        var scene = Start();
        var camera = Camera.main.transform.position;
        Events.Instance.Raise(new OnScoreSpawnEvent { Position = camera + new Vector3(1000, 1000, 100), Score = 1 });
        Events.Instance.Raise(new OnScoreSpawnEvent { Position = camera + new Vector3(0, 0, 100), Score = 2 });
        // The far point is clamped to (675, 1200), while the point straight ahead lands on (540,
        // 960) unchanged.
        Assert.Equal(new[] { new Vector3(675, 1200, 0), new Vector3(540, 960, 0) }, Labels(scene).Select(l => l.transform.position));
    }

    [Fact]
    public void APoolAskedForMoreThanItHoldsMakesNewCopies()
    {
        var scene = Start();
        // All 41 labels are live at once, so each needs its own copy, and the distinct texts
        // number 41.
        for (int i = 0; i < 41; i++)
        {
            Events.Instance.Raise(new OnScoreSpawnEvent { Position = scene.Player.transform.position, Score = i });
        }
        Assert.Equal(41, Labels(scene).Select(l => l.GetComponent<UnityEngine.UI.Text>().text).Distinct().Count());
    }
}
