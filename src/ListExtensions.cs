/*
 * In-place Fisher–Yates shuffle drawing from UnityEngine.Random; lists under two items stay
 * unchanged.
 */
using System.Collections.Generic;
using Random = UnityEngine.Random;

public static class ListExtensions
{
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
