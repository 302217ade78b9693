/*
 * Builds small water levels in code and steps the engine frame by frame to check how water affects
 * prisoners and corpses. Level makes a floor, a trigger volume with FakeLiquid, and a door that
 * spawns a prisoner with breath particles. The first two tests check swimming, the breath
 * stopping, oxygen falling and refilling, the oxygen bar and drowning. Body, MakeCorpse and
 * Current set up DeadBodyPostman zones to check which bodies a current moves. The last test calls
 * WaterParticle's collision handler directly, then samples idle poses to see the damp pose come
 * and go.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Water (FakeLiquid, Prisoner.EnterWater/ExitWater, oxygen, DeadBodyPostman, PS_Breath, WaterParticle).</summary>
public class PrisonerWaterTests : EngineTest
{
    /// <summary>A floor, water from x 3 to 9 and the door at x 0 with a prisoner that breathes (PS_Breath).</summary>
    static Prisoner Level(out ParticleSystem breath)
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        GameObject water = new GameObject("Water");
        // A 6 by 3 box centred at (6, 0.5) covers x 3 to 9 and y -1 to 2.
        water.transform.position = new Vector2(6, 0.5f);
        BoxCollider2D volume = water.AddComponent<BoxCollider2D>();
        volume.size = new Vector2(6, 3);
        volume.isTrigger = true;
        water.AddComponent<FakeLiquid>();

        Prisoner prefab = Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab());
        // The breath child is added to the prefab before MakePrefab, so every prisoner the door
        // spawns has its own copy.
        GameObject puffs = Scenes.Child("Breath", prefab.transform);
        Scenes.Set(prefab, "breathParticle", puffs.AddComponent<ParticleSystem>());
        Scenes.Set(puffs.AddComponent<PS_Breath>(), "prisoner", prefab);
        EngineHost.MakePrefab(prefab.gameObject);
        Scenes.Door(new Vector2(0, 0.5f), prefab);
        // Sixty frames give the door time to spawn the prisoner.
        EngineHost.Step(60);
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        // The lookup uses the spawned instance, because the prefab's particle system never plays.
        breath = pri.transform.Find("Breath").GetComponent<ParticleSystem>();
        return pri;
    }

    static void Walk(float axis, int frames)
    {
        EngineHost.SetAxis("Horizontal", axis);
        EngineHost.Step(frames);
        EngineHost.SetAxis("Horizontal", 0);
        // The extra frame lets the released axis take effect before the test checks anything.
        EngineHost.Step();
    }

    [Fact]
    public void InWaterTheBreathStopsOxygenFallsAndThePrisonerDrowns()
    {
        Prisoner pri = Level(out ParticleSystem breath);
        Assert.True(breath.isPlaying);

        // Seventy-five frames of walking right from the door at x 0 carry the prisoner past the
        // water's edge at x 3.
        Walk(1, 75);
        Assert.True(pri.Get_isInWater());
        Assert.True(Playing(pri.gameObject, EventBase.EventType.PRI_SWIM));
        Assert.False(breath.isPlaying);
        float oxygen = pri.currOxygen;
        EngineHost.Step(50);
        // Fifty frames in water cost 10 oxygen, compared to three decimal places.
        Assert.Equal(oxygen - 10, pri.currOxygen, 3);
        Assert.True(pri.oxygenBar.activeSelf);

        // The remaining oxygen runs out within another 440 frames, and the prisoner dies with a
        // drowned corpse.
        EngineHost.Step(440);
        Assert.Equal(StateManager.PrisonerStateEnum.DIED, pri.GetCurrentState());
        Assert.Equal(Corpse.CorpseState.DROWN, Object.FindObjectOfType<Corpse>().Get_corpsesState());
        Assert.True(Playing(pri.gameObject, EventBase.EventType.CORPSE_DIE_DROWN));

        // Back at the door, out of the water: full oxygen and breathing
        EngineHost.Step(30);
        // Thirty frames later a new prisoner has come from the door, outside the water.
        Assert.False(pri.Get_isInWater());
        Assert.Equal(pri.Get_maxOxygen(), pri.currOxygen);
        Assert.True(breath.isPlaying);
    }

    [Fact]
    public void OutOfTheWaterOxygenComesBackAndTheBarHidesWhenFull()
    {
        Prisoner pri = Level(out ParticleSystem breath);
        Walk(1, 75);
        EngineHost.Step(100);
        // One hundred frames after entering the water, oxygen is between 70 and 80.
        Assert.InRange(pri.currOxygen, 70f, 80f);
        Walk(-1, 25);
        Assert.False(pri.Get_isInWater());
        Assert.True(breath.isPlaying);
        Assert.True(pri.oxygenBar.activeSelf);
        EngineHost.Step(30);
        // Oxygen refills to its maximum within 30 frames, and only then does the bar hide.
        Assert.Equal(pri.Get_maxOxygen(), pri.currOxygen);
        Assert.False(pri.oxygenBar.activeSelf);
    }

    static Rigidbody2D Body(string tag, Vector2 position, Vector2 size, bool floats = false)
    {
        GameObject go = new GameObject(tag);
        go.tag = tag;
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().size = size;
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        // A floating body has zero gravity, so it stays at its height as if held up by water.
        if (floats) body.gravityScale = 0;
        return body;
    }

    static Corpse MakeCorpse(Vector2 position, bool floats)
    {
        Corpse corpse = Object.Instantiate(Scenes.CorpsePrefab(), position, Quaternion.identity);
        corpse.Init(null, Corpse.CorpseState.DROWN, Vector2.zero);
        if (floats) corpse.rigidbody2D.gravityScale = 0;
        return corpse;
    }

    static void Current(string type, float x)
    {
        GameObject go = Scenes.Inactive("Current");
        // An 8 by 4 zone centred at (x, 1) covers x-4 to x+4; the VELOCITY current at -6 spans -10
        // to -2, and the FORCE current at 6 spans 2 to 10.
        go.transform.position = new Vector2(x, 1);
        BoxCollider2D zone = go.AddComponent<BoxCollider2D>();
        zone.size = new Vector2(8, 4);
        zone.isTrigger = true;
        DeadBodyPostman postman = go.AddComponent<DeadBodyPostman>();
        // PostType is a non-public nested enum, so it is found through reflection and its value is
        // parsed from the name.
        System.Type postType = typeof(DeadBodyPostman).GetNestedType("PostType", System.Reflection.BindingFlags.NonPublic);
        Scenes.Set(postman, "_postType", System.Enum.Parse(postType, type));
        go.SetActive(true);
    }

    [Fact]
    public void TheCurrentPushesWoodAlwaysAndCorpsesOnlyFloatingAndUnburdened()
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        Rigidbody2D wood = Body("Wood", new Vector2(-9, -0.25f), new Vector2(0.5f, 0.5f));
        Corpse floating = MakeCorpse(new Vector2(-9, 1.5f), true);
        Corpse grounded = MakeCorpse(new Vector2(-4, -0.35f), false);
        Corpse burdened = MakeCorpse(new Vector2(-6, 1.5f), true);
        // Floating on it, with the small gap the engine's contact offset leaves
        Rigidbody2D load = Body("Box", new Vector2(-6, 1.9005f), new Vector2(0.5f, 0.5f), true);
        Corpse pushed = MakeCorpse(new Vector2(4, 1.5f), true);
        Corpse held = MakeCorpse(new Vector2(8, -0.35f), false);
        EngineHost.Step();
        Current("VELOCITY", -6);
        Current("FORCE", 6);
        EngineHost.Step(5);
        // The VELOCITY current sets the speed to exactly 5, while the FORCE current's push has
        // only built up to 0.3–0.5 on the floating corpse after five frames.
        Assert.Equal(5f, wood.velocity.x);
        Assert.Equal(5f, floating.rigidbody2D.velocity.x);
        Assert.Equal(0f, grounded.rigidbody2D.velocity.x);
        // A corpse lying on the floor stays still and keeps high friction.
        Assert.Equal(PMSetting.FrictionState.HIGH, grounded.GetFrictionState());
        // The box on top counts as a contact, and that contact keeps the floating corpse out of
        // the current.
        Assert.Contains(load.gameObject, burdened.Get_contactGameObjects());
        Assert.Equal(0f, burdened.rigidbody2D.velocity.x);
        Assert.InRange(pushed.rigidbody2D.velocity.x, 0.3f, 0.5f);
        // A corpse on the floor inside the FORCE zone is not pushed either.
        Assert.Equal(0f, held.rigidbody2D.velocity.x);
    }

    [Fact]
    public void SprayDampsThePrisonerUntilItDries()
    {
        Prisoner pri = PrisonerLevel.Build<Control>(new Vector2(0, 0.5f));
        GameObject spray = new GameObject("Spray");
        spray.AddComponent<WaterParticle>();
        // SendMessage calls the handler directly, so no real particle collision is needed.
        spray.SendMessage("OnParticleCollision", pri.gameObject);
        Assert.Contains(0f, Idles(pri));
        EngineHost.Step(150);
        // After 150 frames the prisoner has dried, and the damp pose no longer appears.
        Assert.DoesNotContain(0f, Idles(pri));
    }

    /// <summary>The idle poses a few key presses pick; the damp one (0) only while damp.</summary>
    static List<float> Idles(Prisoner pri)
    {
        var idles = new List<float>();
        // Fifteen presses of A, one frame each, sample the poses, and IdleState is read after
        // every press.
        for (int i = 0; i < 15; i++)
        {
            EngineHost.PressKey(KeyCode.A);
            EngineHost.Step();
            EngineHost.ReleaseKey(KeyCode.A);
            idles.Add(pri.animator.GetFloat("IdleState"));
        }
        return idles;
    }
}
