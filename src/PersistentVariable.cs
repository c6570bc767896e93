using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A value kept in PlayerPrefs under its key. It is read on first use of Value, not in the constructor,
/// since Unity refuses PlayerPrefs in a MonoBehaviour's field initialisers.
/// </summary>
public class PersistentVariable<T>
{
    readonly string _key;
    readonly T _defaultValue;
    T _value;
    bool _loaded;

    public PersistentVariable(string key, T defaultValue)
    {
        _key = key;
        _defaultValue = defaultValue;
    }

    public T Value
    {
        get
        {
            if (!_loaded)
            {
                _value = PlayerPrefs.HasKey(_key)
                    ? (T)Convert.ChangeType(PlayerPrefs.GetString(_key), typeof(T), CultureInfo.InvariantCulture)
                    : _defaultValue;
                _loaded = true;
            }
            return _value;
        }
        set
        {
            _value = value;
            _loaded = true;
            PlayerPrefs.SetString(_key, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
