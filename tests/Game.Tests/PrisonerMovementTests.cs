using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The level a prisoner test plays in: managers, a floor and a start door holding the prisoner.</summary>
static class PrisonerLevel
{
    public static Prisoner Build<TControl>(Vector2 door, int frames = 60) where TControl : Control
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        Scenes.Door(door, Scenes.PrisonerPrefab<Prisoner, TControl>(Scenes.CorpsePrefab()));
        EngineHost.Step(frames);
        return Object.FindObjectOfType<Prisoner>();
    }

    /// <summary>Presses a button for one frame.</summary>
    public static void Tap(string button)
    {
        EngineHost.PressButton(button);
        EngineHost.Step();
        EngineHost.ReleaseButton(button);
    }

    /// <summary>Steps one frame at a time until the prisoner is in the state; the frames it took.</summary>
    public static int StepUntil(Prisoner pri, StateManager.PrisonerStateEnum state, int limit = 200)
    {
        for (int i = 1; i <= limit; i++)
        {
            EngineHost.Step();
            if (pri.GetCurrentState() == state) return i;
        }
        return -1;
    }
}

/// <summary>Moving the prisoner (Control and its variants, Prisoner, StateManager).</summary>
public class PrisonerMovementTests : EngineTest
{
    [Fact]
    public void WalksJumpsWithTheBufferAndLands()
    {
        Prisoner pri = PrisonerLevel.Build<Control>(new Vector2(0, 0.5f));
        Assert.Equal(StateManager.PrisonerStateEnum.GROUND, pri.GetCurrentState());

        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.Step(5);
        Assert.Equal(pri.Get_speed(), pri.rigidbody2D.velocity.x);
        Assert.True(pri.spriteRenderer.transform.localScale.x > 0);
        Assert.True(Playing(pri.gameObject, EventBase.EventType.PRI_WALK));
        EngineHost.SetAxis("Horizontal", -1);
        EngineHost.Step();
        Assert.True(pri.spriteRenderer.transform.localScale.x < 0);
        EngineHost.SetAxis("Horizontal", 0);
        EngineHost.Step();

        // A plain jump, to learn how many frames a jump lasts
        PrisonerLevel.Tap("Jump");
        Assert.True(Playing(pri.gameObject, EventBase.EventType.PRI_JUMP));
        int airFrames = PrisonerLevel.StepUntil(pri, StateManager.PrisonerStateEnum.GROUND);
        Assert.True(airFrames > 20);
        Assert.True(Playing(pri.gameObject, EventBase.EventType.PRI_LAND));

        // Pressed 0.1 s before landing: jumps again on landing, once
        Assert.Equal(2, Jumps(pri, airFrames - 5, 3 * airFrames));
        // Pressed 0.2 s before landing: still within the 0.3 s buffer
        Assert.Equal(2, Jumps(pri, airFrames - 10, 3 * airFrames));
        // Pressed 0.4 s before landing: the press has run out
        Assert.Equal(1, Jumps(pri, airFrames - 20, 3 * airFrames));
    }

    [Fact]
    public void EntersAndLeavesAWindZone()
    {
        Prisoner pri = PrisonerLevel.Build<Control>(new Vector2(0, 0.5f));
        pri.EnterWindZone();
        Assert.True(pri.Get_isInWindZone());
        pri.ExitWindZone();
        Assert.False(pri.Get_isInWindZone());
    }

    [Fact]
    public void StandsHalfOverAnEdgeAndJumpsIntoTheAirFriction()
    {
        // The floor ends at x 20: the centre is past it, half the body still on it
        Prisoner pri = PrisonerLevel.Build<Control>(new Vector2(20.1f, 0.5f));
        Assert.Equal(StateManager.PrisonerStateEnum.GROUND, pri.GetCurrentState());
        Assert.Equal("Ground", pri.collider2D.sharedMaterial.name);
        PrisonerLevel.Tap("Jump");
        Assert.Equal(StateManager.PrisonerStateEnum.AIR, pri.GetCurrentState());
        Assert.True(pri.rigidbody2D.velocity.y > 0);
        Assert.Equal("Air", pri.collider2D.sharedMaterial.name);
    }

