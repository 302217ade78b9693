using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hub pad that shows one level of a chapter door: its picture, lock and pass marks, extra target
/// and intro. Hiding turns off the pad's panel only, so this object stays findable.
/// </summary>
public class DisplayPad : MonoBehaviour
{
    private static DisplayPad instance;

    [Header("组件配置")]
    [SerializeField]
    private GameObject _pad;
    [SerializeField]
    private Image _levelImage;
    [SerializeField]
    private Image _lockMark;
    [SerializeField]
    private Image _passMark;
    [SerializeField]
    private Image _extraImage;
    [SerializeField]
    private Text _introText;

    /// <summary>
    /// Lazy lookup, because LevelDoor hides the pad from its own Awake.
    /// </summary>
    public static DisplayPad GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<DisplayPad>();
        }

        return instance;
    }

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        instance = this;
    }

    public void Show(List<Sprite> displaySprites, List<Sprite> doneExtraSprites, List<Sprite> notDoneExtraSprites,
        List<LevelInformation> levelInfos, int index)
    {
        LevelInformation levelInfo = levelInfos[index];

        _pad.SetActive(true);
        _levelImage.sprite = displaySprites[index];
        _lockMark.enabled = !levelInfo.Get_isUnlock();
        _passMark.enabled = levelInfo.Get_hasPass();

        if (levelInfo.Get_doneExtra())
        {
            _extraImage.sprite = doneExtraSprites[index];
        }
        else
        {
            _extraImage.sprite = notDoneExtraSprites[index];
        }

        _introText.text = levelInfo.Get_levelIntro();
    }

    public void Hide()
    {
        _pad.SetActive(false);
    }
}
