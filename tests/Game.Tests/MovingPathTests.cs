using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The moving path (PrisonerMovingPath, the pause menu's show-path toggle).</summary>
public class PrisonerMovingPathTests : EngineTest
{
    /// <summary>Opens the pause menu, sets the path toggle as a click would, and closes the menu.</summary>
    static void ShowPath(bool on)
    {
        PrisonerLevel.Tap("Pause");
        PauseMenu menu = Object.FindObjectOfType<PauseMenu>();
        menu.transform.Find("Path_Toggle").GetComponent<Toggle>().isOn = on;
        menu.SetShowPath();
        PrisonerLevel.Tap("Cancel");
        EngineHost.Step();
    }

    [Fact]
    public void ThePathGrowsWhileShownRestartsAtRespawnAndHidesWhenOff()
    {
        try
        {
            Prisoner pri = PrisonerLevel.Build<Control>(new Vector2(0, 0.5f));
            Scenes.SpearTopAt(new Vector2(3, -0.2f), new Vector2(0.4f, 0.6f));
            LineRenderer line = pri.Get_movingPath().GetComponent<LineRenderer>();
            Assert.False(line.enabled);
            ShowPath(true);
            Assert.True(line.enabled);

            EngineHost.SetAxis("Horizontal", 1);
            EngineHost.Step();
            int before = line.numPositions;
            EngineHost.Step(9);
            Vector3 reached = pri.transform.position;
            EngineHost.Step();
            Assert.Equal(before + 10, line.numPositions);
            // Each fixed step adds where the physics step before left the prisoner
            Assert.Equal(reached, line.GetPosition(line.numPositions - 1));

            // Into the spear tip; the new prisoner's path starts at the door
            Assert.True(PrisonerLevel.StepUntil(pri, StateManager.PrisonerStateEnum.DIED) > 0);
            EngineHost.SetAxis("Horizontal", 0);
            Assert.True(line.numPositions > 50);
            Assert.True(PrisonerLevel.StepUntil(pri, StateManager.PrisonerStateEnum.GROUND) > 0);
            Assert.InRange(line.numPositions, 1, 10);
            Assert.Equal(0f, line.GetPosition(0).x);

            ShowPath(false);
            Assert.False(line.enabled);
        }
        finally
        {
            Prisoner.IsShowMovingPath = false;
        }
    }
}
