using System;
using System.Collections.Generic;

public class GameEvent
{
}

/// <summary>
/// Handlers are kept as one delegate per event type; a raise calls the delegate as it stood when the raise
/// began, so handlers may add or remove listeners while an event is raised.
/// </summary>
public class Events
{
    static Events _instance;
    readonly Dictionary<Type, Delegate> _handlers = new Dictionary<Type, Delegate>();

    public static Events Instance => _instance ??= new Events();

    public void AddListener<T>(Action<T> handler) where T : GameEvent
    {
        _handlers.TryGetValue(typeof(T), out var handlers);
        _handlers[typeof(T)] = Delegate.Combine(handlers, handler);
    }

    public void RemoveListener<T>(Action<T> handler) where T : GameEvent
    {
        if (_handlers.TryGetValue(typeof(T), out var handlers))
        {
            _handlers[typeof(T)] = Delegate.Remove(handlers, handler);
        }
    }

    public void Raise(GameEvent e)
    {
        if (_handlers.TryGetValue(e.GetType(), out var handlers))
        {
            handlers?.DynamicInvoke(e);
        }
    }
}
