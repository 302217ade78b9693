/*
 * Drives whole scene flows (hub, a level, pause menu, loading journal and the way back) by loading
 * scenes and letting Build add the managers, floor, doors and prisoner on every load. Each test
 * steps frames and feeds buttons, keys and axes through EngineHost, then checks Time.timeScale,
 * PlayerPrefs, the transition state, UI sprites and the active scene. EnterLoadedScene plays the
 * journal's clip-end messages and a key to finish a load, and _loads records each loaded scene so
 * the restart test can count loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using State = TransitionScene.TransitionState;

/// <summary>
/// The hub, a level, the pause menu, the loading journal and the way back.
/// Scenes are built on SceneManager.sceneLoaded, as the start builds them.
/// </summary>
public class LevelFlowTests : EngineTest, IDisposable
{
    /// <summary>
    /// Scene names in load order, one entry per sceneLoaded call.
    /// </summary>
    private readonly List<string> _loads = new List<string>();
    /// <summary>
    /// Hub x for the room prisoner; the default 0 puts it at the S1 door, and 8 puts it at the S2
    /// door.
    /// </summary>
    private float _hubX;

    public LevelFlowTests()
    {
        // Subscribing here means every load during a test, including those the game starts, is
        // built by Build.
        SceneManager.sceneLoaded += Build;
    }

    /// <summary>
    /// The class lists IDisposable again, so this Dispose is the one called through the interface;
    /// it unsubscribes, clears the static path flag the pause test turns on, then runs the base
    /// reset.
    /// </summary>
    public new void Dispose()
    {
        SceneManager.sceneLoaded -= Build;
        Prisoner.IsShowMovingPath = false;
        base.Dispose();
    }

    private void Build(Scene scene, LoadSceneMode mode)
    {
        _loads.Add(scene.name);
        Scenes.Managers();
        // The loading screen is built only when no LoadingUI instance exists, so a later load does
        // not add a second one.
        if (!LoadingUI.instance) Scenes.LoadingScreen();
        Scenes.Block("Floor", new Vector2(0, -1), new Vector2(40, 1));
        // The hub gets the room prisoner at _hubX, the level picker and two chapter doors; any
        // other scene gets a debug text, an exit door at x 3 and a prisoner door.
        if (scene.name == "MainMenu")
        {
            Object.Instantiate(Scenes.PrisonerPrefab<Prisoner_LvRoom, Control_LvRoom>(Scenes.CorpsePrefab()),
                new Vector3(_hubX, 0, 0), Quaternion.identity);
            Scenes.Pad();
            Scenes.HubDoor<LevelDoor_S1>(new Vector2(0, 0), 3);
            Scenes.HubDoor<LevelDoor_S2>(new Vector2(8, 0), 3);
            return;
        }
        new GameObject("DebugText", typeof(RectTransform)).AddComponent<Text>().gameObject.AddComponent<DebugText>();
        Scenes.ExitDoor(new Vector2(3, 0));
        Scenes.Door(new Vector2(0, 0.5f), Scenes.PrisonerPrefab<Prisoner, Control>(Scenes.CorpsePrefab()));
    }

    private static void Open(string scene)
    {
        SceneManager.LoadScene(scene);
        // 60 frames let the scene's prisoner spawn before the test looks for it.
        EngineHost.Step(60);
    }

    private static void Tap(KeyCode key)
    {
        EngineHost.PressKey(key);
        EngineHost.ReleaseKey(key);
        EngineHost.Step();
    }

    private static void Press(string button)
    {
        EngineHost.PressButton(button);
        EngineHost.ReleaseButton(button);
        EngineHost.Step();
    }

    /// <summary>Presses an axis to one side for a frame, the given number of times.</summary>
    private static void Move(string axis, float side, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            EngineHost.SetAxis(axis, side);
            EngineHost.Step();
            EngineHost.SetAxis(axis, 0);
        }
    }

    private static State Transition => TransitionScene.GetInstance().GetTransitionState();

    private static string ActiveScene => SceneManager.GetActiveScene().name;

    private static T Part<T>(Component root, string path) where T : Component
    {
        // Transform.Find returns null for a missing path, so a wrong path fails here with a null
        // reference.
        return root.transform.Find(path).GetComponent<T>();
    }

    /// <summary>The journal's intro clip ends, a key is pressed, and the Enter clip's event loads the scene.</summary>
    private static void EnterLoadedScene()
    {
        // The order matters: the intro end readies the journal, the key moves it to Enter, and the
        // EnterNextScene message loads the scene.
        LoadingUI.instance.SendMessage("OnShowIntroAnimEnd");
        Tap(KeyCode.Return);
        LoadingUI.instance.SendMessage("EnterNextScene");
        EngineHost.Step(60);
    }

    private static void Die(int times)
    {
        for (int i = 0; i < times; i++)
        {
            Object.FindObjectOfType<Prisoner>().DieBeyondBorder();
            // Waiting 40 frames lets the next prisoner spawn before the next call looks for one.
            EngineHost.Step(40);
        }
    }

    [Fact]
    public void PauseMenuFreezesSavesSettingsResumesAndReturns()
    {
        Open("S1-1");
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        AudioSource bgm = Part<AudioSource>(AudioSystem.GetInstance(), "BGM");

        // Pausing stops time, disables the prisoner's control and lowers the music to 0.5.
        Press("Pause");
        AudioSource ui = Part<AudioSource>(AudioSystem.GetInstance(), "UI_Audio");
        PauseMenu menu = Object.FindObjectOfType<PauseMenu>();
        Assert.Equal(0f, Time.timeScale);
        Assert.False(pri.control.enabled);
        Assert.Equal(0.5f, bgm.volume);

        // Counted from the row the menu opens on: one down, two lefts on the BGM slider, then one
        // down leave the SFX mark selected, the BGM mark normal, and the move sound playing.
        Move("Vertical", -1);
        Move("Horizontal", -1, 2);
        Move("Vertical", -1);
        Assert.Equal("sfxSelect", Part<Image>(menu, "sfxMark").sprite.name);
        Assert.Equal("bgmNormal", Part<Image>(menu, "bgmMark").sprite.name);
        Assert.Equal("UI_MOVE", ui.clip.name);
        Assert.True(ui.isPlaying);

        // One left on SFX, then two more rows down to row 4, whose Submit saves Music 0.8 and SFX
        // 0.9 and turns the path display on; the music stays at the paused 0.5.
        Move("Horizontal", -1);
        Move("Vertical", -1, 2);
        Press("Submit");
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("MusicVolume"), 4);
        Assert.Equal(0.9f, PlayerPrefs.GetFloat("SFXVolume"), 4);
        Assert.Equal(1, PlayerPrefs.GetInt("ShowPath"));
        Assert.True(Prisoner.IsShowMovingPath);
        Assert.Equal(0.5f, bgm.volume);

        // Four rows up lead back to row 0, which resumes: the menu is gone, time and control
        // return, and the saved volumes apply.
        Move("Vertical", 1, 4);
        Press("Submit");
        Assert.Null(Object.FindObjectOfType<PauseMenu>());
        Assert.Equal(1f, Time.timeScale);
        Assert.True(pri.control.enabled);
        Assert.Equal(0.8f, bgm.volume, 4);
        Assert.Equal(0.9f, ui.volume, 4);

        Press("Pause");
        // A reopened menu reads the saved values back into its sliders and toggle; row 3 mutes,
        // saving Mute = 1 and silencing the music at once.
        menu = Object.FindObjectOfType<PauseMenu>();
        Assert.Equal(0.8f, Part<Slider>(menu, "BGM_Slider").value, 4);
        Assert.Equal(0.9f, Part<Slider>(menu, "SFX_Slider").value, 4);
        Assert.True(Part<Toggle>(menu, "Path_Toggle").isOn);
        Move("Vertical", -1, 3);
        Press("Submit");
        Assert.Equal(1, PlayerPrefs.GetInt("Mute"));
        Assert.Equal(0f, bgm.volume);

        // Cancel closes the menu; in the reopened menu row 5 leads back to the hub through the
        // loading journal.
        Press("Cancel");
        Assert.Null(Object.FindObjectOfType<PauseMenu>());
        Press("Pause");
        Move("Vertical", -1, 5);
        Press("Submit");
        Assert.Equal(1f, Time.timeScale);
        EnterLoadedScene();
        Assert.Equal("MainMenu", ActiveScene);
    }

    [Fact]
    public void HubDoorBrowsesUnlockedLevelsAndEntersAfterTheBasketRises()
    {
        // The prefs mark S1-1 as passed with its extra done and S1-2 as unlocked; S1-3 has no key.
        PlayerPrefs.SetInt("S1-1HasPass", 1);
        PlayerPrefs.SetInt("S1-1FinishExtra", 1);
        PlayerPrefs.SetInt("S1-2IsUnlock", 1);
        Open("MainMenu");
        DisplayPad pad = Object.FindObjectOfType<DisplayPad>();
        LevelDoor_S1 door = Object.FindObjectOfType<LevelDoor_S1>();
        GameObject panel = pad.transform.Find("Pad").gameObject;
        Assert.False(panel.activeSelf);
        Assert.True(door.transform.Find("Tip").gameObject.activeSelf);

        // Submit at the door opens the pad on Level_2, pauses time and shows no lock.
        Press("Submit");
        Assert.True(panel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Level_2", Part<Image>(pad, "Pad/LevelImage").sprite.name);
        Assert.False(Part<Image>(pad, "Pad/LockMark").enabled);

        // Two right taps end on the locked Level_3, where Submit leaves the pad open and starts no
        // transition.
        Tap(KeyCode.RightArrow);
        Tap(KeyCode.RightArrow);
        Assert.Equal("Level_3", Part<Image>(pad, "Pad/LevelImage").sprite.name);
        Assert.True(Part<Image>(pad, "Pad/LockMark").enabled);
        Press("Submit");
        Assert.True(panel.activeSelf);
        Assert.Equal(State.NORMAL, Transition);

        // Three left taps end on Level_1, showing the pass mark, the done-extra image and its
        // intro text.
        Tap(KeyCode.LeftArrow);
        Tap(KeyCode.LeftArrow);
        Tap(KeyCode.LeftArrow);
        Assert.Equal("Level_1", Part<Image>(pad, "Pad/LevelImage").sprite.name);
        Assert.True(Part<Image>(pad, "Pad/PassMark").enabled);
        Assert.Equal("ExtraDone_1", Part<Image>(pad, "Pad/ExtraImage").sprite.name);
        Assert.Equal("The spears guard the way out.", Part<Text>(pad, "Pad/Intro").text);

        Press("Cancel");
        Assert.False(panel.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // After Cancel, reopening starts on Level_2 again rather than where browsing stopped.
        Press("Submit");
        Assert.Equal("Level_2", Part<Image>(pad, "Pad/LevelImage").sprite.name);
        float y = door.transform.position.y;
        Press("Submit");
        Assert.False(panel.activeSelf);
        // Choosing closes the pad, and the basket rises more than 1 unit in 50 frames while the
        // transition is still NORMAL; it turns to LOADING within the next 60.
        EngineHost.Step(50);
        Assert.True(door.transform.position.y > y + 1);
        Assert.Equal(State.NORMAL, Transition);
        EngineHost.Step(60);
        Assert.Equal(State.LOADING, Transition);
        EnterLoadedScene();
        Assert.Equal("S1-2", ActiveScene);
    }

    [Fact]
    public void ChapterTwoDoorPlaysItsAnimationBeforeLoading()
    {
        PlayerPrefs.SetInt("S2-1IsUnlock", 1);
        // Places the hub prisoner at the S2 door, x 8.
        _hubX = 8;
        Open("MainMenu");
        Animator animator = Object.FindObjectOfType<LevelDoor_S2>().GetComponent<Animator>();

        // The first Submit opens the pad, the second picks the level and starts EnterGame on
        // animator layer 1; loading begins within 80 frames.
        Press("Submit");
        Press("Submit");
        Assert.True(animator.GetCurrentAnimatorStateInfo(1).IsName("EnterGame"));
        Assert.Equal(State.NORMAL, Transition);
        EngineHost.Step(80);
        Assert.Equal(State.LOADING, Transition);

        // Once a level is chosen the door reads no keys: Submit on the journal opens no picker
        Press("Submit");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Object.FindObjectOfType<DisplayPad>().transform.Find("Pad").gameObject.activeSelf);
        EnterLoadedScene();
        Assert.Equal("S2-1", ActiveScene);
    }

    [Fact]
    public void LoadingJournalBlocksInputAndEntersOnAKeyAfterItsIntro()
    {
        Open("S1-1");
        Prisoner pri = Object.FindObjectOfType<Prisoner>();
        float x = pri.transform.position.x;

        // Starting the load directly puts the transition into LOADING with the journal on
        // ShowIntro.
        TransitionScene.GetInstance().LoadScene("S1-2", false);
        LoadingUI loading = LoadingUI.instance;
        Animator animator = loading.GetComponent<Animator>();
        Assert.Equal(State.LOADING, Transition);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("ShowIntro"));
        string photo = Part<Image>(loading, "Photo").sprite.name;
        Assert.DoesNotContain("_0", photo);
        string[] parts = { "Partner", "Creature", "Collection" };
        // The section is found from the photo's prefix: sections up to and including it have their
        // left bookmark on, later ones their right, and only its left bookmark uses the select
        // sprite. If no prefix matched, the index would be -1 and every section would be expected
        // on the right.
        int shown = Array.FindIndex(parts, p => photo.StartsWith(p));
        for (int i = 0; i < parts.Length; i++)
        {
            Assert.Equal(i <= shown, Part<Image>(loading, parts[i] + "BookmarkL").enabled);
            Assert.Equal(i > shown, Part<Image>(loading, parts[i] + "BookmarkR").enabled);
            Assert.Equal(parts[i] + (i == shown ? "BookmarkSelect" : "Bookmark"),
                Part<Image>(loading, parts[i] + "BookmarkL").sprite.name);
        }

        // During the intro, a held walk axis and a Return tap over 20 frames move neither the
        // prisoner nor the scene.
        EngineHost.SetAxis("Horizontal", 1);
        Tap(KeyCode.Return);
        EngineHost.Step(20);
        Assert.Equal(x, pri.transform.position.x, 3);
        Assert.Equal("S1-1", ActiveScene);

        loading.SendMessage("OnShowIntroAnimEnd");
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("ReadyEnter"));
        Tap(KeyCode.Return);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Enter"));
        // The scene is active as soon as EnterNextScene runs, in ENTER_SET with no prisoner yet;
        // one frame later it is NORMAL, and 40 more spawn a prisoner.
        loading.SendMessage("EnterNextScene");
        EngineHost.SetAxis("Horizontal", 0);
        Assert.Equal("S1-2", ActiveScene);
        Assert.Equal(State.ENTER_SET, Transition);
        Assert.Null(Object.FindObjectOfType<Prisoner>());
        EngineHost.Step();
        Assert.Equal(State.NORMAL, Transition);
        EngineHost.Step(40);
        Assert.NotNull(Object.FindObjectOfType<Prisoner>());

        TransitionScene.GetInstance().ReturnHome();
        EnterLoadedScene();
        Assert.Equal("MainMenu", ActiveScene);
    }

    [Fact]
    public void HudShowsNameAndDeathsAndRestartsOnceButNotAfterCompletion()
    {
        Open("S1-1");
        GameSceneUI hud = GameSceneUI.GetInstance();
        Image ones = Part<Image>(hud, "EscapeInfo/Death_Count/Death_A");
        Image tens = Part<Image>(hud, "EscapeInfo/Death_Count/Death_B");
        Assert.Equal("S1-1", Part<Text>(hud, "LevelName").text);
        // Seven deaths show in the ones digit alone; 16 more make 23, shown as 2 and 3 with the
        // tens digit enabled.
        Die(7);
        Assert.Equal("Number_7", ones.sprite.name);
        Assert.False(tens.enabled);
        Die(16);
        Assert.Equal("Number_3", ones.sprite.name);
        Assert.True(tens.enabled);
        Assert.Equal("Number_2", tens.sprite.name);

        // R starts a restart, and the second R during loading adds no load, so _loads holds just
        // the first open and the restart.
        Tap(KeyCode.R);
        Assert.Equal(State.LOADING, Transition);
        Tap(KeyCode.R);
        EnterLoadedScene();
        Assert.Equal(new[] { "S1-1", "S1-1" }, _loads);
        Assert.Equal("Number_0", Part<Image>(GameSceneUI.GetInstance(), "EscapeInfo/Death_Count/Death_A").sprite.name);

        // After completion, R adds no reload of the level, and Restart_Game leads to the hub
        // instead.
        LevelManager.GetInstance().CompleteLevel();
        Tap(KeyCode.R);
        GameSceneUI.GetInstance().Restart_Game();
        EnterLoadedScene();
        Assert.Equal(new[] { "S1-1", "S1-1", "MainMenu" }, _loads);
    }

    [Fact]
    public void EscapeDoorCompletesTheLevelSavesProgressAndReturnsToHub()
    {
        Open("S1-1");
        // One death, then 150 frames walking right reach the exit door at x 3.
        Die(1);
        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.Step(150);
        EngineHost.SetAxis("Horizontal", 0);

        Assert.Equal(StateManager.PrisonerStateEnum.ESCAPE, Object.FindObjectOfType<Prisoner>().GetCurrentState());
        Assert.True(LevelManager.GetInstance().Get_isComplete());
        Assert.True(Playing(EscapeDoor.GetInstance().gameObject, EventBase.EventType.ESCAPE));
        // With one death the run earns the pass and the extra, unlocks S1-2 and leaves S1-3
        // locked.
        LevelInformation level = new LevelInformation("S1-1");
        LevelInformation next = new LevelInformation("S1-2");
        Assert.True(level.Get_hasPass());
        Assert.True(level.Get_doneExtra());
        Assert.True(next.Get_isUnlock());
        Assert.False(new LevelInformation("S1-3").Get_isUnlock());

        Assert.Equal(State.LOADING, Transition);
        EnterLoadedScene();
        Assert.Equal("MainMenu", ActiveScene);
    }

    [Fact]
    public void WorseRunKeepsThePassAndEarnsNoExtra()
    {
        PlayerPrefs.SetInt("S1-1HasPass", 1);
        Open("S1-1");
        // With four deaths, completing keeps the earlier pass and unlocks S1-2 but writes no extra
        // key; since one death earned it, the limit for S1-1 lies between one and four deaths.
        Die(4);
        LevelManager.GetInstance().CompleteLevel();

        Assert.Equal(1, PlayerPrefs.GetInt("S1-1HasPass"));
        Assert.False(PlayerPrefs.HasKey("S1-1FinishExtra"));
        Assert.Equal(1, PlayerPrefs.GetInt("S1-2IsUnlock"));
    }

    [Fact]
    public void DebugTextShowsTheSpawnedPrisoner()
    {
        Open("S1-1");
        Text text = Object.FindObjectOfType<DebugText>().GetComponent<Text>();
        // The debug text lists the prisoner's state and velocity; one frame after DieBeyondBorder
        // it reads DIED.
        Assert.Contains("State: GROUND", text.text);
        Assert.Contains("Velocity", text.text);
        Object.FindObjectOfType<Prisoner>().DieBeyondBorder();
        EngineHost.Step();
        Assert.Contains("State: DIED", text.text);
    }
}
