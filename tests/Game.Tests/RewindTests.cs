/*
 * Checks time rewinding. While Space is held, each fixed step restores one recorded state of the
 * prisoner, the box and its debris, the ice spike and the narration. On release, play goes on from
 * that state with the velocities it had then. Level builds S1-1 with a box, an ice spike hanging
 * at x -3 with its trigger at x 1, and a prisoner at the door. Other tests cover a death rewound
 * past and Space pressed while a scene transition is loading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Rewinding time (TimeManager, the time logs, Control's Space, IceSpike).</summary>
public class RewindTests : EngineTest
{
    /// <summary>Level S1-1 with its narration, a breakable box, an ice spike and its trigger, and a prisoner on the floor.</summary>
    static TypewriterText Level(out DestroyBox box, out IceSpike spike)
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        TypewriterText typewriter = Scenes.Narrator();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        box = Scenes.BreakableBox<DestroyBox>(new Vector2(2.5f, -0.18f), Scenes.BoxDebrisPrefab(10f, Vector2.zero));
        // The box's break time is shortened so that 100 steps of walking into it are enough to
        // break it.
        Scenes.Set(box, "_destroyTime", 0.5f);

        // The spike and trigger objects are built inactive and activated last. Their components
        // start only on activation, with the collider, the SpearBack child and _iceSpike already
        // in place.
        GameObject spikeObject = Scenes.Inactive("IceSpike");
        spikeObject.transform.position = new Vector2(-3, 3);
        spikeObject.AddComponent<Rigidbody2D>();
        spikeObject.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 1f);
        Scenes.Child("SpearBack", spikeObject.transform).transform.localPosition = new Vector2(0, 0.5f);
        spike = spikeObject.AddComponent<IceSpike>();
        spikeObject.SetActive(true);
        GameObject trigger = Scenes.Inactive("IceSpikeTrigger");
        trigger.transform.position = new Vector2(1, 0);
        BoxCollider2D zone = trigger.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.size = new Vector2(0.4f, 3);
        Scenes.Set(trigger.AddComponent<IceSpikeTrigger>(), "_iceSpike", spike);
        trigger.SetActive(true);

        Scenes.Door(new Vector2(0, 0.5f), Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab()));
        EngineHost.Step(60);
        return typewriter;
    }

    [Fact]
    public void SpaceHeldStepsEverythingBackAndReleasePlaysOnFromThere()
    {
        TypewriterText typewriter = Level(out DestroyBox box, out IceSpike spike);
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        Transform audio = AudioSystem.GetInstance().transform;
        AudioSource bgm = audio.Find("BGM").GetComponent<AudioSource>();
        Vector3 hanging = spike.transform.position;

        // Walk right through the spike's trigger, into the box until it breaks, and on
        EngineHost.SetAxis("Horizontal", 1);
        // One position is recorded per step, so the rewind can be checked index by index.
        var walked = new List<Vector3>();
        for (int i = 0; i < 100; i++)
        {
            EngineHost.Step();
            walked.Add(pri.transform.position);
        }
        string typed = typewriter.text.text;
        SmallBoxPiece debris = Object.FindObjectOfType<SmallBoxPiece>();
        Assert.True(box.isDestroyed && debris.spriteRenderer.enabled);
        Assert.Equal(RigidbodyType2D.Dynamic, spike.rigidbody2D.bodyType);
        Assert.True(spike.transform.position.y < hanging.y - 2);

        // Space held, with the axis, Jump and Pause held too: one recorded step back per fixed step
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.PressButton("Jump");
        EngineHost.PressButton("Pause");
        // The rewind lags one step. After 2 held steps the prisoner is at walked[99], and after n
        // held steps at walked[101 - n]; step 3 gives walked[98].
        EngineHost.Step(2);
        Assert.Equal(walked[99], pri.transform.position);
        Assert.Equal("TIME_LEAP", audio.Find("UI_Audio").GetComponent<AudioSource>().clip.name);
        Assert.Equal(-2f, bgm.pitch);
        Assert.Equal(typewriter.Get_loadColor(), typewriter.text.color);
        for (int k = 98; k >= 1; k--)
        {
            EngineHost.Step();
            Assert.Equal(walked[k], pri.transform.position);
        }
        // Pause was held throughout, yet no pause menu exists.
        Assert.Null(Object.FindObjectOfType<PauseMenu>());
        // Everything is back to before the break. The box is visible and solid with BOX_RESET
        // playing, the debris is hidden, the spike hangs where it started, and the narration is
        // cut back to a prefix of what had been typed.
        Assert.True(!box.isDestroyed && box.spriteRenderer.gameObject.activeSelf && box.collider2D.enabled);
        Assert.True(Playing(box.gameObject, EventBase.EventType.BOX_RESET));
        Assert.False(debris.spriteRenderer.enabled);
        Assert.Equal(hanging, spike.transform.position);
        Assert.True(typewriter.text.text.Length < typed.Length && typed.StartsWith(typewriter.text.text));

        // Released: music, colour and bodies come back, and the walk goes on from the rewound place
        EngineHost.ReleaseKey(KeyCode.Space);
        EngineHost.ReleaseButton("Jump");
        EngineHost.ReleaseButton("Pause");
        Vector3 rewound = pri.transform.position;
        // Two steps after release, the pitch and text colour are normal and the spike and debris
        // are Static. They stay at their rewound state through the next 3 steps.
        EngineHost.Step(2);
        Assert.Equal(1f, bgm.pitch);
        Assert.Equal(typewriter.Get_normalColor(), typewriter.text.color);
        Assert.Equal(RigidbodyType2D.Static, spike.rigidbody2D.bodyType);
        Assert.Equal(RigidbodyType2D.Static, debris.rigidbody2D.bodyType);
        EngineHost.Step(3);
        Assert.Equal(hanging, spike.transform.position);
        Assert.False(debris.spriteRenderer.enabled);
        // The axis is still 1, so over these 5 steps the prisoner walks on 0.1 to 0.25 from the
        // rewound place with y unchanged.
        Assert.InRange(pri.transform.position.x, rewound.x + 0.1f, rewound.x + 0.25f);
        Assert.Equal(rewound.y, pri.transform.position.y, 4);
    }

    [Fact]
    public void AJumpRewoundMidAirResumesWithTheVelocityItHadThen()
    {
        Level(out _, out _);
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        EngineHost.PressButton("Jump");
        EngineHost.Step();
        EngineHost.ReleaseButton("Jump");
        var heights = new List<float>();
        for (int i = 0; i < 20; i++)
        {
            EngineHost.Step();
            heights.Add(pri.transform.position.y);
        }

        // Held in the air: it retraces the rise, gravity does not pull it while loading
        EngineHost.PressKey(KeyCode.Space);
        // The same one-step lag applies here: with 20 recorded heights (last index 19), 12 held
        // steps give index 21 - 12 = 9.
        EngineHost.Step(12);
        Assert.Equal(heights[9], pri.transform.position.y);
        Assert.Equal(Vector2.zero, pri.rigidbody2D.velocity);

        // Released: it rises on at the speed it had at that height, not from rest
        EngineHost.ReleaseKey(KeyCode.Space);
        EngineHost.Step(3);
        Assert.True(pri.rigidbody2D.velocity.y > 3f);
        Assert.True(pri.transform.position.y > heights[9]);
    }

    [Theory]
    [InlineData(5)]
    [InlineData(60)]
    public void SpaceHeldAfterADeathEndsWithALivingPrisonerAndTheDeathKept(int afterDeath)
    {
        Prisoner pri = PrisonerDeathTests.Level();
        EngineHost.SetAxis("Horizontal", 1);
        int walk = PrisonerLevel.StepUntil(pri, StateManager.PrisonerStateEnum.DIED);
        EngineHost.SetAxis("Horizontal", 0);
        // With 5, the prisoner is still dead when Space is pressed. With 60, the door has already
        // let it out again, since the death tests see GROUND within 40 steps.
        EngineHost.Step(afterDeath);

        // Held back past the death: the door's countdown, or the next prisoner, goes back with it
        EngineHost.PressKey(KeyCode.Space);
        // Space is held for afterDeath steps plus half the walk, with integer division. For a
        // 70-step walk and afterDeath 5, that is 5 + 35 = 40 held steps.
        EngineHost.Step(afterDeath + walk / 2);
        EngineHost.ReleaseKey(KeyCode.Space);
        Assert.InRange(PrisonerLevel.StepUntil(pri, StateManager.PrisonerStateEnum.GROUND, 60), 1, 60);
        EngineHost.Step(30);
        Assert.Equal(StateManager.PrisonerStateEnum.GROUND, pri.GetCurrentState());
        // Rewinding past the death keeps it: the count stays at one and the single corpse remains.
        Assert.Equal("Number_1", PrisonerDeathTests.Digit("Death_A").sprite.name);
        Assert.Single(Object.FindObjectsOfType<Corpse>());
    }

    [Fact]
    public void SpaceOnTheLoadingJournalRewindsNothing()
    {
        Level(out _, out _);
        Scenes.LoadingScreen();
        AudioSource bgm = AudioSystem.GetInstance().transform.Find("BGM").GetComponent<AudioSource>();
        // With the transition to S1-2 under way, holding Space leaves the BGM pitch at 1 and the
        // time mode at SAVE, so no rewind starts.
        TransitionScene.GetInstance().LoadScene("S1-2", false);
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step(5);
        Assert.Equal(1f, bgm.pitch);
        Assert.Equal(TimeManager.TimeMode.SAVE, TimeManager.GetInstance().GetLoadState());
    }
}
