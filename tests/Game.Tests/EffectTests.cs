/*
 * Exercises effect and mover components by building them on objects, setting their private fields
 * through Scenes.Set and advancing frames with EngineHost.Step, then reading alpha, text, line
 * positions and transforms. Objects made with Scenes.Inactive get their fields set before
 * SetActive(true), so each component starts with the test's values. The expected numbers are
 * worked out from frame counts at 0.02 s per step, the step length the minecar comment uses.
 * AssertNear compares only x and y, each within 0.001.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Effects and movers.</summary>
public class EffectTests : EngineTest
{
    [Fact]
    public void SpriteFlashCyclesAndGameTextCrossFades()
    {
        GameObject go = Scenes.Inactive("Flash");
        SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
        SpriteFlash flash = go.AddComponent<SpriteFlash>();
        Scenes.Set(flash, "_switchTime", 0.5f);
        Scenes.Set(flash, "_showTime", 0.4f);
        Scenes.Set(flash, "_hideTime", 0.4f);
        go.SetActive(true);

        // Fade in over 0.5 s, stay 0.4 s, fade out over 0.5 s, stay hidden 0.4 s, and again.
        float[] expected = { 0.5f, 1, 0.5f, 0, 0.5f, 1 };
        // Cumulative frames 12, 35, 58, 80, 102 and 125 reach 0.24, 0.70, 1.16, 1.60, 2.04 and
        // 2.50 s. In a 1.8 s cycle (0.5 + 0.4 + 0.5 + 0.4) these fall mid fade-in, in the shown
        // stretch, mid fade-out, in the hidden stretch, mid fade-in of the second cycle and in its
        // shown stretch, matching the expected alphas within 0.05.
        int[] frames = { 12, 23, 23, 22, 22, 23 };
        for (int i = 0; i < frames.Length; i++)
        {
            EngineHost.Step(frames[i]);
            Assert.InRange(sprite.color.a, expected[i] - 0.05f, expected[i] + 0.05f);
        }

        GameObject ui = new GameObject("GameText", typeof(RectTransform));
        // The holder stays inactive until both text children and GameText are added, so GameText
        // is enabled with its children already in place.
        ui.SetActive(false);
        Scenes.UIChild("PlayerName", ui.transform).AddComponent<Text>();
        Text dialogue = Scenes.UIChild("Dialogue", ui.transform).AddComponent<Text>();
        dialogue.text = "Old";
        GameText gameText = ui.AddComponent<GameText>();
        ui.SetActive(true);
        EngineHost.Step();
        // The Dialogue text already holds "Old" but is at alpha 0 after the first frame.
        Assert.Equal(0f, dialogue.color.a);

        // A new line swaps in at zero alpha, fades in over half the change time, fades out after its display time.
        gameText.ChangeText(GameText.TextType.DIALOGUE, "Hello");
        // The new string is in place one frame after ChangeText.
        EngineHost.Step();
        Assert.Equal("Hello", dialogue.text);
        // About 25 frames after the swap the alpha is near half, and 30 more bring it to full.
        EngineHost.Step(25);
        Assert.InRange(dialogue.color.a, 0.4f, 0.6f);
        EngineHost.Step(30);
        Assert.InRange(dialogue.color.a, 1f, 1.05f);
        // A second line arrives while the first is fully shown: for the next 25 frames "Hello"
        // stays and fades out, and only after 30 more is "World" in place.
        gameText.ChangeText(GameText.TextType.DIALOGUE, "World");
        EngineHost.Step(25);
        Assert.Equal("Hello", dialogue.text);
        Assert.InRange(dialogue.color.a, 0.4f, 0.6f);
        EngineHost.Step(30);
        Assert.Equal("World", dialogue.text);
        EngineHost.Step(50);
        Assert.InRange(dialogue.color.a, 1f, 1.05f);
        // Left alone, "World" fades out completely once its display time has passed; 250 frames is
        // 5 s.
        EngineHost.Step(250);
        Assert.True(dialogue.color.a <= 0);

        // A line asked for while another fades in follows it, and each line is shown for its full
        // display time.
        gameText.ChangeText(GameText.TextType.DIALOGUE, "A");
        // "B" is asked for only 10 frames into the fade-in of "A", so "A" keeps going and "B"
        // follows it.
        EngineHost.Step(10);
        gameText.ChangeText(GameText.TextType.DIALOGUE, "B");
        EngineHost.Step(150);
        Assert.Equal("B", dialogue.text);
        // "C" replaces "B" and 200 frames later is shown at full alpha.
        gameText.ChangeText(GameText.TextType.DIALOGUE, "C");
        EngineHost.Step(200);
        Assert.Equal("C", dialogue.text);
        Assert.True(dialogue.color.a >= 1);
    }

    [Fact]
    public void BezierDrawsItsSegmentsOnTheCurve()
    {
        GameObject go = Scenes.Inactive("Bezier");
        LineRenderer line = go.AddComponent<LineRenderer>();
        Bezier bezier = go.AddComponent<Bezier>();
        var points = new List<Transform>();
        Vector2[] at = { new Vector2(0, 0), new Vector2(0, 4), new Vector2(4, 4), new Vector2(4, 0), new Vector2(8, 0) };
        foreach (Vector2 p in at)
        {
            GameObject point = Scenes.Child("Point", go.transform);
            point.transform.position = p;
            points.Add(point.transform);
        }
        // Ten segments give 11 line positions at t = 0, 0.1, …, 1, so position 5 is t = 0.5 and
        // position 2 is t = 0.2.
        Scenes.Set(bezier, "_segmentNum", 10);
        Scenes.Set(bezier, "_controlPoints", points);
        go.SetActive(true);

        // Five points: the general Bernstein form (weights 1, 4, 6, 4, 1 over 16 at t = 0.5).
        EngineHost.Step();
        Assert.Equal(11, line.numPositions);
        // At t = 0.5: x = (0·1 + 0·4 + 4·6 + 4·4 + 8·1)/16 = 3 and y = (0·1 + 4·4 + 4·6 + 0 +
        // 0)/16 = 2.5.
        AssertNear(new Vector2(3, 2.5f), line.GetPosition(5));

        // Four points: the cubic (1, 3, 3, 1 over 8); three points: the quadratic (1, 2, 1 over 4).
        points.RemoveAt(4);
        EngineHost.Step();
        // x = (0 + 0 + 4·3 + 4·1)/8 = 2 and y = (0 + 4·3 + 4·3 + 0)/8 = 3.
        AssertNear(new Vector2(2, 3), line.GetPosition(5));
        points.RemoveAt(3);
        EngineHost.Step();
        // x = (4·1)/4 = 1 and y = (4·2 + 4·1)/4 = 3.
        AssertNear(new Vector2(1, 3), line.GetPosition(5));
        // At t = 0.2 the weights are 0.64, 0.32 and 0.04: x = 0.04·4 = 0.16 and y = 0.32·4 +
        // 0.04·4 = 1.44.
        AssertNear(new Vector2(0.16f, 1.44f), line.GetPosition(2));
    }

    [Fact]
    public void SwingsShakeAndTheMinecarMoveAsTheirCodeSays()
    {
        GameObject parent = new GameObject("Holder");
        parent.transform.position = new Vector2(10, 0);
        var loops = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            loops[i] = new GameObject("LoopMove");
            loops[i].transform.position = new Vector2(1, 2);
            CommonLoopMove loopMove = loops[i].AddComponent<CommonLoopMove>();
            // Per the asserts below, direction 0 moves the first loop along x and direction 1
            // moves the second along y, each as 3·sin(2t) about (1, 2).
            Scenes.Set(loopMove, "_direction", i);
            Scenes.Set(loopMove, "_distance", 3f);
            Scenes.Set(loopMove, "_speed", 2f);
        }
        GameObject shake = Scenes.Child("Shake", parent.transform);
        // The shake is checked in local space, so it circles (1, 1) relative to the holder at (10,
        // 0).
        shake.transform.localPosition = new Vector2(1, 1);
        CommonShake commonShake = shake.AddComponent<CommonShake>();
        Scenes.Set(commonShake, "_speed", 5f);
        Scenes.Set(commonShake, "_shakeAmplitude", 0.5f);

        GameObject rope = new GameObject("Rope");
        HingeJoint2D hinge = rope.AddComponent<HingeJoint2D>();
        GameObject car = Scenes.Inactive("Minecar");
        Scenes.Set(car.AddComponent<Minecar>(), "_hingeJoint2D", hinge);
        car.SetActive(true);

        // The rope swings 5 degrees a step one way, then back: the car goes right both times at
        // 0.1 x 5 / 0.02 s; a still rope stops it.
        for (int i = 1; i <= 20; i++)
        {
            // The angle climbs 5, 10, … 50 for i up to 10, then goes 45, 40, … 0, so each of the
            // 20 steps changes it by 5 degrees.
            hinge.jointAngle = i <= 10 ? 5 * i : 100 - 5 * i;
            EngineHost.Step();
        }
        // At 0.1 × 5 × 0.02 = 0.01 per step, 20 steps take the car to 0.2; both swing directions
        // add to x, and ten steps with the angle held at 0 leave it there.
        Assert.Equal(0.2f, car.transform.position.x, 3);
        EngineHost.Step(10);
        Assert.Equal(0.2f, car.transform.position.x, 3);

        float t = Time.time;
        // The expected positions are closed forms in the current Time.time: each loop at 3·sin(2t)
        // along its axis, the shake at 0.5·(sin 5t, cos 5t) around its local start.
        AssertNear(new Vector2(1 + Mathf.Sin(t * 2) * 3, 2), loops[0].transform.position);
        AssertNear(new Vector2(1, 2 + Mathf.Sin(t * 2) * 3), loops[1].transform.position);
        AssertNear(new Vector2(1 + 0.5f * Mathf.Sin(t * 5), 1 + 0.5f * Mathf.Cos(t * 5)), shake.transform.localPosition);

        // EqualTo treats a 0.005 difference as equal and a 0.02 one as not, so its tolerance lies
        // between them.
        Assert.True(CommonFunction.EqualTo(1.005f, 1f));
        Assert.False(CommonFunction.EqualTo(1.02f, 1f));
    }

    [Fact]
    public void SpawnerSendsMovingBoxesThatDestroyThemselves()
    {
        GameObject box = Scenes.Inactive("MoveBox");
        // A kinematic body ignores gravity, so a spawned box keeps y = 3 and the velocity the
        // spawner gives it.
        box.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        box.AddComponent<CommonMove>();
        box.AddComponent<CommonAutoDestroy>().destroyDelayTime = 1.5f;
        // The template stays inactive, and FindObjectsOfType skips inactive objects, so only
        // spawned boxes are counted.
        EngineHost.MakePrefab(box);
        GameObject go = Scenes.Inactive("MoveBoxSpawner");
        go.transform.position = new Vector2(0, 3);
        MoveBoxSpawner spawner = go.AddComponent<MoveBoxSpawner>();
        Scenes.Set(spawner, "_box", box);
        Scenes.Set(spawner, "_boxSpeed", new Vector2(2, 0));
        Scenes.Set(spawner, "_delay", 0.5f);
        Scenes.Set(spawner, "_delta", 1f);
        go.SetActive(true);

        // 20 frames is 0.4 s, before the 0.5 s delay, so nothing has spawned; 10 more reach 0.6 s
        // and the first box exists.
        EngineHost.Step(20);
        Assert.Empty(Object.FindObjectsOfType<CommonMove>());
        EngineHost.Step(10);
        CommonMove first = Assert.Single(Object.FindObjectsOfType<CommonMove>());
        Assert.Equal(new Vector2(2, 0), first.GetComponent<Rigidbody2D>().velocity);
        Assert.True(first.transform.position.x > 0 && first.transform.position.y == 3);
        // At 1.6 s the second box, due at 0.5 + 1 = 1.5 s, has appeared.
        EngineHost.Step(50);
        Assert.Equal(2, Object.FindObjectsOfType<CommonMove>().Length);
        // At 2.2 s the first box, spawned at 0.5 s with a 1.5 s delay, was destroyed at 2.0 s; the
        // third is not due until 2.5 s, leaving one.
        EngineHost.Step(30);
        // A destroyed UnityEngine.Object converts to false, which is how the removal of the first
        // box is checked.
        Assert.False(first);
        Assert.Single(Object.FindObjectsOfType<CommonMove>());
    }

    static void AssertNear(Vector2 expected, Vector3 actual)
    {
        Assert.InRange(actual.x, expected.x - 0.001f, expected.x + 0.001f);
        Assert.InRange(actual.y, expected.y - 0.001f, expected.y + 0.001f);
    }
}
