/*
 * Turns its own GameObject on or off; Scene builds collectibles hidden.
 */
using UnityEngine;

public class Collectible : MonoBehaviour
{
    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
