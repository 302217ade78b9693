using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine stand-in, and the scene objects that most jobs need, built
/// the way a scene load would build them.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        EngineHost.Reset();
        UnityEngine.Random.InitState(1);
    }

    public void Dispose()
    {
        EngineHost.Reset();
    }

    /// <summary>An inactive object, filled by the caller and then activated as a scene load would.</summary>
    protected static GameObject Inactive(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>The AudioSystem with its AudioSource prefab and one named clip per event type.</summary>
    protected static AudioSystem MakeAudioSystem()
    {
        GameObject sourcePrefab = Inactive("AudioSource");
        AudioSource source = sourcePrefab.AddComponent<AudioSource>();
        EngineHost.MakePrefab(sourcePrefab);

        GameObject go = Inactive("AudioSystem");
        AudioSystem audio = go.AddComponent<AudioSystem>();
        EngineHost.SetField(audio, "_audioSourcePrefab", source);
        foreach (System.Reflection.FieldInfo clip in typeof(AudioSystem).GetFields())
        {
            if (clip.FieldType == typeof(AudioClip)) clip.SetValue(audio, new AudioClip { name = clip.Name });
        }
        go.SetActive(true);
        return audio;
    }

    /// <summary>The child source that AudioSystem made for an event on an object.</summary>
    protected static AudioSource SoundOn(GameObject target, EventBase.EventType type)
    {
        Transform child = target.transform.Find(type.ToString());
        return child ? child.GetComponent<AudioSource>() : null;
    }

    protected static bool Playing(GameObject target, EventBase.EventType type)
    {
        AudioSource source = SoundOn(target, type);
        return source && source.isPlaying;
    }
}
