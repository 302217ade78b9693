using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene singleton for the level in play: its information, music, death count and completion, and
/// the progress it saves to PlayerPrefs.
/// </summary>
public class LevelManager : MonoBehaviour
{
    private static LevelManager instance;

    private LevelInformation _levelInfo;

    private int _deathCount;

    private bool _isComplete = false;

    private event EventBase.EventDelegate _bgmEvent;

    /// <summary>
    /// Lazy lookup, so NarratorSystem can ask for the level name from its own Awake.
    /// </summary>
    public static LevelManager GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<LevelManager>();
        }

        return instance;
    }

    public string Get_currentLevelName()
    {
        return SceneManager.GetActiveScene().name;
    }

    public bool Get_isComplete()
    {
        return _isComplete;
    }

    /***********************************Unity API***********************************/
    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        InitInstance();
        InitEvent();
    }

    private void InitInstance()
    {
        instance = this;
    }

    private void InitEvent()
    {
        _bgmEvent += AudioSystem.GetInstance().Play;
    }

    private void Start()
    {
        _levelInfo = new LevelInformation(Get_currentLevelName());

        PlayBGM();
        GameSceneUI.GetInstance().ShowIntroText(_levelInfo.Get_levelName());

        _deathCount = 0;
        GameSceneUI.GetInstance().UpdateInfoUI(_deathCount);

        if (NarratorSystem.GetInstance())
        {
            NarratorSystem.GetInstance().StartSystem();
        }
    }

    /// <summary>
    /// The chapter is the part of the name before the dash, e.g. "S2" for "S2-1".
    /// </summary>
    private void PlayBGM()
    {
        switch (Get_currentLevelName().Split('-')[0])
        {
            case "S1":
                _bgmEvent(gameObject, EventBase.EventType.BGM_S1);
                break;

            case "S2":
                _bgmEvent(gameObject, EventBase.EventType.BGM_S2);
                break;

            case "S3":
                _bgmEvent(gameObject, EventBase.EventType.BGM_S3);
                break;

            default:
                _bgmEvent(gameObject, EventBase.EventType.BGM_MAIN_MENU);
                break;
        }
    }

    /// <summary>
    /// Counts broken boxes; a broken DestroyBox stays active with its colliders off.
    /// </summary>
    private int CountDestroyedBoxes()
    {
        int count = 0;
        DestroyBox[] boxes = FindObjectsOfType<DestroyBox>();
        for (int i = 0; i < boxes.Length; i++)
        {
            if (boxes[i].isDestroyed)
            {
                count++;
            }
        }

        return count;
    }

    private bool CheckExtraTarget()
    {
        switch (_levelInfo.Get_extraTargetType())
        {
            case LevelInformation.ExtraTargetType.CORPSE_LESS_THAN:
                return _deathCount < _levelInfo.Get_extraTarget();

            case LevelInformation.ExtraTargetType.DESTROY_BOX_MORE_THAN:
                return CountDestroyedBoxes() > _levelInfo.Get_extraTarget();

            default:
                return false;
        }
    }

    /*************************************Public*************************************/
    public void AddDeath()
    {
        _deathCount++;
        GameSceneUI.GetInstance().UpdateInfoUI(_deathCount);
    }

    public void CompleteLevel()
    {
        _isComplete = true;
        SaveData();
        DestroyIceBox.ClearAutoDestroyIceBox();
        TransitionScene.GetInstance().ReturnHome();
    }

    /// <summary>
    /// Writes only 1s, so a later worse run never takes back a pass or an extra target.
    /// </summary>
    public void SaveData()
    {
        string levelName = Get_currentLevelName();

        if (_deathCount <= _levelInfo.Get_targetCount())
        {
            PlayerPrefs.SetInt(levelName + "HasPass", 1);
        }

        // The last level has no next one.
        if (!string.IsNullOrEmpty(_levelInfo.Get_nextLevelName()))
        {
            PlayerPrefs.SetInt(_levelInfo.Get_nextLevelName() + "IsUnlock", 1);
        }

        if (CheckExtraTarget())
        {
            PlayerPrefs.SetInt(levelName + "FinishExtra", 1);
        }

        PlayerPrefs.Save();
    }
}
