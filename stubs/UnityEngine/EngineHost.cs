// Stand-in for the Unity engine, which cannot be had here: the player loop and the host-side
// members that the Unity player and editor would use (for play/ and the tests only). Not the
// engine rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Each frame advances game time by this fixed 0.02 s times timeScale, unlike Unity, which
        /// measures a frame's length from the real clock. With the default fixedDeltaTime of 0.02
        /// and timeScale 1, each Step runs exactly one fixed step.
        /// </summary>
        const float FrameTime = 0.02f;
        static float _fixedAccumulator;
        static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();

        #region Frame loop

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            float scaled = FrameTime * Time.timeScale;
            Time.time += scaled;
            _fixedAccumulator += scaled;
            while (_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                ForEachBehaviour(mb => Messages.Send(mb, "FixedUpdate"));
                Physics2D.Simulate(Time.fixedDeltaTime);
                ForEachCoroutine(Coroutine.Phase.Fixed);
                Time.inFixedTimeStep = false;
            }
            Time.deltaTime = scaled;
            ForEachBehaviour(mb => Messages.Send(mb, "Update"));
            ForEachCoroutine(Coroutine.Phase.Frame);
            foreach (MonoBehaviour mb in Behaviours(false)) mb.RunInvokes();
            ForEachBehaviour(mb => Messages.Send(mb, "LateUpdate"));
            RunDestroys();
            Input.ClearEdges();
            Time.frameCount++;
        }

        /// <summary>Live behaviours of active scene objects; enabledOnly leaves out disabled ones.</summary>
        static List<MonoBehaviour> Behaviours(bool enabledOnly)
        {
            var result = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go._components)
                {
                    if (c is MonoBehaviour mb && !mb._destroyed && mb._awoken && (!enabledOnly || mb._enabled)) result.Add(mb);
                }
            }
            return result;
        }

        static bool Alive(MonoBehaviour mb)
        {
            return !mb._destroyed && mb._enabled && mb._gameObject.activeInHierarchy;
        }

        static void ForEachBehaviour(Action<MonoBehaviour> message)
        {
            foreach (MonoBehaviour mb in Behaviours(true).Where(b => !b._started).ToList())
            {
                if (Alive(mb)) mb.CallStart();
            }
            foreach (MonoBehaviour mb in Behaviours(true))
            {
                if (Alive(mb)) message(mb);
            }
        }

        static void ForEachCoroutine(Coroutine.Phase phase)
        {
            foreach (MonoBehaviour mb in Behaviours(false))
            {
                foreach (Coroutine c in mb._coroutines.ToList()) c.Advance(phase);
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float when)
        {
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, when));
        }

        static void RunDestroys()
        {
            foreach (var pending in _pendingDestroys.ToList())
            {
                if (pending.Value > Time.time + 1e-5f) continue;
                _pendingDestroys.Remove(pending);
                DestroyNow(pending.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform._children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go._components.ToList()) c._destroyed = true;
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                go._destroyed = true;
                GameObject.Unregister(go);
                Physics2D.Forget(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                c._destroyed = true;
                c._gameObject._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        #endregion

        #region Input and serialization

        public static void PressKey(KeyCode key) { Input.Press("key:" + key); }
        public static void ReleaseKey(KeyCode key) { Input.Release("key:" + key); }
        public static void PressButton(string button) { Input.Press("button:" + button); }
        public static void ReleaseButton(string button) { Input.Release("button:" + button); }
        public static void SetAxis(string axis, float value)
        {
            // Going from rest, or to the other side, is a new press (the UI's moves use it).
            if (value != 0 && Math.Sign(value) != Math.Sign(Input.GetAxis(axis))) Input._axisPresses[axis] = Math.Sign(value);
            Input._axes[axis] = value;
        }
        public static void PressMouseButton(int button) { Input.Press("mouse:" + button); Input.Release("mouse:" + button); }

        /// <summary>Turns a root built inactive, and all under it, into an asset that is never found or updated.</summary>
        public static void MakePrefab(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) t.gameObject._isPrefab = true;
        }

        /// <summary>Sets a field of any visibility, base classes too, as the serializer would.</summary>
        public static void SetField(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Adds a persistent call (target, method name) to an event, as the inspector's wiring stores it.</summary>
        public static void AddPersistentCall(Events.UnityEventBase e, Object target, string methodName)
        {
            e._calls.Add(new Events.PersistentCall { _target = target, _methodName = methodName });
        }

        /// <summary>Destroys every object and clears prefs, input, selection, ignored pairs, time and the scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.All()) DestroyNow(go);
            _pendingDestroys.Clear();
            _fixedAccumulator = 0;
            PlayerPrefs.DeleteAll();
            Input.ClearAll();
            EventSystems.EventSystem.ClearSelection();
            Physics2D.ClearAll();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            SceneManagement.SceneManager.ClearActive();
        }

        #endregion
    }

    public static class Time
    {
        /// <summary>
        /// A settable field here, unlike Unity, where Time.time is read-only and advanced by the
        /// player loop.
        /// </summary>
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>True while the fixed step (FixedUpdate, physics, fixed coroutines) runs.</summary>
        public static bool inFixedTimeStep;
        public static int frameCount;
    }

    public static class Input
    {
        static readonly HashSet<string> _held = new HashSet<string>();
        static readonly HashSet<string> _down = new HashSet<string>();
        static readonly HashSet<string> _up = new HashSet<string>();
        internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, int> _axisPresses = new Dictionary<string, int>();

        internal static void Press(string id)
        {
            if (_held.Add(id)) _down.Add(id);
        }

        internal static void Release(string id)
        {
            if (_held.Remove(id)) _up.Add(id);
        }

        internal static void ClearEdges()
        {
            _down.Clear();
            _up.Clear();
            _axisPresses.Clear();
        }

        internal static void ClearAll()
        {
            ClearEdges();
            _held.Clear();
            _axes.Clear();
        }

        public static bool anyKeyDown { get { return _down.Count > 0; } }
        public static bool anyKey { get { return _held.Count > 0; } }
        public static bool GetKey(KeyCode key) { return _held.Contains("key:" + key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains("key:" + key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains("key:" + key); }
        public static bool GetMouseButtonDown(int button) { return _down.Contains("mouse:" + button); }
        public static bool GetButton(string name) { return _held.Contains("button:" + name); }
        public static bool GetButtonDown(string name) { return _down.Contains("button:" + name); }
        public static bool GetButtonUp(string name) { return _up.Contains("button:" + name); }

        public static float GetAxis(string name)
        {
            float v;
            return _axes.TryGetValue(name, out v) ? v : 0f;
        }

        /// <summary>
        /// Gives exactly what GetAxis gives, the value last set, unlike Unity, where GetAxis is
        /// smoothed toward its input and GetAxisRaw is not.
        /// </summary>
        public static float GetAxisRaw(string name)
        {
            return GetAxis(name);
        }

        /// <summary>The side (-1 or 1) of an axis pressed anew this frame, else 0.</summary>
        internal static int AxisPress(string name)
        {
            int side;
            return _axisPresses.TryGetValue(name, out side) ? side : 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// Writes to standard output just as Log does, unlike Unity, which marks the entry as a
        /// warning in its console.
        /// </summary>
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }
}
