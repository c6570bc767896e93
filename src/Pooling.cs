using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inactive copies of Base, handed out by Use and taken back by ThrowBack; when no copy is free, Use makes
/// a new one.
/// </summary>
public class Pooling<T> where T : Component
{
    public T Base;
    readonly Stack<T> _free = new Stack<T>();

    public void AddToPool(int count, T prefab)
    {
        Base = prefab;
        for (int i = 0; i < count; i++)
        {
            _free.Push(Create());
        }
    }

    public T Use(Vector3 position, Quaternion rotation)
    {
        var item = _free.Count > 0 ? _free.Pop() : Create();
        item.transform.position = position;
        item.transform.rotation = rotation;
        item.gameObject.SetActive(true);
        return item;
    }

    public void ThrowBack(T item)
    {
        item.gameObject.SetActive(false);
        _free.Push(item);
    }

    private T Create()
    {
        var item = Object.Instantiate(Base);
        item.gameObject.SetActive(false);
        return item;
    }
}
