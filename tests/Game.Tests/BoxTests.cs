/*
 * Drives breakable boxes frame by frame in level S1-2: a prisoner comes out of a door, lands, and
 * the tests step the engine and check collider, sprite, sound and physics state at fixed frame
 * counts. The boxes cover a box that shakes under a standing prisoner and then breaks into debris
 * and frees a rail, ice boxes that break in a chain, auto boxes set off by a door shake, an
 * inflammable box that only fire breaks, the prisoner's stand-on list at a break, ice chains after
 * a level change, and a birth box that turns solid after a delay. The frame counts bracket each
 * change, so a change in any timing moves these windows.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Breakable boxes.</summary>
public class BoxTests : EngineTest
{
    /// <summary>
    /// Every test here except the level-change one starts from this scene: the level's managers, a
    /// narrator and a floor 40 wide centred at y -1.
    /// </summary>
    static void Level()
    {
        SceneManager.LoadScene("S1-2");
        Scenes.Managers();
        Scenes.Narrator();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
    }

    /// <summary>
    /// The prisoner prefab carries a corpse prefab, so a death such as DieFire can hand back a
    /// Corpse.
    /// </summary>
    static Prisoner PrisonerPrefab()
    {
        return Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab());
    }

    /// <summary>Ice boxes side by side from x 2, breaking in 0.5 s, one name as from one prefab.</summary>
    static DestroyIceBox[] IceRow(int count)
    {
        DestroyIceBox[] ice = new DestroyIceBox[count];
        for (int i = 0; i < count; i++)
        {
            // Boxes sit 0.64 apart, one box width, so three start at x 2, 2.64 and 3.28, and a box
            // at 3.92 is the next one along.
            ice[i] = Scenes.BreakableBox<DestroyIceBox>(new Vector2(2 + 0.64f * i, -0.18f));
            Scenes.Set(ice[i], "_destroyTime", 0.5f);
        }
        return ice;
    }

    [Fact]
    public void PlayerOnABoxShakesItThenItBreaksIntoDebrisAndDropsTheRail()
    {
        Level();
        // The rail starts kinematic at y 3, so it can only fall once the break turns it Dynamic.
        GameObject railObject = new GameObject("Rail");
        railObject.transform.position = new Vector3(0, 3, 0);
        Rigidbody2D rail = railObject.AddComponent<Rigidbody2D>();
        rail.bodyType = RigidbodyType2D.Kinematic;
        DestroyBox box = Scenes.BreakableBox<DestroyBox>(new Vector2(0, -0.18f),
            Scenes.BoxDebrisPrefab(1f, new Vector2(-0.16f, 0.16f), new Vector2(0.16f, -0.16f)));
        Scenes.Set(box, "_rail", rail);
        Scenes.Door(new Vector2(0, 1.2f), PrisonerPrefab());
        // The sprite's rest position, which every shake offset is measured from.
        Vector3 home = box.spriteRenderer.transform.position;

        // Waits at most 100 frames for the prisoner to land and set off the break, and stops as
        // soon as the box starts breaking.
        for (int i = 0; i < 100 && !box.isStartDestroy; i++) EngineHost.Step();
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        Assert.Contains(box.gameObject, pri.StandOnObject);
        bool shook = false;
        for (int i = 0; i < 10; i++)
        {
            EngineHost.Step();
            Vector3 offset = box.spriteRenderer.transform.position - home;
            shook |= offset != Vector3.zero;
            // The shake moves only the sprite, by at most 0.02 on each axis.
            Assert.True(Mathf.Abs(offset.x) <= 0.02f && Mathf.Abs(offset.y) <= 0.02f);
        }
        Assert.True(shook);

        // 135 frames in, the box still stands and no debris exists; 10 frames later it has broken,
        // so the break falls in that window.
        EngineHost.Step(135);
        Assert.True(box.collider2D.enabled);
        Assert.Null(Object.FindObjectOfType<BoxPiece>());
        EngineHost.Step(10);
        Assert.False(box.collider2D.enabled);
        Assert.False(box.spriteRenderer.gameObject.activeSelf);
        Assert.True(Playing(box.gameObject, EventBase.EventType.BOX_BREAK));
        Assert.Equal(RigidbodyType2D.Dynamic, rail.bodyType);
        Assert.DoesNotContain(box.gameObject, pri.StandOnObject);
        BoxPiece debris = Object.FindObjectOfType<BoxPiece>();
        // Debris appears at the box's own height, and its first piece flies left and the second
        // right.
        Assert.Equal(-0.18f, debris.transform.position.y, 3);
        SmallBoxPiece[] pieces = debris.GetComponentsInChildren<SmallBoxPiece>();
        Assert.True(pieces[0].rigidbody2D.velocity.x < 0 && pieces[1].rigidbody2D.velocity.x > 0);

        // 20 frames on, the rail has dropped and the prisoner stands on the floor at about y -0.1.
        EngineHost.Step(20);
        Assert.True(rail.transform.position.y < 3);
        Assert.Equal(StateManager.PrisonerStateEnum.GROUND, pri.GetCurrentState());
        Assert.Equal(-0.1f, pri.transform.position.y, 2);
        // After 35 more frames every piece is hidden and frozen as Static.
        EngineHost.Step(35);
        Assert.All(pieces, p => Assert.False(p.spriteRenderer.enabled));
        Assert.All(pieces, p => Assert.Equal(RigidbodyType2D.Static, p.rigidbody2D.bodyType));
    }

    [Fact]
    public void IceBreaksSpreadDoorShakeBreaksAutoBoxesAndOnlyFireBurns()
    {
        Level();
        AutoDestroyBox auto = Scenes.BreakableBox<AutoDestroyBox>(new Vector2(-3, -0.18f));
        DestroyIceBox[] ice = IceRow(3);
        InflammableBox besideIce = Scenes.BreakableBox<InflammableBox>(new Vector2(3.92f, -0.18f));
        InflammableBox inflammable = Scenes.BreakableBox<InflammableBox>(new Vector2(-6, -0.18f));
        Scenes.Set(inflammable, "_destroyTime", 0.5f);

        // The door is built inactive, so all its fields are set before its components run.
        GameObject doorObject = Scenes.Inactive("ShakingDoor");
        doorObject.transform.position = new Vector3(0, 1, 0);
        StartDoor door = doorObject.AddComponent<StartDoor>();
        door.animator = doorObject.AddComponent<Animator>();
        Scenes.Set(door, "_normalPlayer", PrisonerPrefab());
        Scenes.Set(door, "_timeLog", doorObject.AddComponent<StartDoorTimeLog>());
        // A shaking entrance with a CameraShake is what sets off the auto box, and the check right
        // after activation shows it has already started.
        Scenes.Set(door, "_shakeEnter", true);
        Scenes.Set(door, "_cameraShake", doorObject.AddComponent<CameraShake>());
        doorObject.SetActive(true);
        Assert.True(auto.isStartDestroy);

        EngineHost.Step(30);
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        // The prisoner walks right until the first ice box starts. The second has not started yet,
        // so the chain spreads with a delay.
        WalkUntil(1, () => ice[0].isStartDestroy);
        Assert.False(ice[1].isStartDestroy);
        // Each later ice box breaks within the next 40 frames, one after another, and by the third
        // the auto box is gone too.
        EngineHost.Step(30);
        Assert.False(ice[0].collider2D.enabled);
        Assert.True(Playing(ice[0].gameObject, EventBase.EventType.ICE_BREAK));
        Assert.True(ice[1].collider2D.enabled);
        EngineHost.Step(40);
        Assert.False(ice[1].collider2D.enabled);
        Assert.True(ice[2].collider2D.enabled);
        EngineHost.Step(40);
        Assert.False(ice[2].collider2D.enabled);
        Assert.True(auto.isDestroyed);
        Assert.True(Playing(auto.gameObject, EventBase.EventType.BOX_BREAK));
        // The chain reaches the inflammable box beside the ice: it neither burns nor throws
        System.IO.TextWriter stderr = System.Console.Error;
        // Everything written to Console.Error over these 20 frames lands here, so an empty string
        // means the chain reaching the box logged nothing.
        System.IO.StringWriter errors = new System.IO.StringWriter();
        System.Console.SetError(errors);
        EngineHost.Step(20);
        System.Console.SetError(stderr);
        Assert.Equal("", errors.ToString());
        Assert.True(besideIce.collider2D.enabled);

        // Walks left past x -5, then keeps pushing left. The prisoner stays at -5.38 against the
        // inflammable box at -6, and touching it starts nothing.
        WalkUntil(-1, () => pri.transform.position.x < -5f);
        EngineHost.SetAxis("Horizontal", -1);
        EngineHost.Step(10);
        Assert.Equal(-5.38f, pri.transform.position.x, 3);
        Assert.False(inflammable.isStartDestroy);
        // Only a fire death breaks it: 30 frames later the corpse is running in flames and the
        // box's collider is off.
        Corpse corpse = pri.DieFire();
        EngineHost.Step(30);
        Assert.Equal(Corpse.CorpseState.FIRE_RUN, corpse.Get_corpsesState());
        Assert.False(inflammable.collider2D.enabled);
        Assert.True(Playing(inflammable.gameObject, EventBase.EventType.ICE_BREAK));
    }

    [Fact]
    public void ABreakingBoxTakesItselfAndTheSceneOffTheStandOnList()
    {
        Level();
        DestroyBox box = Scenes.BreakableBox<DestroyBox>(new Vector2(0, -0.18f));
        Scenes.Set(box, "_destroyTime", 0.5f);
        // A solid block just right of the box, with the door at x 0.3 above both, so the prisoner
        // lands on both and the list holds 2.
        Scenes.Block("Scene", new Vector2(1, -0.18f), new Vector2(1.36f, 0.64f));
        Scenes.Door(new Vector2(0.3f, 1.2f), PrisonerPrefab());
        for (int i = 0; i < 100 && !box.isStartDestroy; i++) EngineHost.Step();
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        Assert.Equal(2, pri.StandOnObject.Count);
        // Read at the break, before the disabled collider's contact exit reaches the prisoner
        int listedAtBreak = -1;
        box.breakEvent += (sender, type) => listedAtBreak = pri.StandOnObject.Count;
        EngineHost.Step(40);
        // Zero, not one, so the break also removes the scene block next to the box from the list.
        Assert.Equal(0, listedAtBreak);
    }

    [Fact]
    public void AfterAnEscapeTheNextIceLevelsChainSpreads()
    {
        // Runs S1-1 and then S1-2 in one process, so the second pass starts right after the first
        // level is escaped.
        foreach (string level in new[] { "S1-1", "S1-2" })
        {
            SceneManager.LoadScene(level);
            Scenes.Managers();
            // The loading screen is built only when no LoadingUI instance exists.
            if (!LoadingUI.instance) Scenes.LoadingScreen();
            Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
            DestroyIceBox[] ice = IceRow(2);
            Scenes.Door(new Vector2(0, 0.5f), PrisonerPrefab());
            EngineHost.Step(30);
            WalkUntil(1, () => ice[0].isStartDestroy);
            EngineHost.Step(70);
            // The second ice box is broken 70 frames after the first started, so the chain has
            // spread in this level too.
            Assert.False(ice[1].collider2D.enabled);
            // Completes the level and enters the next scene, and one more step lets that
            // transition run before the next level loads.
            LevelManager.GetInstance().CompleteLevel();
            TransitionScene.GetInstance().EnterNextScene();
            EngineHost.Step();
        }
    }

    [Fact]
    public void BirthBoxTurnsSolidOnlyAfterThePlayerHasStayedOutForItsDelay()
    {
        Level();
        // Both colliders are 0.64 square: the trigger senses the prisoner and the solid one starts
        // disabled.
        GameObject go = Scenes.Inactive("BirthBox");
        go.transform.position = new Vector3(0, -0.18f, 0);
        BoxCollider2D trigger = go.AddComponent<BoxCollider2D>();
        trigger.size = new Vector2(0.64f, 0.64f);
        trigger.isTrigger = true;
        BoxCollider2D solid = go.AddComponent<BoxCollider2D>();
        solid.size = new Vector2(0.64f, 0.64f);
        solid.enabled = false;
        Animator animator = go.AddComponent<Animator>();
        BirthBox birth = go.AddComponent<BirthBox>();
        Scenes.Set(birth, "delayTime", 1f);
        Scenes.Set(birth, "collider2D", solid);
        Scenes.Set(birth, "animator", animator);
        go.SetActive(true);
        Scenes.Door(new Vector2(-2, 1), PrisonerPrefab());
        EngineHost.Step(30);
        Prisoner pri = Object.FindObjectOfType<Prisoner>();

        // Walks out of the box to x 0.7 and back into it at 0.3. 60 frames later it is still not
        // solid, because the prisoner is inside.
        WalkUntil(1, () => pri.transform.position.x > 0.7f);
        EngineHost.Step(10);
        WalkUntil(-1, () => pri.transform.position.x < 0.3f);
        EngineHost.Step(60);
        Assert.False(solid.enabled);

        // Out at -0.7 the delay runs. The collider is still off after 45 frames and on after 55,
        // and the animator's startBirth is set.
        WalkUntil(-1, () => pri.transform.position.x < -0.7f);
        EngineHost.Step(45);
        Assert.False(solid.enabled);
        EngineHost.Step(10);
        Assert.True(solid.enabled);
        Assert.True(animator.GetBool("startBirth"));
    }
}
