using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Com.LuisPedroFonseca.ProCamera2D;

/// <summary>
/// Builds scene objects and prefabs from the game's own classes, the way a scene load would:
/// objects that need fields before Awake are built inactive, filled, then activated. Art and clips
/// are blank placeholders named for what they stand for.
/// </summary>
public static class Scenes
{
    public const int GroundLayer = 8;
    public const int PlayerLayer = 9;
    /// <summary>Corpses: a step for the prisoner (in its ground mask), not a wall for spears.</summary>
    public const int CorpseLayer = 10;

    #region Basics

    public static GameObject Inactive(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject UIChild(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    public static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    public static T Set<T>(T target, string field, object value)
    {
        EngineHost.SetField(target, field, value);
        return target;
    }

    /// <summary>A solid static block (ground or wall) on the ground layer.</summary>
    public static GameObject Block(string name, Vector2 position, Vector2 size, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.layer = GroundLayer;
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().size = size;
        return go;
    }

    #endregion

    #region Managers

    /// <summary>The AudioSystem with its AudioSource prefab and one named clip per sound.</summary>
    public static AudioSystem Audio()
    {
        GameObject sourcePrefab = Inactive("AudioSource");
        AudioSource source = sourcePrefab.AddComponent<AudioSource>();
        EngineHost.MakePrefab(sourcePrefab);

        GameObject go = Inactive("AudioSystem");
        AudioSystem audio = go.AddComponent<AudioSystem>();
        EngineHost.SetField(audio, "_audioSourcePrefab", source);
        foreach (System.Reflection.FieldInfo clip in typeof(AudioSystem).GetFields())
        {
            if (clip.FieldType == typeof(AudioClip)) clip.SetValue(audio, new AudioClip { name = clip.Name });
        }
        go.SetActive(true);
        return audio;
    }

    /// <summary>The HUD: level name text and the two death digits with their ten number sprites.</summary>
    public static GameSceneUI Hud()
    {
        GameObject go = Inactive("GameSceneUI");
        GameObject escapeInfo = UIChild("EscapeInfo", go.transform);
        GameObject deathCount = UIChild("Death_Count", escapeInfo.transform);
        UIChild("Death_A", deathCount.transform).AddComponent<Image>();
        UIChild("Death_B", deathCount.transform).AddComponent<Image>();
        Text levelName = UIChild("LevelName", go.transform).AddComponent<Text>();
        GameSceneUI hud = go.AddComponent<GameSceneUI>();
        Sprite[] digits = new Sprite[10];
        for (int i = 0; i < 10; i++) digits[i] = Art("Number_" + i);
        Set(hud, "_numSprites", digits);
        Set(hud, "_lvlNameText", levelName);
        go.SetActive(true);
        return hud;
    }

    /// <summary>
    /// The pause menu prefab: continue, music and SFX sliders, mute and path toggles, return, marks;
    /// wired as its inspector would be (each control's event calls its handler, Up/Down walk the list).
    /// </summary>
    public static PauseMenu PauseMenuPrefab()
    {
        GameObject go = Inactive("PauseMenu");
        PauseMenu menu = go.AddComponent<PauseMenu>();
        Button continueButton = UIChild("Continue", go.transform).AddComponent<Button>();
        Slider music = UIChild("BGM_Slider", go.transform).AddComponent<Slider>();
        Slider sfx = UIChild("SFX_Slider", go.transform).AddComponent<Slider>();
        Toggle mute = UIChild("Mute_Toggle", go.transform).AddComponent<Toggle>();
        Toggle path = UIChild("Path_Toggle", go.transform).AddComponent<Toggle>();
        Button returnButton = UIChild("Return", go.transform).AddComponent<Button>();
        var controls = new (Selectable control, string field, UnityEventBase changed, string handler)[]
        {
            (continueButton, "_continueButton", continueButton.onClick, "ContinueButton"),
            (music, "_musicSlider", music.onValueChanged, "SetMusicVolume"),
            (sfx, "_sfxSlider", sfx.onValueChanged, "SetSFXVolume"),
            (mute, "_muteToggle", mute.onValueChanged, "SetMute"),
            (path, "_showPathToggle", path.onValueChanged, "SetShowPath"),
            (returnButton, "_returnButton", returnButton.onClick, "ReturnMainMenuButton"),
        };
        for (int i = 0; i < controls.Length; i++)
        {
            Set(menu, controls[i].field, controls[i].control);
            EngineHost.AddPersistentCall(controls[i].changed, menu, controls[i].handler);
            controls[i].control.navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = i > 0 ? controls[i - 1].control : null,
                selectOnDown = i + 1 < controls.Length ? controls[i + 1].control : null,
            };
        }
        foreach (string mark in new[] { "bgm", "sfx", "mute", "path" })
        {
            Set(menu, "_" + mark + "Mark", UIChild(mark + "Mark", go.transform).AddComponent<Image>());
            Set(menu, "_" + mark + "Normal", Art(mark + "Normal"));
            Set(menu, "_" + mark + "Select", Art(mark + "Select"));
        }
        EngineHost.MakePrefab(go);
        return menu;
    }

    /// <summary>
    /// What every scene holds: the "Scene" root, an AudioListener, the EventSystem, the HUD, the
    /// level manager, the time manager and the game manager with its pause menu; the AudioSystem
    /// and TransitionScene are made once and kept across scenes.
    /// </summary>
    public static void Managers()
    {
        new GameObject("Scene");
        new GameObject("AudioListener").AddComponent<AudioListener>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        if (!AudioSystem.GetInstance()) Audio();
        if (!TransitionScene.GetInstance()) new GameObject("TransitionScene").AddComponent<TransitionScene>();
        Hud();
        Camera();
        new GameObject("LevelManager").AddComponent<LevelManager>();
        new GameObject("TimeManager").AddComponent<TimeManager>();
        GameObject gameManager = Inactive("GameManager");
        Set(gameManager.AddComponent<GameManager>(), "_pauseMenuPrefab", PauseMenuPrefab());
        gameManager.SetActive(true);
    }

    /// <summary>The ProCamera2D camera with the game's ProCameraScript following one prisoner.</summary>
    public static ProCameraScript Camera()
    {
        GameObject go = Inactive("Main Camera");
        go.transform.position = new Vector3(0, 0, -10);
        go.AddComponent<ProCamera2D>();
        GameObject triggerZoom = Inactive("TriggerZoom");
        triggerZoom.AddComponent<ProCamera2DTriggerZoom>();
        EngineHost.MakePrefab(triggerZoom);
        ProCameraScript script = go.AddComponent<ProCameraScript>();
        Set(script, "_followFunctionType", ProCameraScript.followFunctionType.SINGLE);
        Set(script, "_proCamera2DTriggerZoomPrefab", triggerZoom);
        go.SetActive(true);
        return script;
    }

    #endregion

    #region Prisoner

    /// <summary>A PMSetting with high friction 1 and low 0, finding the ground layer.</summary>
    static PMSetting FrictionSetting(GameObject go)
    {
        PMSetting setting = go.AddComponent<PMSetting>();
        Set(setting, "_lowFrictionMaterial", new PhysicsMaterial2D("Low") { friction = 0 });
        Set(setting, "_highFrictionMaterial", new PhysicsMaterial2D("High") { friction = 1 });
        Set(setting, "_whatIsGround", (LayerMask)(1 << GroundLayer));
        return setting;
    }

    /// <summary>The corpse prefab: a body with a box collider, a sprite child and its PMSetting.</summary>
    public static Corpse CorpsePrefab()
    {
        GameObject go = Inactive("Corpse");
        go.tag = "Corpse";
        go.layer = CorpseLayer;
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.3f);
        SpriteRenderer sprite = Child("Sprite", go.transform).AddComponent<SpriteRenderer>();
        PMSetting setting = FrictionSetting(go);
        Corpse corpse = go.AddComponent<Corpse>();
        corpse.rigidbody2D = body;
        corpse.spriteRenderer = sprite;
        Set(corpse, "_pMSetting", setting);
        EngineHost.MakePrefab(go);
        return corpse;
    }

