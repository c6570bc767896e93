/*
 * Designer-made data asset holding a destructible's base HP, its score value and its boost type
 * and amount.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DestructibleProfile", menuName = "Godzilla/DestructibleProfile", order = 1)]
public class DestructibleProfile : ScriptableObject
{
    public int HP;
    public double Score;
    public float BoostModifier;
    public EBoostType BoostType;
}
