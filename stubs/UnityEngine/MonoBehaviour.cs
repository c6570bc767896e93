// Stand-in for the Unity engine (UnityEngine), not Unity itself: the messages, coroutines, Invoke and
// the frame loop, on the stand-in's own clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        bool _awoken;
        internal bool isOn, started;

        internal void ResetState() => _awoken = isOn = started = false;

        internal void Enable()
        {
            if (isOn) return;
            if (!_awoken)
            {
                _awoken = true;
                Send("Awake");
            }
            isOn = true;
            Send("OnEnable");
        }

        internal void Disable()
        {
            if (!isOn) return;
            isOn = false;
            routines.RemoveAll(r => r.owner == this);
            Send("OnDisable");
        }

        /// <summary>Calls the message when the script declares it, private or on a base class.</summary>
        internal void Send(string message)
        {
            if (!methods.TryGetValue((GetType(), message), out var method))
            {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(GetType(), message)] = method;
            }
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even when the GameObject is inactive; Unity logs an error and does not start
            // a coroutine on an inactive GameObject.
            var running = new Routine { owner = this, body = routine };
            routines.Add(running);
            running.Step();
            return new Coroutine();
        }

        public void Invoke(string methodName, float time) => invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }

    public sealed class Coroutine
    {
        internal Coroutine()
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame
    {
    }

    class Routine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        float _since;
        int _frame;

        internal bool Ready(bool endOfFrame) => body.Current switch
        {
            WaitForEndOfFrame _ => endOfFrame,
            WaitForSeconds wait => !endOfFrame && Time.time >= _since + wait.seconds,
            _ => !endOfFrame && Time.frameCount > _frame
        };

        internal void Step()
        {
            if (body.MoveNext())
            {
                _since = Time.time;
                _frame = Time.frameCount;
            }
            else
            {
                MonoBehaviour.routines.Remove(this);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>The stand-in's own entries, not Unity's: they do the engine's part for the example and tests.</summary>
    public static class StandIn
    {
        /// <summary>
        /// Runs one frame: Start before a behaviour's first Update, Update on active behaviours, then due
        /// Invokes and coroutines, then the coroutines waiting for the end of the frame.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var live = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.isOn).ToList();
            foreach (var behaviour in live.Where(b => !b.started && b.isOn))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in live.Where(b => b.isOn))
            {
                // Only Start and Update are sent; Unity also sends FixedUpdate and LateUpdate,
                // which scripts never receive here.
                behaviour.Send("Update");
            }
            foreach (var due in MonoBehaviour.invokes.Where(i => i.time <= Time.time).ToList())
            {
                MonoBehaviour.invokes.Remove(due);
                due.owner.Send(due.method);
            }
            foreach (var endOfFrame in new[] { false, true })
            {
                foreach (var routine in MonoBehaviour.routines.Where(r => r.Ready(endOfFrame)).ToList())
                {
                    if (MonoBehaviour.routines.Contains(routine)) routine.Step();
                }
            }
        }

        /// <summary>Ends the scene: its objects are disabled and destroyed, as when Unity loads another one.</summary>
        public static void NewScene()
        {
            foreach (var root in GameObject.all.Where(g => g.transform.parent == null).ToList())
            {
                root.SetActive(false);
            }
            foreach (var gameObject in GameObject.all)
            {
                // Objects are only marked destroyed and no OnDestroy is sent, whereas Unity sends
                // OnDestroy to each awoken behaviour it destroys.
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            GameObject.all.Clear();
            MonoBehaviour.routines.Clear();
            MonoBehaviour.invokes.Clear();
        }
    }
}
