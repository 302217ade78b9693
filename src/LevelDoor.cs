/*
 * Level-select door for the level room. While the player stands in its trigger, Submit opens a
 * chooser that pauses time, freezes the prisoner and shows level images on DisplayPad. Left and
 * right step through the levels, and a second Submit on an unlocked level enters it. Level data
 * are built once in Awake, one LevelInformation per display sprite, named like S1-3. Subclasses
 * set _chapterNum in InitVariable and may replace EnterGame or LoadScene to play an entrance
 * before loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class LevelDoor : MonoBehaviour
{
    /// <summary>
    /// Holds chapter * 100 + level of the highest unlocked level seen by any door, e.g. chapter 2
    /// level 3 gives 203; LoadLevelInfomation only raises it.
    /// </summary>
    public static int _MAX_UNLOCK_LEVEL = 0; //最大解锁关卡

    [Header("其他配置")] [SerializeField] protected GameObject _tipObject;

    protected bool _useThisDoor; //使用此门
    protected bool _showChoose; //是否展示关卡选择
    protected int _curDisplay; //当前显示关卡
    protected Control_LvRoom _control;
    private bool _hasEnterGame;

    [Header("关卡展示")] [SerializeField] protected List<Sprite> _displaySprite = new List<Sprite>(); //背景关卡图片

    [Header("额外条件")] [SerializeField] protected List<Sprite> _doneExtraSpriteList = new List<Sprite>();
    [SerializeField] protected List<Sprite> _notDoneExtraSpriteList = new List<Sprite>();

    protected int _chapterNum = 1;
    protected List<LevelInformation> _levelInfoList = new List<LevelInformation>(); //通过文本文件读取的关卡信息

    /***********************↑属性↑*******************************/

    protected void Awake()
    {
        Init();
    }

    protected void Init()
    {
        InitComponent();
        // InitVariable runs before InitLevelInfo so a subclass's _chapterNum is set when level
        // names are built, and InitComponent runs first because HideChoose below needs _control.
        InitVariable();
        InitLevelInfo();

        UseDoor(false);
        HideChoose(); //默认不显示
    }

    protected virtual void InitComponent()
    {
        _control = FindObjectOfType<Control_LvRoom>();
    }

    protected virtual void InitVariable()
    {
    }

    protected void InitLevelInfo()
    {
        LoadLevelInfomation();
    }

    protected virtual void Update()
    {
        InputUpdate();
    }

    //输入更新
    protected virtual void InputUpdate()
    {
        // ShowChoose sets timeScale to 0, but Update still runs, so the chooser keeps responding
        // to input.
        if (!_useThisDoor || _hasEnterGame) return;

        bool isEsc = CrossPlatformInputManager.GetButtonDown("Cancel");
        bool isRight = Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D);
        bool isLeft = Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A);

        if (CrossPlatformInputManager.GetButtonDown("Submit"))
        {
            if (!_showChoose)
            {
                ShowChoose();
            }
            else
            {
                //选中关卡尚未解锁，无法进入
                if (!_levelInfoList[_curDisplay].Get_isUnlock())
                {
                    return;
                }

                // _hasEnterGame is set here as well, so further input is ignored even for subclass
                // EnterGame overrides that lack the base guard.
                HideChoose();
                EnterGame();
                _hasEnterGame = true;
            }
        }

        // Cancel closes the chooser but keeps the door in use, so Submit can reopen it.
        if (isEsc && _showChoose)
        {
            HideChoose();
        }

        if (_showChoose)
        {
            if (isRight)
            {
                _curDisplay++;

                // Selection is clamped to the ends of the list rather than wrapping; with 5
                // levels, Right at index 4 stays at 4.
                if (_curDisplay >= _levelInfoList.Count)
                    _curDisplay = _levelInfoList.Count - 1;
                DisplaySprite();
            }
            else if (isLeft)
            {
                _curDisplay--;

                if (_curDisplay < 0)
                    _curDisplay = 0;
                DisplaySprite();
            }
        }
    }

    protected void OnTriggerEnter2D(Collider2D collider2D)
    {
        if (!_useThisDoor && collider2D.gameObject.CompareTag("Player"))
        {
            UseDoor(true);
            // Pausing stays off while the player is at the door and is turned back on in
            // OnTriggerExit2D.
            _control.canPause = false;
        }
    }

    protected void OnTriggerStay2D(Collider2D collider2D)
    {
        // Repeats the enter check on every physics step of overlap; the !_useThisDoor guard makes
        // it do nothing once the door is in use.
        if (!_useThisDoor && collider2D.gameObject.CompareTag("Player"))
        {
            UseDoor(true);
            _control.canPause = false;
        }
    }

    protected void OnTriggerExit2D(Collider2D collider2D)
    {
        if (_useThisDoor && collider2D.gameObject.CompareTag("Player"))
        {
            HideChoose();
            UseDoor(false);
            _control.canPause = true;
        }
    }

    protected void ShowChoose()
    {
        Time.timeScale = 0;

        // Scans from the end to preselect the highest unlocked level; if none is unlocked,
        // _curDisplay keeps its previous value.
        for (int i = _levelInfoList.Count - 1; i >= 0; i--)
        {
            if (_levelInfoList[i].Get_isUnlock())
            {
                _curDisplay = i;
                break;
            }
        }

        DisplaySprite();

        _showChoose = true;
        _control.DisactiveControl();
        Prisoner_LvRoom.instance.rigidbody2D.velocity = Vector2.zero;
        // Switching the animator off freezes the prisoner's pose while the chooser is open.
        Prisoner_LvRoom.instance.animator.enabled = false;
    }

    protected void HideChoose()
    {
        Time.timeScale = 1;
        DisplayPad.GetInstance().Hide();

        _showChoose = false;
        _control.ActiveControl();
        _control.Reset();

        if (Prisoner_LvRoom.instance)
        {
            Prisoner_LvRoom.instance.animator.enabled = true;
        }
    }

    protected void DisplaySprite()
    {
        DisplayPad.GetInstance().Show(_displaySprite, _doneExtraSpriteList, _notDoneExtraSpriteList, _levelInfoList,
            _curDisplay);
    }

    protected void UseDoor(bool use)
    {
        _useThisDoor = use;
        _tipObject.SetActive(use);
    }

    protected virtual void EnterGame()
    {
        if (_hasEnterGame) return;

        Time.timeScale = 1;
        Prisoner_LvRoom.instance.enabled = false;

        LoadScene();
        _hasEnterGame = true;
    }

    //场景加载
    protected virtual void LoadScene()
    {
        // Index 2 in chapter 1 loads S1-3; _curDisplay is zero-based while level numbers start at
        // 1.
        string loadSceneName = "S" + _chapterNum + "-" + (_curDisplay + 1);
        TransitionScene.GetInstance().LoadScene(loadSceneName, false);
    }

    /// <summary>
    /// 读取关卡信息
    /// </summary>
    protected void LoadLevelInfomation()
    {
        string levelStr = "S" + _chapterNum + "-";
        int maxLevel = 0;

        // The number of display sprites sets how many levels the door offers.
        for (int i = 0; i < _displaySprite.Count; i++)
        {
            var curLevelStr = levelStr + (i + 1);

            _levelInfoList.Add(new LevelInformation(curLevelStr));

            if (_levelInfoList[_levelInfoList.Count - 1].Get_isUnlock())
            {
                // Overwritten on every unlocked level, so it ends as the code of the last unlocked
                // one; levels 1 and 2 unlocked in chapter 2 give 202.
                maxLevel = _chapterNum * 100 + i + 1;
            }
        }

        if (maxLevel > _MAX_UNLOCK_LEVEL)
        {
            _MAX_UNLOCK_LEVEL = maxLevel;
        }
    }
}
