/*
 * Tracks the player's best distance and a target distance, both persisted, and exposes the best
 * distance and the current run as fractions of that target for the progress display.
 */
using UnityEngine;

public class ProgressBar : MonoSingleton<ProgressBar>
{
    PersistentVariable<double> _bestDistanceVariable = new PersistentVariable<double>("bestDistance", 0);

    public double BestDistance {
        get => _bestDistanceVariable.Value;
        set => _bestDistanceVariable.Value = value;
    }

    PersistentVariable<double> _topDistanceVariable = new PersistentVariable<double>("topDistance", 1500);

    public double TopDistance {
        get => _topDistanceVariable.Value;
        set => _topDistanceVariable.Value = value;
    }

    PersistentVariable<int> _topDistanceIndexVariable = new PersistentVariable<int>("topDistanceIndex", 1);

    private void OnEnable()
    {
        Events.Instance.AddListener<OnPlayerDeathEvent>(HandleOnPlayerDeath);
    }

    private void OnDisable()
    {
        Events.Instance.RemoveListener<OnPlayerDeathEvent>(HandleOnPlayerDeath);
    }

    private void HandleOnPlayerDeath(OnPlayerDeathEvent e)
    {
        if (Player.Instance.GetDistanceTraveled() > BestDistance) {
            BestDistance = Player.Instance.GetDistanceTraveled();
            // Advances the stored terrain index until the target reaches the new best: with best
            // 1600 and target 1500, index 2 is tried next and its summed terrain distance becomes
            // the target.
            while (TopDistance < BestDistance) {
                TopDistance = TerrainManager.Instance.GetDistanceFromTerrain(++_topDistanceIndexVariable.Value);
            }
        }
    }

    public float GetPlayerDistancePercent()
    {
        return (float) (Player.Instance.GetDistanceTraveled() / TopDistance);
    }

    public float GetBestDistancePercent()
    {
        return (float) (BestDistance / TopDistance);
    }
}
