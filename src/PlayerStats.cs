using UnityEngine;

public class OnPowerLevelIncreasedEvent : GameEvent
{
}

/// <summary>
/// Power and size start at the values set in the scene and grow with the boosts of what the player breaks.
/// </summary>
public class PlayerStats : MonoSingleton<PlayerStats>
{
    public float Power;
    public float Size;

    public float GetCurrentPower()
    {
        return Power;
    }

    public float GetCurrentSize()
    {
        return Size;
    }

    public void AddBoost(EBoostType type, float modifier)
    {
        if (type == EBoostType.Size)
        {
            Size += modifier;
        }
        else
        {
            Power += modifier;
            if (modifier > 0)
            {
                Events.Instance.Raise(new OnPowerLevelIncreasedEvent());
            }
        }
    }
}
