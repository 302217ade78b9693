/*
 * Covers a prisoner's death on a spear tip: the corpse it leaves, the death-count digits in the
 * scene UI, and the door bringing the same Prisoner object back. Level builds the scene, which the
 * rewind tests also use, and waits for the door to put out the prisoner. Digit reads one count
 * image by name. The second test checks which death calls take effect, which are counted and which
 * leave a corpse.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Spear top, corpse, death count and respawn at the door (StateManager, Corpse, StartDoor).</summary>
public class PrisonerDeathTests : EngineTest
{
    /// <summary>A floor, the ID cards, a spear tip at x 3 and the door at x 0; the prisoner on the floor.</summary>
    internal static Prisoner Level()
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        Scenes.IdCard("A body is a step.");
        Scenes.SpearTopAt(new Vector2(3, -0.2f), new Vector2(0.4f, 0.6f));
        Scenes.Door(new Vector2(0, 0.5f), Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab()));
        // Sixty steps give the door time to put out the prisoner. FindObjectOfType would return
        // null if none existed yet.
        EngineHost.Step(60);
        return Object.FindObjectOfType<Prisoner>();
    }

    internal static Image Digit(string name)
    {
        // The tests read a digit by its sprite name: Number_1 after one death, Number_2 after two.
        return GameSceneUI.GetInstance().transform.Find("EscapeInfo/Death_Count/" + name).GetComponent<Image>();
    }

    [Fact]
    public void SpearTopKillsLeavesAWeaponCorpseAndTheDoorBringsANewPrisoner()
    {
        Prisoner pri = Level();
        Text firstCard = pri.prisonerNameText;
        Assert.False(string.IsNullOrEmpty(firstCard.text));

        EngineHost.SetAxis("Horizontal", 1);
        Assert.True(PrisonerLevel.StepUntil(pri, StateManager.PrisonerStateEnum.DIED) > 0);
        EngineHost.SetAxis("Horizontal", 0);
        Corpse corpse = Object.FindObjectOfType<Corpse>();
        // The corpse appears where the prisoner stood at death and is parented to the root object
        // named Scene, not to the prisoner.
        Assert.Equal(Corpse.CorpseState.WEAPON, corpse.Get_corpsesState());
        Assert.Equal(pri.transform.position, corpse.transform.position);
        Assert.Same(GameObject.Find("Scene").transform, corpse.transform.parent);
        Assert.True(pri.transform.position.x > 2);
        Assert.Equal("Number_1", Digit("Death_A").sprite.name);
        Assert.False(Digit("Death_B").enabled);
        Assert.True(Playing(pri.gameObject, EventBase.EventType.CORPSE_DIE_WEAPON));
        // The dead prisoner is hidden by a zero scale and a disabled collider rather than
        // destroyed, which is why the same reference later comes back alive.
        Assert.Equal(Vector3.zero, pri.transform.localScale);
        Assert.False(pri.collider2D.enabled);

        // The door's open time is 0.5 s
        EngineHost.Step(20);
        Assert.Equal(StateManager.PrisonerStateEnum.DIED, pri.GetCurrentState());
        // It is still DIED after 20 steps and must reach GROUND within the next 20. It comes back
        // at the door's x 0 with its scale and collider restored and a new name card.
        Assert.InRange(PrisonerLevel.StepUntil(pri, StateManager.PrisonerStateEnum.GROUND), 1, 20);
        Assert.Equal(0f, pri.transform.position.x, 3);
        Assert.Equal(Vector3.one, pri.transform.localScale);
        Assert.True(pri.collider2D.enabled);
        Assert.NotSame(firstCard, pri.prisonerNameText);
        Assert.False(string.IsNullOrEmpty(pri.prisonerNameText.text));
        // The respawn neither adds nor removes a corpse.
        Assert.Single(Object.FindObjectsOfType<Corpse>());

        // The corpse has come to rest beside the spear (x 3), and the new prisoner stands on it
        Assert.Equal(0f, corpse.rigidbody2D.velocity.x);
        // The corpse stopped between x 3.2 and 4, past the tip at 3. Dropping the prisoner 0.3 to
        // its right and 1 above makes it land on the corpse.
        Assert.InRange(corpse.transform.position.x, 3.2f, 4f);
        pri.transform.position = corpse.transform.position + new Vector3(0.3f, 1);
        Assert.True(PrisonerLevel.StepUntil(pri, StateManager.PrisonerStateEnum.GROUND) > 0);
        Assert.Contains(corpse.gameObject, pri.StandOnObject);
    }

    [Fact]
    public void OnlyALivingMortalPrisonerDiesAndOnlySomeDeathsLeaveACorpse()
    {
        Prisoner pri = Level();
        // athanasy keeps the prisoner alive for 60 steps of walking into the tip.
        pri.athanasy = true;
        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.Step(60);
        EngineHost.SetAxis("Horizontal", 0);
        EngineHost.Step();
        Assert.True(pri.transform.position.x > 2.6f);
        Assert.NotEqual(StateManager.PrisonerStateEnum.DIED, pri.GetCurrentState());

        // Still inside the tip: the next contact step kills once mortal
        pri.athanasy = false;
        EngineHost.Step();
        Assert.Equal(StateManager.PrisonerStateEnum.DIED, pri.GetCurrentState());
        // DieDrown returns null on a prisoner that is already dead and adds neither a corpse nor a
        // count.
        Assert.Null(pri.DieDrown());
        Assert.Single(Object.FindObjectsOfType<Corpse>());
        Assert.Equal("Number_1", Digit("Death_A").sprite.name);

        EngineHost.Step(30);
        // Thirty steps later, DieBeyondBorder returns null and makes no corpse, yet the count goes
        // to 2. This death is counted without leaving a body.
        Assert.Null(pri.DieBeyondBorder());
        Assert.Equal(StateManager.PrisonerStateEnum.DIED, pri.GetCurrentState());
        Assert.Single(Object.FindObjectsOfType<Corpse>());
        Assert.Equal("Number_2", Digit("Death_A").sprite.name);
    }
}
