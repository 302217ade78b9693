// Stand-in for the Unity engine, which cannot be had here: MonoBehaviour with its messages by
// name, coroutines and Invoke. Not the engine rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken, _started;
        [NonSerialized] internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
        [NonSerialized] internal readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();

        internal void CallAwake()
        {
            if (_awoken || _destroyed) return;
            _awoken = true;
            Messages.Send(this, "Awake");
        }

        internal void CallStart()
        {
            if (_started) return;
            _started = true;
            Messages.Send(this, "Start");
        }

        #region Coroutines

        /// <summary>
        /// Starts even when the GameObject is inactive, whereas Unity refuses to start a coroutine
        /// on an inactive GameObject and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            _coroutines.Add(c);
            c.Advance(Coroutine.Phase.Now);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // When no method has that name, Find gives null and this line throws a
            // NullReferenceException, whereas Unity only logs that the coroutine couldn't be
            // started.
            return StartCoroutine((IEnumerator)Messages.Find(GetType(), methodName, 0).Invoke(this, null));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines.Where(c => c._root == routine).ToList()) c.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToList()) c.Stop();
        }

        #endregion

        #region Invoke

        public void Invoke(string methodName, float time)
        {
            _invokes.Add(new InvokeEntry { method = methodName, due = Time.time + time, rate = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            _invokes.Add(new InvokeEntry { method = methodName, due = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke()
        {
            _invokes.Clear();
        }

        public void CancelInvoke(string methodName)
        {
            _invokes.RemoveAll(i => i.method == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return _invokes.Any(i => i.method == methodName);
        }

        internal void RunInvokes()
        {
            foreach (InvokeEntry entry in _invokes.ToList())
            {
                if (_destroyed || !_invokes.Contains(entry) || Time.time < entry.due) continue;
                if (entry.rate < 0) _invokes.Remove(entry);
                else entry.due += Math.Max(entry.rate, 0.0001f);
                // A method name with no match is skipped silently here, while Unity logs an error
                // that the Invoke could not be called.
                Messages.Send(this, entry.method);
            }
        }

        #endregion

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    internal class InvokeEntry
    {
        public string method;
        public float due;
        public float rate;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Now, Frame, Fixed }

        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _waiting;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _root = routine;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            _done = true;
            _owner._coroutines.Remove(this);
        }

        bool Ready(Phase phase)
        {
            switch (_waiting)
            {
                case WaitForFixedUpdate _:
                    return phase == Phase.Fixed;
                case WaitForSeconds w:
                    return phase == Phase.Frame && Time.time >= w._until;
                case Coroutine inner:
                    return phase == Phase.Frame && inner._done;
                default:
                    return phase == Phase.Frame;
            }
        }

        /// <summary>Runs the routine up to its next yield when what it waits for has come.</summary>
        internal void Advance(Phase phase)
        {
            if (_done || (phase != Phase.Now && !Ready(phase))) return;
            while (true)
            {
                if (_owner._destroyed) { Stop(); return; }
                IEnumerator top = _stack.Peek();
                if (!top.MoveNext())
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds w) w._until = Time.time + w._seconds;
                _waiting = current;
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        internal float _until;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Calls engine messages by name: the most-derived declaration of any visibility.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();

        public static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (_cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
                if (found == null && args == 1)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
                }
                if (found != null) break;
            }
            _cache[key] = found;
            return found;
        }

        public static void Send(Component target, string name)
        {
            if (!(target is MonoBehaviour) || target._destroyed) return;
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m != null) Call(m, target, new object[0]);
        }

        public static void Send(Component target, string name, object value)
        {
            if (!(target is MonoBehaviour) || target._destroyed) return;
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m == null) return;
            Call(m, target, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
        }

        static void Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                // As the engine does, an exception in a message is logged and the frame goes on.
                Debug.LogError(e.InnerException);
            }
        }
    }
}
