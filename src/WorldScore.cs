using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A score label: shows the score in its Text, then goes back to its pool.
/// </summary>
public class WorldScore : MonoBehaviour
{
    [HideInInspector]
    public Pooling<WorldScore> Pool;

    public void Display(OnScoreSpawnEvent e)
    {
        GetComponent<Text>().text = e.Score.ToString();
        Invoke(nameof(Hide), 1f);
    }

    private void Hide()
    {
        Pool.ThrowBack(this);
    }
}
