/*
 * Checks ProCameraScript and the ProCamera2D targets it manages. The first test forces a death
 * effect every time (probability 1, 1 s, time scale 0.2, zoom 3) in S1-1. It checks that the
 * camera follows the prisoner, that a shake zone fires once, that a spear death moves the target
 * to the corpse and zooms, and that time then returns to normal with the prisoner targeted again.
 * The second test uses a bare camera. There SINGLE follows only the latest target, the default
 * death time scale still slows and restores time, and MULTI adds each target once.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The camera.</summary>
public class CameraTests : EngineTest
{
    [Fact]
    public void CameraFollowsThePrisonerShakesOnceAndSlowsTimeOnADeath()
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        ProCameraScript script = Object.FindObjectOfType<ProCameraScript>();
        Scenes.Set(script, "_deathEffect", true);
        Scenes.Set(script, "_deathProbability", 1f);
        Scenes.Set(script, "_deathEffectTime", 1f);
        Scenes.Set(script, "_deathTimeScale", 0.2f);
        Scenes.Set(script, "_deathTargetSize", 3f);
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        // A spear to the right of the door, so walking right kills the prisoner.
        Scenes.SpearTopAt(new Vector2(3, -0.2f), new Vector2(0.4f, 0.6f));
        GameObject shakeZone = new GameObject("ShakeZone");
        shakeZone.transform.position = new Vector3(-3, 0.5f, 0);
        BoxCollider2D zone = shakeZone.AddComponent<BoxCollider2D>();
        zone.size = new Vector2(1, 2);
        zone.isTrigger = true;
        // The zone at x -3 turns itself off once it fires, which is what the walk below waits on.
        shakeZone.AddComponent<CameraShakeTrigger>();
        Scenes.Door(new Vector2(0, 0.5f), Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab()));
        EngineHost.Step(40);

        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        Transform camera = ProCamera2D.Instance.transform;
        Assert.NotNull(ProCamera2D.Instance.GetCameraTarget(pri.transform));
        Assert.Equal(pri.transform.position.x, camera.position.x, 3);

        WalkUntil(-1, () => !shakeZone.activeSelf);
        // While shaking, the camera is off the prisoner's x. 30 frames later it is back on it.
        Assert.NotEqual(pri.transform.position.x, camera.position.x, 3);
        EngineHost.Step(30);
        Assert.Equal(pri.transform.position.x, camera.position.x, 3);
        WalkUntil(1, () => pri.GetCurrentState() == StateManager.PrisonerStateEnum.DIED);
        Corpse corpse = Object.FindObjectOfType<Corpse>();
        Assert.NotNull(ProCamera2D.Instance.GetCameraTarget(corpse.transform));
        Assert.Null(ProCamera2D.Instance.GetCameraTarget(pri.transform));
        // The zoom trigger takes _deathTargetSize, 3.
        Assert.Equal(3f, Object.FindObjectOfType<ProCamera2DTriggerZoom>().TargetZoom);

        EngineHost.Step(20);
        Assert.True(Time.timeScale < 0.6f);
        // Waits up to 200 frames for time to recover. By then the camera follows the prisoner
        // again instead of the corpse, and he is standing.
        for (int i = 0; i < 200 && Time.timeScale != 1; i++) EngineHost.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(ProCamera2D.Instance.GetCameraTarget(pri.transform));
        Assert.Null(ProCamera2D.Instance.GetCameraTarget(corpse.transform));
        Assert.Equal(StateManager.PrisonerStateEnum.GROUND, pri.GetCurrentState());
    }

    [Fact]
    public void SingleKeepsTheLatestTargetMultiFollowsAllAndTheDefaultSlowMotionEnds()
    {
        ProCameraScript script = Scenes.Camera();
        GameObject a = new GameObject("A"), b = new GameObject("B");
        a.transform.position = new Vector2(2, 0);
        b.transform.position = new Vector2(6, 0);
        Transform camera = ProCamera2D.Instance.transform;

        // SINGLE: the latest target replaces the earlier one.
        script.AddCameraTarget(a);
        script.AddCameraTarget(b);
        EngineHost.Step();
        Assert.Null(ProCamera2D.Instance.GetCameraTarget(a.transform));
        // Camera x 6 is b's position, so only b is followed.
        Assert.Equal(6f, camera.position.x, 3);

        // A death effect left at its default time-scale target slows time, then gives it back.
        Scenes.Set(script, "_deathEffect", true);
        Scenes.Set(script, "_deathProbability", 1f);
        Scenes.Set(script, "_deathEffectTime", 1f);
        // No _deathTimeScale is set here, so the default still slows time below 0.6.
        script.StartDeathEffect(a);
        EngineHost.Step(20);
        Assert.True(Time.timeScale < 0.6f);
        for (int i = 0; i < 300 && Time.timeScale != 1; i++) EngineHost.Step();
        Assert.Equal(1f, Time.timeScale);

        // MULTI: an added target joins the camera's, once however often it is added.
        Scenes.Set(script, "_followFunctionType", ProCameraScript.followFunctionType.MULTI);
        script.AddCameraTarget(a);
        script.AddCameraTarget(a);
        EngineHost.Step();
        // x 4 is the mean of b at 6 and a at 2 counted once. If a were counted twice it would be
        // (2+2+6)/3, about 3.33.
        Assert.Equal(4f, camera.position.x, 3);
    }
}
