using UnityEngine;

/// <summary>
/// Instance is the scene's active object of type T, found on first use, so the order in which the scene
/// creates its objects does not matter; once the scene is unloaded, the next scene's object is found.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }
}