    [Fact]
    public void FallingPastTheDieVelocityWarnsThenKillsOnLanding()
    {
        // The door hangs 8 m above the floor
        Prisoner pri = PrisonerLevel.Build<Control>(new Vector2(0, 8), 30);
        int frames = 0;
        while (!Playing(pri.gameObject, EventBase.EventType.PRI_OVER_SPEED) && frames++ < 200) EngineHost.Step();
        Assert.Equal(StateManager.PrisonerStateEnum.AIR, pri.GetCurrentState());
        Assert.True(pri.rigidbody2D.velocity.y <= -pri.Get_dieVelocity());

        Assert.True(PrisonerLevel.StepUntil(pri, StateManager.PrisonerStateEnum.DIED) > 0);
        Corpse corpse = Object.FindObjectOfType<Corpse>();
        Assert.Equal(Corpse.CorpseState.FALLEN, corpse.Get_corpsesState());
        Assert.True(corpse.transform.position.y < 0);
        Assert.True(Playing(pri.gameObject, EventBase.EventType.CORPSE_DIE_FALLEN));
    }

    [Fact]
    public void CantMoveGroundSteersOnlyInTheAir()
    {
        Prisoner pri = PrisonerLevel.Build<Control_Cant_Move_Ground>(new Vector2(0, 0.5f));
        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.Step(5);
        Assert.Equal(0f, pri.rigidbody2D.velocity.x);
        PrisonerLevel.Tap("Jump");
        EngineHost.Step();
        Assert.Equal(pri.Get_speed(), pri.rigidbody2D.velocity.x);
    }

    [Fact]
    public void SecondControlWaitsForAnotherAndTakesInputOnlyWhileDeadOrRewinding()
    {
        Prisoner second = PrisonerLevel.Build<Control_Second>(new Vector2(0, 0.5f));
        second.DieWithWeapon();
        PrisonerLevel.Tap("Jump");
        Assert.False(second.control.Get_jumpButtonDown());

        // With a second control it takes input while its prisoner is dead
        Prisoner first = Object.Instantiate(Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab()), new Vector3(-5, 0), Quaternion.identity);
        PrisonerLevel.Tap("Jump");
        Assert.True(second.control.Get_jumpButtonDown());

        // Alive again, standing on its corpse: none, until Space held makes the first control rewind
        Assert.True(PrisonerLevel.StepUntil(second, StateManager.PrisonerStateEnum.GROUND) > 0);
        EngineHost.SetAxis("Horizontal", 1);
        PrisonerLevel.Tap("Jump");
        EngineHost.Step(5);
        Assert.Equal(first.Get_speed(), first.rigidbody2D.velocity.x);
        Assert.Equal(0f, second.rigidbody2D.velocity.x);
        Assert.Equal(StateManager.PrisonerStateEnum.GROUND, second.GetCurrentState());
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step(3);
        Assert.Equal(TimeManager.TimeMode.LOAD, TimeManager.GetInstance().GetLoadState());
        Assert.Equal(second.Get_speed(), second.rigidbody2D.velocity.x);
    }

    /// <summary>Taps Jump, taps it again after the given frames, plays on to the total; the jumps made.</summary>
    static int Jumps(Prisoner pri, int secondTap, int frames)
    {
        int jumps = 0;
        float before = pri.rigidbody2D.velocity.y;
        for (int i = 0; i < frames; i++)
        {
            if (i == 0 || i == secondTap) PrisonerLevel.Tap("Jump");
            else EngineHost.Step();
            float now = pri.rigidbody2D.velocity.y;
            if (now > 3 && before <= 3) jumps++;
            before = now;
        }
        return jumps;
    }
}
