using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Hub life.</summary>
public class HubLifeTests : EngineTest
{
    [Fact]
    public void FollowersFollowAndJumpInAChainAndTheNotebookGirlBrowses()
    {
        SceneManager.LoadScene("MainMenu");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        Scenes.Block("Ledge", new Vector2(-3, 1.7f), new Vector2(4, 1));
        Prisoner_LvRoom pri = Scenes.HubPrisoner(new Vector2(-3, 2.6f));

        List<Rigidbody2D> followers = Followers(pri);

        GameObject girl = Scenes.Inactive("NoteGirl");
        girl.transform.position = new Vector2(3, 0);
        BoxCollider2D range = girl.AddComponent<BoxCollider2D>();
        range.size = new Vector2(2, 6);
        range.isTrigger = true;
        Note note = girl.AddComponent<Note>();
        Animator girlAnimator = girl.AddComponent<Animator>();
        GameObject ui = Scenes.UIChild("NoteUI", girl.transform);
        foreach (string tab in new[] { "partnerL", "partnerR", "creatureL", "creatureR", "collectionL", "collectionR" })
        {
            Scenes.Set(note, "_" + tab.Substring(0, tab.Length - 1) + "Button" + tab[tab.Length - 1], Scenes.UIChild(tab, ui.transform).AddComponent<Button>());
        }
        Image photo = Scenes.UIChild("Photo", ui.transform).AddComponent<Image>();
        Sprite[] partners = { Scenes.Art("Partner_0"), Scenes.Art("Partner_1") };
        Sprite creature = Scenes.Art("Creature_0"), collection = Scenes.Art("Collection_0");
        Scenes.Set(note, "_photoImage", photo);
        Scenes.Set(note, "_animator", girlAnimator);
        Scenes.Set(note, "_partnerPhotoList", new List<Sprite>(partners));
        Scenes.Set(note, "_creaturePhotoList", new List<Sprite> { creature });
        Scenes.Set(note, "_collectionPhotoList", new List<Sprite> { collection });
        Scenes.Set(note, "_sleepProb", 1f);
        girl.SetActive(true);

        // Up on the ledge the player is out of level and out of range: no one moves, she sleeps on.
        EngineHost.SetAxis("Vertical", -1);
        EngineHost.Step(30);
        EngineHost.SetAxis("Vertical", 0);
        Assert.Equal(4f, followers[0].position.x, 3);
        Assert.True(girlAnimator.GetCurrentAnimatorStateInfo(0).IsName("Sleep"));

        // Down on the floor beside her, the followers gather round within their offset.
        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.Step(125);
        EngineHost.SetAxis("Horizontal", 0);
        EngineHost.Step(250);
        float x = pri.transform.position.x;
        Assert.InRange(x, 2.2f, 3.8f);
        foreach (Rigidbody2D f in followers) Assert.InRange(f.position.x, x - 0.8f, x + 0.8f);

        JumpsInAChain(followers);
        EngineHost.Step(60);

        // Down in range: she wakes and stands with page 0 of PARTNER; the player is held.
        EngineHost.SetAxis("Vertical", -1);
        EngineHost.Step();
        EngineHost.SetAxis("Vertical", 0);
        Assert.True(girlAnimator.GetCurrentAnimatorStateInfo(0).IsName("Wake Up"));
        Assert.Same(partners[0], photo.sprite);
        girl.SendMessage("OnStandUpAnimEnd");
        Assert.True(girlAnimator.GetCurrentAnimatorStateInfo(1).IsName("Show UI"));
        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.Step(10);
        EngineHost.SetAxis("Horizontal", 0);
        Assert.Equal(x, pri.transform.position.x, 2);

        // Pages stop at the ends; sections go down and up in order, each from its page 0.
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);
        Assert.Same(partners[1], photo.sprite);
        Press(KeyCode.A);
        Assert.Same(partners[0], photo.sprite);
        Press(KeyCode.DownArrow);
        Press(KeyCode.S);
        Assert.Same(collection, photo.sprite);
        Assert.True(ui.transform.Find("collectionL").gameObject.activeSelf && !ui.transform.Find("collectionR").gameObject.activeSelf);
        Press(KeyCode.DownArrow);
        Press(KeyCode.UpArrow);
        Assert.Same(creature, photo.sprite);

        // Cancel hides the notebook and ignores keys; after the clips she sits down and the player moves again.
        EngineHost.PressButton("Cancel");
        EngineHost.Step();
        EngineHost.ReleaseButton("Cancel");
        Assert.True(girlAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hide UI"));
        Press(KeyCode.UpArrow);
        Assert.Same(creature, photo.sprite);
        girl.SendMessage("OnHideUIAnimEnd");
        Assert.True(girlAnimator.GetCurrentAnimatorStateInfo(0).IsName("Sit Down"));
        girl.SendMessage("OnSitDownAnimEnd");
        Assert.True(girlAnimator.GetCurrentAnimatorStateInfo(0).IsName("Draw"));
        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.Step(10);
        Assert.True(pri.transform.position.x > x + 0.3f);

        // A later visit: the followers of the first are gone, and the new ones jump in a chain again.
        EngineHost.SetAxis("Horizontal", 0);
        SceneManager.LoadScene("MainMenu");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        pri = Scenes.HubPrisoner(new Vector2(3, 0));
        followers = Followers(pri);
        EngineHost.Step(250);
        JumpsInAChain(followers);
    }

    /// <summary>Three followers on the floor from x 4 that pass through the player and each other, as the hub's layers let them.</summary>
    static List<Rigidbody2D> Followers(Prisoner_LvRoom pri)
    {
        var followers = new List<Rigidbody2D>();
        for (int i = 0; i < 3; i++)
        {
            GameObject go = Scenes.Inactive("Follower" + i);
            go.transform.position = new Vector2(4 + i, -0.2f);
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.6f);
            go.AddComponent<Animator>();
            Follower follower = go.AddComponent<Follower>();
            Scenes.Set(follower, "_whatIsGround", (LayerMask)(1 << Scenes.GroundLayer));
            Scenes.Set(follower, "_followY", 2.5f);
            go.SetActive(true);
            followers.Add(body);
            foreach (Rigidbody2D other in followers) Physics2D.IgnoreCollision(go.GetComponent<Collider2D>(), other == body ? pri.collider2D : other.GetComponent<Collider2D>());
        }
        return followers;
    }

    /// <summary>The player jumps: each follower leaps one interval after the one ahead.</summary>
    static void JumpsInAChain(List<Rigidbody2D> followers)
    {
        var leapt = new int[3];
        EngineHost.PressButton("Jump");
        for (int frame = 1; frame <= 60; frame++)
        {
            EngineHost.Step();
            EngineHost.ReleaseButton("Jump");
            for (int i = 0; i < 3; i++) if (leapt[i] == 0 && followers[i].velocity.y > 1) leapt[i] = frame;
        }
        Assert.True(leapt[0] > 0 && leapt[1] - leapt[0] >= 12 && leapt[2] - leapt[1] >= 12);
    }

    static void Press(KeyCode key)
    {
        EngineHost.PressKey(key);
        EngineHost.Step();
        EngineHost.ReleaseKey(key);
    }
}
