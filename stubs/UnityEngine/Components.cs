// Stand-in for the Unity engine, which cannot be had here: components that only hold state
// (animation, audio, rendering, particles), assets, scenes, resources, prefs and the inspector
// attributes. Nothing is drawn or heard. Not the engine rebuilt.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    #region Attributes

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    #endregion

    #region Assets

    public class Sprite : Object
    {
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class Material : Object { }

    public class TextAsset : Object
    {
        readonly string _text;

        public TextAsset(string text) { _text = text; }

        public string text { get { return _text; } }
        public override string ToString() { return _text; }
    }

    #endregion

    #region State-only components

    public struct AnimatorStateInfo
    {
        internal string _name;
        public float normalizedTime;
        public float length;

        public bool IsName(string name) { return _name == name; }
    }

    /// <summary>Records what is played and set; every state is 1 s long; events are sent by the host.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<int, KeyValuePair<string, float>> _states = new Dictionary<int, KeyValuePair<string, float>>();
        [NonSerialized] readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public float speed = 1f;

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // A layer of -1 is stored as layer 0 here, whereas Unity then plays the first state
            // with that name on any layer.
            _states[Math.Max(layer, 0)] = new KeyValuePair<string, float>(stateName, Time.time - (float.IsInfinity(normalizedTime) ? 0 : normalizedTime));
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            KeyValuePair<string, float> state;
            if (!_states.TryGetValue(layer, out state)) return new AnimatorStateInfo { length = 1f };
            return new AnimatorStateInfo { _name = state.Key, normalizedTime = Time.time - state.Value, length = 1f };
        }

        /// <summary>
        /// A trigger stays set until ResetTrigger, since no transitions run here to consume it as
        /// they do in Unity.
        /// </summary>
        public void SetTrigger(string name) { _parameters[name] = true; }
        public void ResetTrigger(string name) { _parameters.Remove(name); }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public bool GetBool(string name) { object v; return _parameters.TryGetValue(name, out v) && v is bool b && b; }
        public float GetFloat(string name) { object v; return _parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }
        public int GetInteger(string name) { object v; return _parameters.TryGetValue(name, out v) && v is int i ? i : 0; }
    }

    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public AudioVelocityUpdateMode velocityUpdateMode;
        [NonSerialized] bool _playing;

        /// <summary>
        /// Unlike Unity, where a clip that does not loop stops at its end, isPlaying stays true
        /// until Stop or Pause.
        /// </summary>
        public bool isPlaying { get { return _playing; } }
        public void Play() { _playing = true; }
        public void Stop() { _playing = false; }
        public void Pause() { _playing = false; }
        public void UnPause() { _playing = true; }
        public void PlayOneShot(AudioClip clip) { _playing = true; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { _playing = true; }
    }

    public class AudioListener : Behaviour { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        [SerializeField] internal Color _color = Color.white;
        public bool flipX;

        // As in the engine, a destroyed renderer's colour can no longer be read or written
        public Color color
        {
            get { return _destroyed ? throw new MissingReferenceException(GetType().Name) : _color; }
            set { _color = _destroyed ? throw new MissingReferenceException(GetType().Name) : value; }
        }
    }

    public class LineRenderer : Renderer
    {
        [NonSerialized] List<Vector3> _positions = new List<Vector3>();
        public float widthMultiplier = 1f;

        public int numPositions
        {
            get { return _positions.Count; }
            set
            {
                while (_positions.Count < value) _positions.Add(Vector3.zero);
                if (_positions.Count > value) _positions.RemoveRange(value, _positions.Count - value);
            }
        }

        public int positionCount { get { return numPositions; } set { numPositions = value; } }
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
        public Vector3 GetPosition(int index) { return _positions[index]; }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool _playing;
        [NonSerialized] bool _stopped = true;

        public bool isPlaying { get { return _playing; } }
        public bool isStopped { get { return _stopped; } }
        /// <summary>
        /// Always 0 here, whereas Unity counts the live particles.
        /// </summary>
        public int particleCount { get { return 0; } }
        public void Play() { _playing = true; _stopped = false; }
        public void Pause() { _playing = false; }
        public void Stop() { _playing = false; _stopped = true; }
    }

    #endregion

    public static class Resources
    {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>.xml / .txt give a TextAsset, .png a Sprite sized from its header; missing gives null.</summary>
        public static Object Load(string path, Type type)
        {
            string basePath = Path.Combine(Root, path);
            foreach (string ext in new[] { ".xml", ".txt" })
            {
                if (File.Exists(basePath + ext) && type.IsAssignableFrom(typeof(TextAsset)))
                {
                    return new TextAsset(File.ReadAllText(basePath + ext)) { name = Path.GetFileName(path) };
                }
            }
            // A PNG's width and height are read big-endian from its IHDR chunk. Any other
            // asked-for type, such as AudioClip, finds no match and gives null, where Unity would
            // load the asset.
            if (File.Exists(basePath + ".png") && type.IsAssignableFrom(typeof(Sprite)))
            {
                byte[] header = new byte[24];
                using (FileStream f = File.OpenRead(basePath + ".png")) f.ReadExactly(header, 0, 24);
                int w = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
                int h = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
                return new Sprite { name = Path.GetFileName(path), rect = new Rect(0, 0, w, h) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }
    }

    public static class Application
    {
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// Does nothing here, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit() { }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and Save does nothing, so nothing outlasts the process,
        /// unlike Unity, which writes prefs to disk.
        /// </summary>
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { _values[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return _values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static void SetFloat(string key, float value) { _values[key] = value; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return _values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static void SetString(string key, string value) { _values[key] = value; }
        public static string GetString(string key) { object v; return _values.TryGetValue(key, out v) && v is string s ? s : ""; }
        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static void DeleteKey(string key) { _values.Remove(key); }
        public static void DeleteAll() { _values.Clear(); }
        public static void Save() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static Scene _active;

        /// <summary>Raised after a load so the host can build that scene's objects.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void ClearActive()
        {
            _active = new Scene();
        }

        public static Scene GetActiveScene()
        {
            return _active;
        }

        /// <summary>Destroys every object not kept with DontDestroyOnLoad, then makes the scene active.</summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in GameObject.All())
            {
                if (!go._destroyed && !go._isPrefab && !go.transform.root.gameObject._dontDestroyOnLoad && go.transform._parent == null)
                {
                    EngineHost.DestroyNow(go);
                }
            }
            _active = new Scene { name = sceneName };
            if (sceneLoaded != null) sceneLoaded(_active, LoadSceneMode.Single);
        }
    }
}
