using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Tips and the guide.</summary>
public class TipTests : EngineTest
{
    static T Tip<T>(float x, Sprite sprite) where T : SpriteTip
    {
        GameObject go = Scenes.Inactive(typeof(T).Name);
        go.transform.position = new Vector2(x, 0);
        BoxCollider2D trigger = go.AddComponent<BoxCollider2D>();
        trigger.size = new Vector2(1, 2);
        trigger.isTrigger = true;
        T tip = go.AddComponent<T>();
        Scenes.Set(tip, "_spriteTip", sprite);
        Scenes.Set(tip, "_spriteTipSR", Scenes.Child("Tip", go.transform).AddComponent<SpriteRenderer>());
        Scenes.Set(tip, "_tipOffset", new Vector3(0, 1, 0));
        go.SetActive(true);
        return tip;
    }

    static SpriteRenderer Shown(SpriteTip tip)
    {
        return tip.transform.Find("Tip").GetComponent<SpriteRenderer>();
    }

    static void Walk(float h, int frames)
    {
        EngineHost.SetAxis("Horizontal", h);
        EngineHost.Step(frames);
        EngineHost.SetAxis("Horizontal", 0);
    }

    [Fact]
    public void TipFadesInWhileInsideOutAfterItsDelayAndTheEscapeHidesIt()
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        Scenes.LoadingScreen();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        Scenes.ExitDoor(new Vector2(6, 0.5f));
        Sprite art = Scenes.Art("JumpTip");
        SpriteTip tip = Tip<SpriteTip>(2, art);
        SpriteRenderer shown = Shown(tip);
        Scenes.Door(new Vector2(0, 0.5f), Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab()));
        EngineHost.Step(60);
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        Assert.Equal(0f, shown.color.a);

        // Inside: the tip's sprite fades in over its show time and rides above the player.
        Walk(1, 40);
        EngineHost.Step(40);
        Assert.Same(art, shown.sprite);
        Assert.InRange(shown.color.a, 0.9f, 1f);
        Assert.Equal(pri.transform.position + new Vector3(0, 1, 0), shown.transform.position);

        // Outside: it stays for the hide delay, then fades out over its hide time.
        Walk(-1, 20);
        float a = shown.color.a;
        EngineHost.Step(40);
        Assert.Equal(a, shown.color.a);
        EngineHost.Step(70);
        Assert.InRange(shown.color.a, 0f, 0.02f);

        // Shown again, then the escape door's event hides it at once, before its delay.
        Walk(1, 60);
        Assert.True(shown.color.a > 0.5f);
        Walk(1, 90);
        Assert.Equal(StateManager.PrisonerStateEnum.ESCAPE, pri.GetCurrentState());
        Assert.Equal(0f, shown.color.a);
    }

    [Fact]
    public void GuiderTipShowsOnceAndWalksTheGuideToItsPoint()
    {
        SceneManager.LoadScene("Prologue");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        Prisoner_Guider guidePrefab = Scenes.PrisonerPrefab<Prisoner_Guider, Control_Guider>(Scenes.CorpsePrefab());
        Scenes.Set(guidePrefab.control, "_guider", guidePrefab);
        Prisoner_Guider guide = Object.Instantiate(guidePrefab, new Vector3(-8, -0.1f, 0), Quaternion.identity);

        GameObject point = Scenes.Inactive("LogPoint");
        point.transform.position = new Vector2(0, 1);
        point.AddComponent<Animator>();
        LogPoint logPoint = point.AddComponent<LogPoint>();
        Scenes.Set(logPoint, "_isFirstLogPoint", true);
        Scenes.Set(logPoint, "_prisonerPrefab", Scenes.PrisonerPrefab<Prisoner_Prologue, Control_Prologue>(Scenes.CorpsePrefab()));
        point.SetActive(true);

        GuiderTip first = Tip<GuiderTip>(3, Scenes.Art("WalkTip"));
        Scenes.Set(first, "_movePoint", 1);
        GuiderTip second = Tip<GuiderTip>(7, Scenes.Art("JumpTip"));
        Scenes.Set(second, "_movePoint", 2);
        EngineHost.Step(60);

        // The player enters the first tip: it shows and the guide walks to point 1 (-3.83), and stays there.
        Walk(1, 60);
        EngineHost.Step(120);
        Assert.InRange(Shown(first).color.a, 0.9f, 1f);
        Assert.InRange(guide.transform.position.x, -3.88f, -3.78f);

        // On into the next tip before the first has faded: the first hides at once, the next shows
        // and sends the guide on to point 2 (0.68).
        WalkUntil(1, () => Shown(second).color.a > 0);
        Assert.Equal(0f, Shown(first).color.a);
        EngineHost.Step(100);
        Assert.Equal(0f, Shown(first).color.a);
        Assert.True(Shown(second).color.a > 0.9f);
        Assert.InRange(guide.transform.position.x, 0.63f, 0.73f);

        // Back in the first, which was left before: it never shows again.
        Walk(-1, 90);
        EngineHost.Step(30);
        Assert.Equal(0f, Shown(first).color.a);
    }

    [Fact]
    public void GuiderTipsOfAReloadedSceneAreNotReached()
    {
        // The second run reloads the scene, which destroys the first run's tips.
        GuiderTipShowsOnceAndWalksTheGuideToItsPoint();
        GuiderTipShowsOnceAndWalksTheGuideToItsPoint();
    }
}
