using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine stand-in, and the scene objects that most tests need, built
/// the way a scene load would build them.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        EngineHost.Reset();
        UnityEngine.Random.InitState(1);
        DestroyIceBox.ClearAutoDestroyIceBox(); // a fresh run: no ice boxes of another test
    }

    public void Dispose()
    {
        EngineHost.Reset();
    }

    /// <summary>Holds the walk axis until done() holds, 300 frames at most.</summary>
    protected static void WalkUntil(float h, Func<bool> done)
    {
        EngineHost.SetAxis("Horizontal", h);
        for (int i = 0; i < 300 && !done(); i++) EngineHost.Step();
        EngineHost.SetAxis("Horizontal", 0);
        Assert.True(done());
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
