/*
 * Distance is the z gained since Awake, negative if the player is behind that point; also declares
 * the death and reset events.
 */
using UnityEngine;

public class OnPlayerDeathEvent : GameEvent
{
}

public class OnResetGameEvent : GameEvent
{
}

public class Player : MonoSingleton<Player>
{
    Vector3 _startPosition;

    private void Awake()
    {
        _startPosition = transform.position;
    }

    public float GetDistanceTraveled()
    {
        return transform.position.z - _startPosition.z;
    }
}
