/*
 * Plays three prisoners through a level with an ID card and skins, checking each living prisoner's
 * card fields before killing it with DieWithWeapon. Then it checks the collected card fronts and
 * backs and how the flip button switches between them, and ends by checking the shape of
 * RandomName's output.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Each prisoner's ID card, skin and the card backs; RandomName's three lists.</summary>
public class IdentityTests : EngineTest
{
    [Fact]
    public void EachPrisonerGetsACardBacksUnlockAndTheButtonFlips()
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        // The two strings become the texts of the two card backs.
        PrisonerIDCard card = Scenes.IdCard("Hold Space.", "A body is a step.");
        Scenes.Door(new Vector2(0, 0.5f), Scenes.Skins(Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab())));
        EngineHost.Step(60);
        Prisoner pri = Object.FindObjectOfType<Prisoner>();

        // Collects the name on each living prisoner's card in order, to match against the card
        // fronts afterwards.
        string[] names = { };
        for (int i = 0; i < 3; i++)
        {
            Assert.Same(card.transform, pri.prisonerNameText.transform.parent.parent);
            Assert.Equal(pri.prisonerName, pri.prisonerNameText.text);
            Assert.Contains(pri.prisonerName[0], "王陈温芮李张刘杨赵孙吴");
            Assert.Contains(pri.prisonerChargeNameText.text, new[] { "盗窃罪", "诈骗罪", "越狱罪", "偷吃罪" });
            Assert.StartsWith("Photo_", pri.prisonerPhoto.sprite.name);
            Assert.True(pri.prisonerSkinManager.GetComponent<SpriteRenderer>().enabled);
            names = names.Append(pri.prisonerNameText.text).ToArray();
            pri.DieWithWeapon();
            // Dying hides the skin renderer; the 40 frames after it let the door spawn the next
            // prisoner.
            Assert.False(pri.prisonerSkinManager.GetComponent<SpriteRenderer>().enabled);
            EngineHost.Step(40);
        }

        GameObject[] fronts = Cards(card, "CardFront");
        GameObject[] backs = Cards(card, "CardBack");
        // Four fronts: one for each of the three dead prisoners plus one for the fourth, living
        // one; the first three carry the recorded names in order.
        Assert.Equal(4, fronts.Length);
        Assert.Equal(2, backs.Length);
        Assert.Equal(names, fronts.Take(3).Select(f => f.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text));
        Assert.All(fronts, f => Assert.True(f.activeSelf));
        Assert.All(backs, b => Assert.False(b.activeSelf));
        Assert.Equal("Hold Space.", backs[0].transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.False(backs[0].transform.Find("Image").gameObject.activeSelf);

        PrisonerIDCardButton button = Object.FindObjectOfType<PrisonerIDCardButton>();
        button.ChangeCardType();
        Assert.All(fronts, f => Assert.False(f.activeSelf));
        Assert.All(backs, b => Assert.True(b.activeSelf));
        button.ChangeCardType();
        Assert.All(fronts, f => Assert.True(f.activeSelf));
        Assert.All(backs, b => Assert.False(b.activeSelf));

        // A new card while the backs show turns the fronts up; the next press shows the backs again
        button.ChangeCardType();
        pri.DieWithWeapon();
        EngineHost.Step(40);
        fronts = Cards(card, "CardFront");
        Assert.All(fronts, f => Assert.True(f.activeSelf));
        button.ChangeCardType();
        Assert.All(fronts, f => Assert.False(f.activeSelf));
        // The new front is turned up, yet the next press shows the backs again.
        Assert.True(backs[0].activeSelf);

        // Each name is a three-character prefix from one list followed by one character from each
        // of two others, five in all.
        foreach (string name in RandomName.GetRandomName(6))
        {
            Assert.Equal(5, name.Length);
            Assert.Contains(name.Substring(0, 3), new[] { "沉默的", "勇敢的", "倒霉的" });
            Assert.Contains(name[3], "老小大");
            Assert.Contains(name[4], "王陈李");
        }
        // A count of zero gives an empty result.
        Assert.Empty(RandomName.GetRandomName(0));
    }

    private static GameObject[] Cards(PrisonerIDCard card, string prefix)
    {
        // Enumerating a Transform yields only its direct children, so only cards placed directly
        // under the ID card are counted.
        return card.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.name.StartsWith(prefix)).ToArray();
    }
}
