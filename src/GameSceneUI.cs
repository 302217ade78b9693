/*
 * Drives the in-level HUD: a two-digit death counter drawn with digit sprites, the level name
 * text, and buttons that return to the main menu or reload the current level through
 * TransitionScene. The counter images are looked up by child path under EscapeInfo/Death_Count.
 * UpdateInfoUI re-runs that lookup if Awake has not run yet. A single instance is cached
 * statically for other scripts.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneUI : MonoBehaviour
{
    private static GameSceneUI instance;

    [Header("显示配置")]
    [SerializeField]
    private Sprite[] _numSprites;
    [SerializeField]
    private Text _lvlNameText;

    private bool _hasReset = false;

    private Image _deathA;
    private Image _deathB;

    /// <summary>
    /// Falls back to a scene search only when no instance has been cached yet or the cached one has
    /// been destroyed.
    /// </summary>
    public static GameSceneUI GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<GameSceneUI>();
        }

        return instance;
    }

    public bool Get_hasReset()
    {
        return _hasReset;
    }

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Expects children EscapeInfo/Death_Count/Death_A and Death_B, each with an Image; if either
    /// path is missing, Find returns null and the chained calls throw.
    /// </summary>
    private void Init()
    {
        instance = this;
        _hasReset = false;

        var escapeInfo = transform.Find("EscapeInfo");
        _deathA = escapeInfo.Find("Death_Count").Find("Death_A").GetComponent<Image>();
        _deathB = escapeInfo.Find("Death_Count").Find("Death_B").GetComponent<Image>();
    }

	// Update is called once per frame
	void Update ()
    {
	}

    public void Back_To_Level_Display()
    {
        TransitionScene.GetInstance().LoadScene("MainMenu", false);

        DestroyIceBox.ClearAutoDestroyIceBox();
    }

    /// <summary>
    /// _hasReset makes only the first call per scene load count, and a completed level cannot be
    /// restarted. Time scale is forced back to 1 before the reload, whatever it was set to.
    /// </summary>
    public void Restart_Game()
    {
        if (_hasReset || LevelManager.GetInstance().Get_isComplete())
            return;

        _hasReset = true;
        Time.timeScale = 1;

        string lvlName = LevelManager.GetInstance().Get_currentLevelName();

        DestroyIceBox.ClearAutoDestroyIceBox();

        TransitionScene.GetInstance().LoadScene(lvlName, false);
    }

    /// <summary>
    /// Only the last two digits are shown: Death_A takes the ones digit and Death_B the tens. For
    /// 47, A shows sprite 7 and B shows sprite 4. For 5, B is hidden. For 123, only 23 is shown.
    /// _numSprites must hold the ten digit sprites in order, 0 to 9.
    /// </summary>
    public void UpdateInfoUI(int deathCount)
    {
        if (!_deathA)
        {
            Init();
        }

        int count = deathCount % 100;
        _deathA.sprite = _numSprites[count % 10];
        if ( (count / 10) <= 0 )
        {
            _deathB.enabled = false;
        }
        else
        {
            _deathB.enabled = true;
            _deathB.sprite = _numSprites[count / 10];
        }
    }

    /// <summary>
    /// Makes every Image under Death_Count transparent while keeping it enabled, so UpdateInfoUI's
    /// enabled state for Death_B is left as it is; ShowUI sets alpha back to 1.
    /// </summary>
    public void HideUI()
    {
        var escapeInfo = transform.Find("EscapeInfo");
        var deathInfo = escapeInfo.Find("Death_Count");
        foreach(Transform child in deathInfo)
        {
            if (child.GetComponent<Image>())
            {
                Color c = child.GetComponent<Image>().color;
                c.a = 0;
                child.GetComponent<Image>().color = c;
            }
        }
    }

    public void ShowUI()
    {
        var escapeInfo = transform.Find("EscapeInfo");
        var deathInfo = escapeInfo.Find("Death_Count");
        foreach (Transform child in deathInfo)
        {
            if (child.GetComponent<Image>())
            {
                Color c = child.GetComponent<Image>().color;
                c.a = 1;
                child.GetComponent<Image>().color = c;
            }
        }
    }

    public void ShowIntroText(string lvlName)
    {
        _lvlNameText.text = lvlName;
    }
}
