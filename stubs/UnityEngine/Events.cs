// Stand-in for the Unity engine's UnityEvent, which cannot be had here: it holds the persistent
// calls (target and method name) that the inspector stores, so they are serialized, copied by
// Instantiate and remapped like other references. Not the engine rebuilt.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object _target;
        [SerializeField] internal string _methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> _calls = new List<PersistentCall>();

        /// <summary>Calls each target's method by name, with the argument when it takes one.</summary>
        protected void InvokeCalls(object arg, bool hasArg)
        {
            foreach (PersistentCall call in _calls)
            {
                if (!(call._target is Component target)) continue;
                if (hasArg) Messages.Send(target, call._methodName, arg);
                else Messages.Send(target, call._methodName);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke()
        {
            InvokeCalls(null, false);
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0)
        {
            InvokeCalls(arg0, true);
        }
    }
}