    /// <summary>
    /// A prisoner prefab of the given kind with its control: body, collider, "Body" child, sprite,
    /// animator, oxygen bar, friction manager, moving path, time log and the full idle list.
    /// </summary>
    public static TPrisoner PrisonerPrefab<TPrisoner, TControl>(Corpse corpsePrefab)
        where TPrisoner : Prisoner where TControl : Control
    {
        GameObject go = Inactive("Prisoner");
        go.tag = "Player";
        go.layer = PlayerLayer;
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.6f, 0.8f);
        GameObject bodyChild = Child("Body", go.transform);
        BoxCollider2D bodyShape = bodyChild.AddComponent<BoxCollider2D>();
        bodyShape.size = new Vector2(0.6f, 0.8f);
        bodyShape.enabled = false;
        SpriteRenderer sprite = Child("Sprite", go.transform).AddComponent<SpriteRenderer>();
        GameObject oxygenBar = Child("OxygenBar", go.transform);
        GameObject path = Child("MovingPath", go.transform);
        path.AddComponent<LineRenderer>();
        PrisonerMovingPath movingPath = path.AddComponent<PrisonerMovingPath>();

        PrisonerFrictionManager friction = go.AddComponent<PrisonerFrictionManager>();
        Set(friction, "_airMaterial", new PhysicsMaterial2D("Air") { friction = 0 });
        Set(friction, "_groundMaterial", new PhysicsMaterial2D("Ground") { friction = 0 });
        PrisonerTimeLog timeLog = go.AddComponent<PrisonerTimeLog>();
        Animator animator = go.AddComponent<Animator>();
        TPrisoner pri = go.AddComponent<TPrisoner>();
        pri.rigidbody2D = body;
        pri.collider2D = box;
        pri.animator = animator;
        pri.spriteRenderer = sprite;
        pri.oxygenBar = oxygenBar;
        pri.frictionManager = friction;
        Set(pri, "_movingPath", movingPath);
        Set(pri, "_timeLog", timeLog);
        Set(pri, "_whatIsGround", (LayerMask)(1 << GroundLayer | 1 << CorpseLayer));
        Set(pri, "_corpsePrefab", corpsePrefab);
        Set(pri, "_idleAnimationList", new List<string> { "DAMP", "BLINK", "EAT", "SHIVER", "LOOK" });
        pri.control = go.AddComponent<TControl>();
        EngineHost.MakePrefab(go);
        return pri;
    }

    /// <summary>The level's start door holding the prisoner prefab; it spawns the player when entered.</summary>
    public static StartDoor Door(Vector2 position, Prisoner prisonerPrefab)
    {
        GameObject go = Inactive("StartDoor");
        go.transform.position = position;
        StartDoor door = go.AddComponent<StartDoor>();
        door.animator = go.AddComponent<Animator>();
        door.spriteRenderer = go.AddComponent<SpriteRenderer>();
        Set(door, "_normalPlayer", prisonerPrefab);
        Set(door, "_timeLog", go.AddComponent<StartDoorTimeLog>());
        go.SetActive(true);
        return door;
    }

    /// <summary>
    /// The hub's prisoner (Prisoner_LvRoom with Control_LvRoom), placed in the scene rather than
    /// spawned by a door: the notebook girl and the followers look for it as they wake.
    /// </summary>
    public static Prisoner_LvRoom HubPrisoner(Vector2 position)
    {
        return Object.Instantiate(PrisonerPrefab<Prisoner_LvRoom, Control_LvRoom>(CorpsePrefab()), position, Quaternion.identity);
    }

    #endregion

    #region Narration and boxes

    /// <summary>
    /// The narration: a NarratorSystem reading the active level's XML and its TypewriterText box
    /// (a Text and a picture Image), each with its time log. Build it after Managers() and before
    /// anything that subscribes to the narrator (DestroyBox).
    /// </summary>
    public static TypewriterText Narrator()
    {
        GameObject system = Inactive("NarratorSystem");
        NarratorSystem narrator = system.AddComponent<NarratorSystem>();
        Set(narrator, "_timeLog", system.AddComponent<NarratorSystemTimeLog>());
        system.SetActive(true);

        GameObject go = new GameObject("TypewriterText", typeof(RectTransform));
        go.SetActive(false);
        TypewriterText typewriter = go.AddComponent<TypewriterText>();
        typewriter.text = UIChild("Text", go.transform).AddComponent<Text>();
        typewriter.picture = UIChild("Picture", go.transform).AddComponent<Image>();
        Set(typewriter, "nullSprite", Art("NullPicture"));
        Set(typewriter, "_timeLog", go.AddComponent<TypewriterTextTimeLog>());
        go.SetActive(true);
        return typewriter;
    }

    #endregion

    #region Level flow

    /// <summary>
    /// The loading journal, kept across scenes under the TransitionScene: an animator, the photo,
    /// three sections of photos (index 0 is never shown) and their left and right bookmarks.
    /// </summary>
    public static LoadingUI LoadingScreen()
    {
        GameObject go = Inactive("LoadingUI", TransitionScene.GetInstance().transform);
        go.AddComponent<Animator>();
        LoadingUI loading = go.AddComponent<LoadingUI>();
        Set(loading, "_background", UIChild("Background", go.transform).AddComponent<Image>());
        Set(loading, "_photoImage", UIChild("Photo", go.transform).AddComponent<Image>());
        foreach (string part in new[] { "Partner", "Creature", "Collection" })
        {
            string field = part.ToLower();
            Set(loading, "_" + field + "BookmarkL", UIChild(part + "BookmarkL", go.transform).AddComponent<Image>());
            Set(loading, "_" + field + "BookmarkR", UIChild(part + "BookmarkR", go.transform).AddComponent<Image>());
            Set(loading, "_normal" + part + "Bookmark", Art(part + "Bookmark"));
            Set(loading, "_select" + part + "Bookmark", Art(part + "BookmarkSelect"));
            List<Sprite> photos = new List<Sprite>();
            for (int i = 0; i < 3; i++) photos.Add(Art(part + "Photo_" + i));
            Set(loading, "_" + field + "PhotoList", photos);
        }
        go.SetActive(true);
        return loading;
    }

    /// <summary>The hub's level pad: a panel with the level picture, lock and pass marks, extra sprite and intro.</summary>
    public static DisplayPad Pad()
    {
        GameObject go = Inactive("DisplayPad");
        GameObject panel = UIChild("Pad", go.transform);
        DisplayPad pad = go.AddComponent<DisplayPad>();
        Set(pad, "_pad", panel);
        Set(pad, "_levelImage", UIChild("LevelImage", panel.transform).AddComponent<Image>());
        Set(pad, "_lockMark", UIChild("LockMark", panel.transform).AddComponent<Image>());
        Set(pad, "_passMark", UIChild("PassMark", panel.transform).AddComponent<Image>());
        Set(pad, "_extraImage", UIChild("ExtraImage", panel.transform).AddComponent<Image>());
        Set(pad, "_introText", UIChild("Intro", panel.transform).AddComponent<Text>());
        go.SetActive(true);
        return pad;
    }

    /// <summary>
    /// A hub chapter door (2 × 2 trigger, tip, one picture and a done / not-done extra sprite per
    /// level; S1's basket joint, S2's animator). The Control_LvRoom and the pad must be in the scene.
    /// </summary>
    public static TDoor HubDoor<TDoor>(Vector2 position, int levels) where TDoor : LevelDoor
    {
        GameObject go = Inactive(typeof(TDoor).Name);
        go.transform.position = position;
        BoxCollider2D trigger = go.AddComponent<BoxCollider2D>();
        trigger.size = new Vector2(2, 2);
        trigger.isTrigger = true;
        GameObject tip = Child("Tip", go.transform);
        TDoor door = go.AddComponent<TDoor>();
        List<Sprite> pictures = new List<Sprite>(), done = new List<Sprite>(), notDone = new List<Sprite>();
        for (int i = 1; i <= levels; i++)
        {
            pictures.Add(Art("Level_" + i));
            done.Add(Art("ExtraDone_" + i));
            notDone.Add(Art("ExtraNotDone_" + i));
        }
        Set(door, "_tipObject", tip);
        Set(door, "_displaySprite", pictures);
        Set(door, "_doneExtraSpriteList", done);
        Set(door, "_notDoneExtraSpriteList", notDone);
        if (door is LevelDoor_S1) Set(door, "_joint", go.AddComponent<DistanceJoint2D>());
        if (door is LevelDoor_S2) Set(door, "_animator", go.AddComponent<Animator>());
        go.SetActive(true);
        return door;
    }

    /// <summary>The level's escape door: a 1 × 2 trigger that the player walks into.</summary>
    public static EscapeDoor ExitDoor(Vector2 position)
    {
        GameObject go = Inactive("EscapeDoor");
        go.transform.position = position;
        BoxCollider2D trigger = go.AddComponent<BoxCollider2D>();
        trigger.size = new Vector2(1, 2);
        trigger.isTrigger = true;
        EscapeDoor door = go.AddComponent<EscapeDoor>();
        go.SetActive(true);
        return door;
    }

    #endregion

    #region Identity and the start's scenes

    /// <summary>A spear's deadly tip: a trigger of the given size that kills the player touching it.</summary>
    public static SpearTop SpearTopAt(Vector2 position, Vector2 size)
    {
        GameObject go = Inactive("SpearTop");
        go.transform.position = position;
        BoxCollider2D trigger = go.AddComponent<BoxCollider2D>();
        trigger.size = size;
        trigger.isTrigger = true;
        SpearTop top = go.AddComponent<SpearTop>();
        go.SetActive(true);
        return top;
    }

    /// <summary>
    /// The ID card stack (a TargetPosition, front cards with Name, Charge and Photo, back cards with
    /// Text and Image, one back per text given), its flip button and RandomInformation with three
    /// photos.
    /// </summary>
    public static PrisonerIDCard IdCard(params string[] backs)
    {
        GameObject front = new GameObject("CardFront", typeof(RectTransform));
        front.SetActive(false);
        UIChild("Name", front.transform).AddComponent<Text>();
        UIChild("Charge", front.transform).AddComponent<Text>();
        UIChild("Photo", front.transform).AddComponent<Image>();
        EngineHost.MakePrefab(front);
        GameObject back = new GameObject("CardBack", typeof(RectTransform));
        back.SetActive(false);
        UIChild("Text", back.transform).AddComponent<Text>();
        UIChild("Image", back.transform).AddComponent<Image>();
        EngineHost.MakePrefab(back);

        GameObject go = new GameObject("PrisonerIDCard", typeof(RectTransform));
        go.SetActive(false);
        UIChild("TargetPosition", go.transform);
        PrisonerIDCard card = go.AddComponent<PrisonerIDCard>();
        Set(card, "_cardBackTextContent", backs);
        Set(card, "_cardBackImageContent", new Sprite[0]);
        Set(card, "_xOff", new Vector2(-10, 10));
        Set(card, "_yOff", new Vector2(-10, 10));
        Set(card, "_rotationOff", new Vector2(-5, 5));
        Set(card, "_backPositionOff", new Vector3(0, -20, 0));
        Set(card, "_cardFrontPrefab", front);
        Set(card, "_cardBackPrefab", back);
        go.SetActive(true);
        GameObject button = UIChild("CardButton", go.transform);
        button.AddComponent<Button>();
        button.AddComponent<PrisonerIDCardButton>();

        GameObject info = Inactive("RandomInformation");
        Set(info.AddComponent<RandomInformation>(), "_photosBase", new[] { Art("Photo_0"), Art("Photo_1"), Art("Photo_2") });
        info.SetActive(true);
        return card;
    }

    /// <summary>
    /// The hub "MainMenu": floor and walls, the hub prisoner at x -4, the chapter-1 door (three
    /// levels) at x 2 with its pad, and the loading journal under the TransitionScene.
    /// </summary>
    public static void MainMenu()
    {
        Managers();
        if (!LoadingUI.instance) LoadingScreen();
        Block("Floor", new Vector2(0, -1), new Vector2(30, 1));
        Block("WallLeft", new Vector2(-8, 3), new Vector2(1, 8));
        Block("WallRight", new Vector2(8, 3), new Vector2(1, 8));
        Prisoner_LvRoom prisoner = HubPrisoner(new Vector2(-4, 0));
        ProCamera2D.Instance.AddCameraTarget(prisoner.transform);
        Pad();
        HubDoor<LevelDoor_S1>(new Vector2(2, 0.5f), 3);
    }

    /// <summary>
    /// The level "S1-1", left to right: wall, a breakable box at x -10, the start door at x -7, a
    /// spear tip at x -1, the escape door at x 6, wall; the narration and the ID cards.
    /// </summary>
    public static void Level()
    {
        Managers();
        Block("Floor", new Vector2(0, -1), new Vector2(30, 1));
        Block("WallLeft", new Vector2(-12, 3), new Vector2(1, 8));
        Block("WallRight", new Vector2(12, 3), new Vector2(1, 8));
        Narrator();
        IdCard("Hold Space to turn time back.", "A body is a step.", "The spears want one of you.");
        BreakableBox<DestroyBox>(new Vector2(-10, -0.18f), BoxDebrisPrefab(10f, Vector2.zero));
        SpearTopAt(new Vector2(-1, -0.2f), new Vector2(0.4f, 0.6f));
        ExitDoor(new Vector2(6, 0.5f));
        Door(new Vector2(-7, 0.5f), Skins(PrisonerPrefab<Prisoner, Control>(CorpsePrefab())));
    }

    /// <summary>Gives a prisoner prefab a skin manager on its sprite with two skins; returns the prefab.</summary>
    public static TPrisoner Skins<TPrisoner>(TPrisoner prefab) where TPrisoner : Prisoner
    {
        PrisonerSkinManager skins = prefab.spriteRenderer.gameObject.AddComponent<PrisonerSkinManager>();
        Set(skins, "_skinList", new List<Sprite> { Art("Skin_0"), Art("Skin_1") });
        prefab.prisonerSkinManager = skins;
        return prefab;
    }

    #endregion

    #region Box kinds and prologue checkpoints

    /// <summary>
    /// A debris prefab whose pieces sit at the given offsets from its centre, so a break pushes
    /// them apart; each piece hides destroyDelay seconds after the break.
    /// </summary>
    public static BoxPiece BoxDebrisPrefab(float destroyDelay, params Vector2[] pieceOffsets)
    {
        GameObject go = Inactive("BoxPieces");
        for (int i = 0; i < pieceOffsets.Length; i++)
        {
            GameObject piece = Child("Piece_" + i, go.transform);
            piece.transform.localPosition = pieceOffsets[i];
            Rigidbody2D body = piece.AddComponent<Rigidbody2D>();
            SpriteRenderer sprite = piece.AddComponent<SpriteRenderer>();
            sprite.sprite = Art("BoxPiece");
            SmallBoxPiece small = piece.AddComponent<SmallBoxPiece>();
            small.rigidbody2D = body;
            small.spriteRenderer = sprite;
            Set(small, "_timeLog", piece.AddComponent<BoxPieceTimeLog>());
        }
        BoxPiece pieces = go.AddComponent<BoxPiece>();
        Set(pieces, "_destroyDelay", destroyDelay);
        EngineHost.MakePrefab(go);
        return pieces;
    }

    /// <summary>
    /// A breakable box of any kind (DestroyIceBox, AutoDestroyBox, InflammableBox…) on the ground
    /// layer: body, 0.64 collider, sprite child, PMSetting, animator and BoxTimeLog, breaking into
    /// the given debris when there is one. Needs the AudioSystem and the NarratorSystem in the scene.
    /// </summary>
    public static TBox BreakableBox<TBox>(Vector2 position, BoxPiece debrisPrefab = null) where TBox : DestroyBox
    {
        GameObject go = Inactive(typeof(TBox).Name);
        go.layer = GroundLayer;
        go.transform.position = position;
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.64f, 0.64f);
        SpriteRenderer sprite = Child("Sprite", go.transform).AddComponent<SpriteRenderer>();
        PMSetting setting = FrictionSetting(go);
        BoxTimeLog timeLog = go.AddComponent<BoxTimeLog>();
        TBox box = go.AddComponent<TBox>();
        box.spriteRenderer = sprite;
        box.rigidbody2D = body;
        box.animator = go.AddComponent<Animator>();
        Set(box, "_pMSetting", setting);
        Set(box, "_timeLog", timeLog);
        Set(box, "_smallBlockPrefab", debrisPrefab);
        go.SetActive(true);
        return box;
    }

    /// <summary>
    /// A prologue checkpoint: a 1 × 2 trigger with its animator, spawning the given prisoner; the
    /// last one plays its end animation on its own animator.
    /// </summary>
    public static LogPoint LogPointAt(Vector2 position, Prisoner_Prologue prisonerPrefab, bool first, bool last)
    {
        GameObject go = Inactive(last ? "LastLogPoint" : "LogPoint");
        go.transform.position = position;
        BoxCollider2D trigger = go.AddComponent<BoxCollider2D>();
        trigger.size = new Vector2(1, 2);
        trigger.isTrigger = true;
        Animator animator = go.AddComponent<Animator>();
        LogPoint point = go.AddComponent<LogPoint>();
        Set(point, "_isFirstLogPoint", first);
        Set(point, "_isLastLogPoint", last);
        Set(point, "_prisonerPrefab", prisonerPrefab);
        if (last) Set(point, "_endPrologueAnimator", animator);
        go.SetActive(true);
        return point;
    }

    #endregion
}
