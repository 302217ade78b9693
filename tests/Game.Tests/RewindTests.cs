using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

/// <summary>Job 8: rewinding time.</summary>
public class RewindTests : EngineTest
{
    readonly ITestOutputHelper _out;
    public RewindTests(ITestOutputHelper o) { _out = o; }

    static string Pieces()
    {
        string r = "";
        foreach (SmallBoxPiece p in Object.FindObjectsOfType<SmallBoxPiece>()) r += $"[{p.spriteRenderer.enabled} {p.rigidbody2D.bodyType} {p.transform.position}]";
        return r + (Object.FindObjectOfType<PauseMenu>() ? " PAUSE" : "");
    }

    [Fact]
    public void Explore()
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        TypewriterText typewriter = Scenes.Narrator();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        DestroyBox box = Scenes.DestroyBoxAt(new Vector2(2.5f, -0.18f), Scenes.BoxDebrisPrefab());
        Scenes.Set(box, "_destroyTime", 0.5f);
        GameObject spikeGo = Scenes.Inactive("IceSpike");
        spikeGo.transform.position = new Vector2(-3, 3);
        spikeGo.AddComponent<Rigidbody2D>();
        spikeGo.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 1f);
        Scenes.Child("SpearBack", spikeGo.transform).transform.localPosition = new Vector2(0, 0.5f);
        IceSpike spike = spikeGo.AddComponent<IceSpike>();
        spikeGo.SetActive(true);
        GameObject trigger = Scenes.Inactive("IceSpikeTrigger");
        trigger.transform.position = new Vector2(1, 0);
        BoxCollider2D zone = trigger.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.size = new Vector2(0.4f, 3);
        Scenes.Set(trigger.AddComponent<IceSpikeTrigger>(), "_iceSpike", spike);
        trigger.SetActive(true);
        Scenes.Door(new Vector2(0, 0.5f), Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab()));
        EngineHost.Step(60);
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        _out.WriteLine($"start {pri.transform.position} text '{typewriter.text.text}' box {box.transform.position}");
        EngineHost.SetAxis("Horizontal", 1);
        var xs = new List<float>();
        for (int i = 0; i < 100; i++)
        {
            EngineHost.Step();
            xs.Add(pri.transform.position.x);
            _out.WriteLine($"{i} {pri.transform.position.x:F4} {pri.transform.position.y:F4} spike {spike.rigidbody2D.bodyType} {spike.transform.position.y:F3} box {box.isStartDestroy} {box.isDestroyed} '{typewriter.text.text}'");
        }
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.PressButton("Jump");
        EngineHost.PressButton("Pause");
        for (int i = 0; i < 100; i++)
        {
            EngineHost.Step();
            _out.WriteLine($"L{i} {pri.transform.position.x:F4} {pri.transform.position.y:F4} idx {xs.FindLastIndex(x => Mathf.Abs(x - pri.transform.position.x) < 1e-4f)} spike {spike.rigidbody2D.bodyType} {spike.transform.position.y:F3} box {box.isStartDestroy} {box.isDestroyed} {box.spriteRenderer.gameObject.activeSelf} '{typewriter.text.text}' {typewriter.text.color} {Pieces()}");
        }
        EngineHost.ReleaseKey(KeyCode.Space);
        EngineHost.ReleaseButton("Jump");
        EngineHost.ReleaseButton("Pause");
        for (int i = 0; i < 10; i++)
        {
            EngineHost.Step();
            _out.WriteLine($"R{i} {pri.transform.position.x:F4} {pri.transform.position.y:F4} spike {spike.rigidbody2D.bodyType} {spike.transform.position.y:F3} box {box.isStartDestroy} {box.isDestroyed} '{typewriter.text.text}' {typewriter.text.color} {Pieces()}");
        }
    }
}
