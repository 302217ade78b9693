/*
 * Plays the prologue across three log points: the prisoner spawns at the first, comes back at the
 * latest one passed after a spear death, and ends at the last. The last one unlocks S1-1 and
 * returns to the main menu. A second prisoner of the in-water kind, placed high at x 14, is
 * watched to show it starts moving only after the player passes x 4.2.
 */
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Prologue checkpoints.</summary>
public class PrologueTests : EngineTest
{
    static void AssertAt(float x, float y, Component c)
    {
        // Positions are compared to two decimal places, so 2.996 and 3.0 count as equal.
        Assert.Equal(x, c.transform.position.x, 2);
        Assert.Equal(y, c.transform.position.y, 2);
    }

    [Fact]
    public void CheckpointsSpawnRespawnAndEndThePrologue()
    {
        SceneManager.LoadScene("Prologue");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        Scenes.Block("Ledge", new Vector2(24, 9), new Vector2(20, 1));
        Corpse corpsePrefab = Scenes.CorpsePrefab();
        Prisoner_Prologue prefab = Scenes.PrisonerPrefab<Prisoner_Prologue, Control_Prologue>(corpsePrefab);
        Scenes.SpearTopAt(new Vector2(5.5f, -0.2f), new Vector2(0.4f, 0.6f));
        Prisoner npc = Object.Instantiate(Scenes.PrisonerPrefab<Prisoner_Prologue_In_Water, Control_Prologue_In_Water>(corpsePrefab),
            new Vector3(14, 9.9f, 0), Quaternion.identity);
        // Only the first log point gets true as its first flag, and only the last gets true as its
        // second. The test shows the first spawns the prisoner and the last ends the prologue.
        LogPoint first = Scenes.LogPointAt(new Vector2(0, 0.5f), prefab, true, false);
        LogPoint second = Scenes.LogPointAt(new Vector2(3, 0.5f), prefab, false, false);
        LogPoint last = Scenes.LogPointAt(new Vector2(8, 0.5f), prefab, false, true);

        EngineHost.Step(40);
        Prisoner_Prologue pri = Object.FindObjectOfType<Prisoner_Prologue>();
        AssertAt(0, -0.1f, pri);
        Assert.Same(first, LogPoint.LATEST_LOG_POINT);
        Assert.NotNull(ProCamera2D.Instance.GetCameraTarget(pri.transform));

        WalkUntil(1, () => pri.transform.position.x > 2.4f);
        Assert.Same(second, LogPoint.LATEST_LOG_POINT);
        // The in-water prisoner stays still until the player passes x 4.2.
        Assert.Equal(0f, npc.rigidbody2D.velocity.x);

        WalkUntil(1, () => pri.transform.position.x > 4.2f);
        EngineHost.Step();
        Assert.True(npc.rigidbody2D.velocity.x > 0 && npc.transform.position.x > 14);
        WalkUntil(1, () => pri.GetCurrentState() == StateManager.PrisonerStateEnum.DIED);
        Assert.NotNull(Object.FindObjectOfType<Corpse>());
        EngineHost.Step(40);
        // Forty steps after the death, the prisoner stands at the second log point, x 3. It is
        // still the only Prisoner_Prologue, and the same reference is alive again.
        Assert.Equal(StateManager.PrisonerStateEnum.GROUND, pri.GetCurrentState());
        AssertAt(3, -0.1f, pri);
        Assert.Single(Object.FindObjectsOfType<Prisoner_Prologue>());

        WalkUntil(1, () => pri.transform.position.x > 3.8f);
        // Jump stays held so the walk can clear the spear at x 5.5 on its way to the last log
        // point at x 8.
        EngineHost.PressButton("Jump");
        WalkUntil(1, () => PlayerPrefs.GetInt("PrologueHasPass") == 1);
        Assert.Same(last, LogPoint.LATEST_LOG_POINT);
        // Reaching the end disables every Control, the in-water prisoner's included, and starts
        // EndPrologueAnimation.
        Assert.All(Object.FindObjectsOfType<Control>(), c => Assert.False(c.enabled));
        Assert.True(last.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("EndPrologueAnimation"));

        // Escape is sent directly instead of waiting for the animation. The unlock and the
        // MainMenu load are both visible right after it.
        last.SendMessage("Escape");
        Assert.Equal(1, PlayerPrefs.GetInt("S1-1IsUnlock"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
