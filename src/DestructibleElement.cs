using UnityEngine;

public class OnScoreSpawnEvent : GameEvent
{
    public Vector3 Position;
    public double Score;
}

public class DestructibleElement : MonoBehaviour
{
    public DestructibleProfile Profile;

    public virtual int HP => Profile.HP;

    /// <summary>
    /// Shows the profile's score where the element stands and hands its boost to the player.
    /// </summary>
    protected void OnDestroyedByPlayer()
    {
        Events.Instance.Raise(new OnScoreSpawnEvent { Position = transform.position, Score = Profile.Score });
        PlayerStats.Instance.AddBoost(Profile.BoostType, Profile.BoostModifier);
    }
}
