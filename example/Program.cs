/*
 * Plays one seeded run of the scene until the player has gone RunDistance, then raises the death,
 * restarts and runs ten idle frames, printing each element a step touched and what became of it.
 * Watch builds one line of text per watched object: starting zones, the current window, its
 * pieces, shown collectibles, buildings and shown score labels. Report prints that line only when
 * it differs from the last one kept in seen for the same object, so frames where nothing changes
 * print nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The start: one run of the scene until RunDistance, the death, the restart; it prints what the scripts did.
const float RunDistance = 1800;
// Fixed seed, so UnityEngine.Random gives the same numbers on every start.
UnityEngine.Random.InitState(1);
var seen = new Dictionary<object, string>();
var scene = new Scene(ETerrainType.Western);
Console.WriteLine($"cohort \"{VoodooSauce.GetPlayerCohort()}\", best distance kept from the last start: {scene.Progress.BestDistance:F1}");
Watch();
while (scene.Player.GetDistanceTraveled() < RunDistance)
{
    foreach (var element in scene.Step())
    {
        // IsReset is read after the trigger call: a building still reset is printed as blocked,
        // otherwise broken. Step touches only buildings and KillablePeople, so anything else is
        // printed as killed.
        var outcome = element is DestructibleObject building ? (building.IsReset ? "blocked" : "broken") : "killed";
        Console.WriteLine($"{Describe(element)} (HP {element.HP}): {outcome}; power {scene.Stats.GetCurrentPower()}, size {scene.Stats.GetCurrentSize()}");
    }
    Watch();
}
scene.Die();
Console.WriteLine($"death at {scene.Player.GetDistanceTraveled():F1}: best {scene.Progress.BestDistance:F1}, top {scene.Progress.TopDistance:F1}, " +
    $"player {scene.Progress.GetPlayerDistancePercent():P1}, best {scene.Progress.GetBestDistancePercent():P1}");
scene.Restart();
Console.WriteLine("restart");
for (int i = 0; i < 10; i++)
{
    StandIn.RunFrame(Scene.DeltaTime);
    Watch();
}

string Describe(Component c) => $"{c.gameObject.name} on piece #{c.transform.parent.GetComponent<TerrainLevel>().TerrainIndex}";

void Report(object key, string state)
{
    // A null state prints nothing but is still stored, so the next non-null text counts as new.
    // For example, a collectible that is shown, hidden, then shown again prints its 'shown' line
    // twice.
    if (state != null && (!seen.TryGetValue(key, out var old) || old != state)) Console.WriteLine(state);
    seen[key] = state;
}

void Watch()
{
    foreach (var start in scene.Starts)
    {
        Report(start, $"starting zone {start.TerrainType} {(start.gameObject.activeSelf ? "shown" : "hidden")}");
    }
    var window = scene.Terrain.CurrentTerrains;
    Report(window, $"window: pieces #{window.First().TerrainIndex} to #{window.Last().TerrainIndex}");
    foreach (var level in window)
    {
        Report(level, $"piece {level.gameObject.name}: {level.Type} {level.Category} #{level.TerrainIndex} at {level.transform.position}, scale {level.transform.localScale.x}");
        foreach (var collectible in level.GetComponentsInChildren<Collectible>(true))
        {
            Report(collectible, collectible.gameObject.activeSelf ? $"{Describe(collectible)} shown" : null);
        }
        foreach (var building in level.GetComponentsInChildren<DestructibleObject>(true))
        {
            var material = building.GetComponentsInChildren<MeshRenderer>(true)[0].sharedMaterial;
            Report(building, $"{Describe(building)} (HP {building.HP}): material {material.name}{(material.color.Equals(scene.Terrain.ObstacleColor) ? " (tinted)" : "")}");
        }
    }
    foreach (var label in scene.Scores.GetComponentsInChildren<WorldScore>(true))
    {
        Report(label, label.gameObject.activeSelf ? $"score label '{label.GetComponent<Text>().text}' at {label.transform.position}" : null);
    }
}
