/*
 * Drives level S1-1's narration through engine steps and checks the typewriter's text, alpha and
 * picture against the narrator's state. Level builds the scene and returns the typewriter. Touch
 * makes a box see a prisoner by dropping a Player-tagged trigger on it. The first test follows the
 * narration from its first line, through a line held until a box breaks, to a death narration. The
 * second turns on picture mode through a private field and watches the picture fade.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Narration from the level's XML timeline, picture mode and death narrations.</summary>
public class NarrationTests : EngineTest
{
    /// <summary>
    /// The typing checks are paced against this line's length at ten steps per letter.
    /// </summary>
    private const string First = "Another morning in the cells.";

    private static TypewriterText Level()
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        return Scenes.Narrator();
    }

    /// <summary>A player-tagged trigger put on the box, as a prisoner walking into it.</summary>
    private static void Touch(Component target)
    {
        GameObject hand = new GameObject("Hand") { tag = "Player" };
        hand.transform.position = target.transform.position;
        hand.AddComponent<BoxCollider2D>().isTrigger = true;
    }

    [Fact]
    public void TimelineTypesLettersHoldsTheBoxLineAndADeathNarrates()
    {
        TypewriterText typewriter = Level();
        NarratorSystem narrator = NarratorSystem.GetInstance();
        DestroyBox box = Scenes.BreakableBox<DestroyBox>(new Vector2(5, -0.18f), Scenes.BoxDebrisPrefab(10f, Vector2.zero));
        Scenes.Door(new Vector2(-5, 0.5f), Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab()));

        EngineHost.Step(3);
        // Letters come ten steps apart: 'A' is shown by step 3 and 'An' by step 13.
        Assert.Equal("A", typewriter.text.text);
        EngineHost.Step(10);
        Assert.Equal("An", typewriter.text.text);
        EngineHost.Step(10 * First.Length);
        Assert.Equal(First, typewriter.text.text);

        // Past the second slot's time and the first line's end: the BOX_BREAK line waits.
        EngineHost.Step(300);
        // The narrator has moved to slot 1 but is waiting, so the old text is kept and only its
        // alpha drops to 0.
        Assert.Equal(1, narrator.currNarratorNum);
        Assert.Equal(NarratorSystem.Narrator_State.WAIT_NORMAL, narrator.narratorState);
        Assert.Equal(First, typewriter.text.text);
        Assert.Equal(0f, typewriter.text.color.a);

        Touch(box);
        // The box breaks between 140 and 160 steps after the touch, and only then does the waiting
        // line start typing at full alpha.
        EngineHost.Step(140);
        Assert.False(box.isDestroyed);
        Assert.Equal(First, typewriter.text.text);
        EngineHost.Step(20);
        Assert.True(box.isDestroyed);
        Assert.Equal("S", typewriter.text.text);
        Assert.Equal(1f, typewriter.text.color.a);

        // The line ends; a prisoner dies on a spear and a death group plays from its first line.
        EngineHost.Step(350);
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        Scenes.SpearTopAt(pri.transform.position, new Vector2(0.4f, 0.6f));
        EngineHost.Step(3);
        Assert.Equal(StateManager.PrisonerStateEnum.DIED, pri.GetCurrentState());
        // currNarratorNum holds -1 once the death narration plays, and the first letter may be
        // either T or N.
        Assert.Equal(-1, narrator.currNarratorNum);
        Assert.True(typewriter.text.text == "T" || typewriter.text.text == "N", typewriter.text.text);
    }

    [Fact]
    public void PictureModeFadesThePictureInAndAgainOnADeath()
    {
        TypewriterText typewriter = Level();
        // showPictrue is set before any step, so the narrator starts in picture mode.
        Scenes.Set(NarratorSystem.GetInstance(), "showPictrue", true);
        Scenes.Door(new Vector2(0, 0.5f), Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab()));

        EngineHost.Step(3);
        Assert.Equal("Blank", typewriter.picture.sprite.name);
        Assert.Equal(new Vector2(4, 4), typewriter.picture.rectTransform.sizeDelta);
        Assert.Equal("", typewriter.text.text);
        // Alpha is sampled early so the next check proves a rise of at least 0.4 over 50 steps, to
        // no more than 0.6. Within another 60 steps it is back at 0.
        float early = typewriter.picture.color.a;
        EngineHost.Step(50);
        Assert.InRange(typewriter.picture.color.a, early + 0.4f, 0.6f);
        EngineHost.Step(60);
        Assert.Equal(0f, typewriter.picture.color.a);

        Object.FindObjectOfType<Prisoner>().DieWithWeapon();
        EngineHost.Step(3);
        Assert.Equal("Blank", typewriter.picture.sprite.name);
        // A death starts the same Blank picture fading in again from near 0.
        Assert.InRange(typewriter.picture.color.a, 0f, 0.1f);
        EngineHost.Step(50);
        Assert.InRange(typewriter.picture.color.a, 0.4f, 0.6f);
    }
}
