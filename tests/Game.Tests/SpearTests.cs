/*
 * Builds a right-pointing spear prefab and spear spawners in code, then steps the engine frame by
 * frame to check what spears do. Level loads the scene and its managers and adds a floor. Spawner
 * gives each spawner a fresh SpearPrefab and sets its private fields before SetActive, so the
 * component already has them when Unity wakes it. The first test checks when spawners fire and how
 * each spear is turned, locked and moving. The second checks that a spear holds a corpse on a
 * slider and a friction joint, and lets it go once its back end passes the corpse.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Spears (SpearSpawner, Spear); the ice spike's trigger drop is shown in RewindTests.</summary>
public class PrisonerSpearTests : EngineTest
{
    /// <summary>A right-pointing spear: its collider on the front half, "SpearBack" 1 behind its centre.</summary>
    static Spear SpearPrefab()
    {
        GameObject go = Scenes.Inactive("Spear");
        go.AddComponent<Rigidbody2D>().gravityScale = 0;
        BoxCollider2D shaft = go.AddComponent<BoxCollider2D>();
        shaft.size = new Vector2(0.5f, 0.2f);
        // A size of 0.5 centred at 0.75 spans local x 0.5 to 1.0, so only the front half of the
        // spear collides.
        shaft.offset = new Vector2(0.75f, 0);
        // The skewer test compares this child's world x with the corpse's x to know when the
        // corpse should come off.
        Scenes.Child("SpearBack", go.transform).transform.localPosition = new Vector2(-1, 0);
        Spear spear = go.AddComponent<Spear>();
        // The wall mask has only the ground layer's bit set.
        Scenes.Set(spear, "_whatIsWall", (LayerMask)(1 << Scenes.GroundLayer));
        EngineHost.MakePrefab(go);
        return spear;
    }

    static SpearSpawner Spawner(Vector2 position, Spear.Direction direction)
    {
        GameObject go = Scenes.Inactive("SpearSpawner");
        go.transform.position = position;
        SpearSpawner spawner = go.AddComponent<SpearSpawner>();
        Scenes.Set(spawner, "_spearPrefab", SpearPrefab());
        Scenes.Set(spawner, "_direction", direction);
        // With a 1 second interval, the test expects no spear after 45 frames, one per spawner
        // after 55, and a second from each within the next 50 frames.
        Scenes.Set(spawner, "_timeInterval", 1f);
        go.SetActive(true);
        return spawner;
    }

    static void Level()
    {
        SceneManager.LoadScene("S1-1");
        Scenes.Managers();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
    }

    [Fact]
    public void SpawnerFiresEachIntervalTurnedAndLockedToItsDirection()
    {
        Level();
        Spawner(new Vector2(-10, 3), Spear.Direction.RIGHT);
        Spawner(new Vector2(10, 0), Spear.Direction.UP);
        EngineHost.Step(45);
        Assert.Empty(Object.FindObjectsOfType<Spear>());
        EngineHost.Step(10);
        Spear[] spears = Object.FindObjectsOfType<Spear>();
        Assert.Equal(2, spears.Length);
        foreach (Spear spear in spears)
        {
            Rigidbody2D body = spear.GetComponent<Rigidbody2D>();
            // The UP spear stays at x 10, so a negative x can only be the RIGHT spawner's spear.
            if (spear.transform.position.x < 0)
            {
                Assert.Equal(0f, spear.transform.eulerAngles.z);
                // Each direction freezes rotation and the cross axis, so RIGHT locks Y and UP
                // locks X.
                Assert.Equal(RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY, body.constraints);
                Assert.Equal(new Vector2(10, 0), body.velocity);
                Assert.True(spear.transform.position.x > -10 && spear.transform.position.y == 3);
            }
            else
            {
                Assert.Equal(90f, spear.transform.eulerAngles.z);
                Assert.Equal(RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX, body.constraints);
                Assert.Equal(new Vector2(0, 10), body.velocity);
                Assert.True(spear.transform.position.y > 0 && spear.transform.position.x == 10);
            }
        }
        EngineHost.Step(50);
        // Four spears means two shots from each spawner.
        Assert.Equal(4, Object.FindObjectsOfType<Spear>().Length);
    }

    [Fact]
    public void SpearSkewersACorpseOnJointsAndDropsItPastItsBackEnd()
    {
        Level();
        // The corpse sits at the spawner's height of -0.35, so the level shaft runs straight into
        // it.
        Corpse corpse = Object.Instantiate(Scenes.CorpsePrefab(), new Vector3(0, -0.35f), Quaternion.identity);
        corpse.Init(null, Corpse.CorpseState.WEAPON, Vector2.zero);
        Spawner(new Vector2(-3, -0.35f), Spear.Direction.RIGHT);
        EngineHost.Step(52);
        Spear spear = Object.FindObjectOfType<Spear>();
        // One counter serves both waiting loops, which caps the whole wait at 40 frames.
        int frames = 0;
        while (!spear.GetComponent<SliderJoint2D>() && frames++ < 20) EngineHost.Step();
        SliderJoint2D slider = spear.GetComponent<SliderJoint2D>();
        FrictionJoint2D friction = spear.GetComponent<FrictionJoint2D>();
        Assert.Same(corpse.rigidbody2D, slider.connectedBody);
        Assert.Equal(0f, slider.angle);
        Assert.Same(corpse.rigidbody2D, friction.connectedBody);
        Assert.Equal(10f, friction.maxForce);

        // The spear runs on through the body; past its back end the body falls off
        while (spear.transform.Find("SpearBack").position.x <= corpse.transform.position.x && frames++ < 40)
        {
            Assert.NotNull(spear.GetComponent<SliderJoint2D>());
            // The spear's height never changes while it carries the body, because its Y position
            // is frozen.
            Assert.Equal(-0.35f, spear.transform.position.y);
            EngineHost.Step();
        }
        // One more step after the back end passes gives the spear time to remove both joints.
        EngineHost.Step();
        Assert.Null(spear.GetComponent<SliderJoint2D>());
        Assert.Null(spear.GetComponent<FrictionJoint2D>());
        // The corpse is let go close to where it started, between x -0.1 and 0.3.
        Assert.InRange(corpse.transform.position.x, -0.1f, 0.3f);
        EngineHost.Step(10);
        // After the drop, ten more frames pass without a new slider joint appearing.
        Assert.Null(spear.GetComponent<SliderJoint2D>());
    }
}
