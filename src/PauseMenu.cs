/*
 * Pauses the game while the menu object is active and restores it on close. Init freezes time,
 * disables the Control components found in the scene and any TimeManager, and drops music to
 * _pauseVolume. It then wires selection and submit callbacks and loads saved settings from
 * PlayerPrefs into the sliders and toggles. Setting changes are saved at once and applied live,
 * but music stays at the pause level. CloseMenu later restores _musicVolume, timescale and the
 * disabled components, then hides the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FenleZa.CBT.Infrastructure;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.EventSystems;

public class PauseMenu : MonoBehaviour
{
    #region 组件配置
    [SerializeField] private Button _continueButton;
    [SerializeField] private Slider _musicSlider;
    [SerializeField] private Slider _sfxSlider;
    [SerializeField] private Toggle _muteToggle;
    [SerializeField] private Toggle _showPathToggle;
    [SerializeField] private Button _returnButton;
    [SerializeField] private Image _bgmMark;
    [SerializeField] private Image _sfxMark;
    [SerializeField] private Image _muteMark;
    [SerializeField] private Image _pathMark;
    [SerializeField] private Sprite _bgmNormal;
    [SerializeField] private Sprite _bgmSelect;
    [SerializeField] private Sprite _sfxNormal;
    [SerializeField] private Sprite _sfxSelect;
    [SerializeField] private Sprite _muteNormal;
    [SerializeField] private Sprite _muteSelect;
    [SerializeField] private Sprite _pathNormal;
    [SerializeField] private Sprite _pathSelect;
    #endregion

    private bool _mute = false;
    private bool _showPath = false;
    /// <summary>
    /// Music volume used the whole time the menu is open; ApplyData and InitVariable both set music
    /// to this value rather than to _musicVolume.
    /// </summary>
    [SerializeField][Range(0.0f, 1.0f)] private float _pauseVolume = 0.5f;
    private float _musicVolume = 1.0f;
    private float _sfxVolume = 1.0f;
    /// <summary>
    /// Filled by InitComponent with the Control components found at pause time; CloseMenu
    /// re-enables the same list.
    /// </summary>
    private List<Control> _controlsList = new List<Control>();

    #region 事件

    /// <summary>
    /// InitEvent subscribes AudioSystem's Play to each event, and each event is invoked with a null
    /// sender and an EventType naming the UI action.
    /// </summary>
    private event EventBase.EventDelegate _closeMenuEvent;
    private event EventBase.EventDelegate _uiMoveEvent;
    private event EventBase.EventDelegate _uiPressEvent;
    private event EventBase.EventDelegate _uiSlideEvent;

    private void InitEvent() {
        _closeMenuEvent += AudioSystem.GetInstance().Play;
        _uiMoveEvent += AudioSystem.GetInstance().Play;
        _uiPressEvent += AudioSystem.GetInstance().Play;
        _uiSlideEvent += AudioSystem.GetInstance().Play;
    }

    #endregion

    #region 初始化相关

    /// <summary>
    /// Awake runs once in the object's life, while CloseMenu only deactivates the object, so
    /// reopening the menu does not rerun Init by itself.
    /// </summary>
    protected void Awake() {
        Init();
    }

    public void Init() {
        InitComponent();
        InitVariable();
        InitEvent();
        UI_Init();
    }

    private void InitComponent() {
        _controlsList = new List<Control>(FindObjectsOfType<Control>());
    }

    private void InitVariable() {
        // Zero timescale halts scaled time; the Control components and TimeManager are also
        // disabled so that their Update calls stop.
        Time.timeScale = 0.0f;
        for(int i = 0; i < _controlsList.Count; i++) {
            _controlsList[i].enabled = false;
        }
        if(TimeManager.GetInstance()) {
            TimeManager.GetInstance().enabled = false;
        }
        // Only music drops to _pauseVolume; the current sfx level is read back so sound effects
        // keep their level.
        float sfx = AudioSystem.GetInstance().Get_sfxVolume();
        AudioSystem.GetInstance().SetVolume(_pauseVolume, sfx, _mute);
    }

    private void UI_Init() {
        EventTriggerListener.Get(_continueButton.gameObject).onSelect = MoveToButton;
        EventTriggerListener.Get(_continueButton.gameObject).onSubmit = PlayPressSFX;
        EventTriggerListener.Get(_musicSlider.gameObject).onSelect = MoveToButton;
        EventTriggerListener.Get(_musicSlider.gameObject).onMove = PlayMusicSliderSFX;
        EventTriggerListener.Get(_sfxSlider.gameObject).onSelect = MoveToButton;
        EventTriggerListener.Get(_sfxSlider.gameObject).onMove = PlaySFXSliderSFX;
        EventTriggerListener.Get(_muteToggle.gameObject).onSelect = MoveToButton;
        EventTriggerListener.Get(_muteToggle.gameObject).onSubmit = PlayPressSFX;
        EventTriggerListener.Get(_showPathToggle.gameObject).onSelect = MoveToButton;
        EventTriggerListener.Get(_showPathToggle.gameObject).onSubmit = PlayPressSFX;
        EventTriggerListener.Get(_returnButton.gameObject).onSelect = MoveToButton;
        EventTriggerListener.Get(_returnButton.gameObject).onSubmit = PlayPressSFX;

        LoadSettingData();
        UpdateUI();
        // Selecting the return button first turns the continue selection into a real change,
        // because selecting an object that is already selected raises no select event;
        // MoveToButton then runs and resets the marks.
        _returnButton.Select();
        _continueButton.Select();
    }
    #endregion

    protected void Update() {
        // Cancel plays the close sound, then resumes the game through ContinueButton, just as the
        // continue button does.
        if(CrossPlatformInputManager.GetButtonDown("Cancel")) {
            _closeMenuEvent.Invoke(null, EventBase.EventType.UI_CLOSE_MENU);

            ContinueButton();
        }

        // A mouse click can clear the EventSystem selection; reselecting the continue button keeps
        // keyboard and gamepad navigation working.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) 
            || Input.GetMouseButtonDown(2) || Input.GetMouseButtonDown(3) || Input.GetMouseButtonDown(4))
            _continueButton.Select();
    }

    /// <summary>
    /// Restores the saved music volume rather than _pauseVolume, sets timescale back to 1 and
    /// re-enables the components disabled in InitVariable.
    /// </summary>
    public void CloseMenu() {
        Time.timeScale = 1.0f;
        AudioSystem.GetInstance().SetVolume(_musicVolume, _sfxVolume, _mute);
        for (int i = 0; i < _controlsList.Count; i++) {
            _controlsList[i].enabled = true;
        }
        if(TimeManager.GetInstance()) {
            TimeManager.GetInstance().enabled = true;
        }
        gameObject.SetActive(false);
    }

    public void ReturnMainMenuButton() {
        // Closing first brings back timescale and controls before the main menu transition starts;
        // after that the auto-destroy ice boxes are cleared.
        CloseMenu();
        TransitionScene.GetInstance().LoadScene("MainMenu", false);
        DestroyIceBox.ClearAutoDestroyIceBox();
    }

    public void ContinueButton() {
        GameManager.GetInstance().Resume();
        CloseMenu();
    }

    private void LoadSettingData() {
        // A missing key is written with the current field default and saved, so later sessions
        // find a value.
        if (PlayerPrefs.HasKey("MusicVolume")) {
            _musicVolume = PlayerPrefs.GetFloat("MusicVolume");
        }
        else {
            PlayerPrefs.SetFloat("MusicVolume", _musicVolume);
            PlayerPrefs.Save();
        }
        if (PlayerPrefs.HasKey("SFXVolume")) {
            _sfxVolume = PlayerPrefs.GetFloat("SFXVolume");
        }
        else {
            PlayerPrefs.SetFloat("SFXVolume", _sfxVolume);
            PlayerPrefs.Save();
        }
        if (PlayerPrefs.HasKey("Mute")) {
            // Booleans are stored as ints: any nonzero value reads as true, and a missing key is
            // written as 0.
            if(PlayerPrefs.GetInt("Mute") == 0) {
                _mute = false;
            }
            else {
                _mute = true;
            }
        }
        else {
            PlayerPrefs.SetInt("Mute", 0);
            PlayerPrefs.Save();
        }
        if (PlayerPrefs.HasKey("ShowPath")) {
            if (PlayerPrefs.GetInt("ShowPath") == 0) {
                _showPath = false;
            }
            else {
                _showPath = true;
            }
        }
        else {
            PlayerPrefs.SetInt("ShowPath", 0);
            PlayerPrefs.Save();
        }
        ApplyData();
    }

    /// <summary>
    /// Each slider and toggle handler copies its control's value into its field, saves it right
    /// away and reapplies the settings.
    /// </summary>
    public void SetMusicVolume() {
        _musicVolume = _musicSlider.value;
        PlayerPrefs.SetFloat("MusicVolume", _musicVolume);
        PlayerPrefs.Save();
        ApplyData();
    }

    public void SetSFXVolume() {
        _sfxVolume = _sfxSlider.value;
        PlayerPrefs.SetFloat("SFXVolume", _sfxVolume);
        PlayerPrefs.Save();
        ApplyData();
    }

    public void SetMute() {
        _mute = _muteToggle.isOn;
        if (_mute) {
            PlayerPrefs.SetInt("Mute", 1);
        }
        else {
            PlayerPrefs.SetInt("Mute", 0);
        }
        PlayerPrefs.Save();
        ApplyData();
    }

    public void SetShowPath() {
        _showPath = _showPathToggle.isOn;
        if (_showPath) {
            PlayerPrefs.SetInt("ShowPath", 1);
        }
        else {
            PlayerPrefs.SetInt("ShowPath", 0);
        }
        PlayerPrefs.Save();
        ApplyData();
    }

    public void UpdateUI() {
        UpdateMusicVolume();
        UpdateSFXVolume();
        UpdateMute();
        UpdateShowPath();
    }
    public void UpdateMusicVolume() {
        _musicSlider.value = _musicVolume;
    }

    public void UpdateSFXVolume() {
        _sfxSlider.value = _sfxVolume;
    }

    public void UpdateMute() {
        _muteToggle.isOn = _mute;
    }

    public void UpdateShowPath() {
        _showPathToggle.isOn = _showPath;
    }

    private void ApplyData() {
        // Music stays at _pauseVolume while paused, even after the music slider moves; the new
        // value takes effect in CloseMenu. The path setting goes straight to Prisoner.
        AudioSystem.GetInstance().SetVolume(_pauseVolume, _sfxVolume, _mute);
        Prisoner.IsShowMovingPath = _showPath;
    }

    /// <summary>
    /// Resets all four marks to their normal sprites, then highlights the one whose GameObject name
    /// matches. The continue and return buttons match no name, so all marks stay normal.
    /// </summary>
    private void MoveToButton(GameObject button) {
        _uiMoveEvent.Invoke(null, EventBase.EventType.UI_MOVE);
        _bgmMark.sprite = _bgmNormal;
        _sfxMark.sprite = _sfxNormal;
        _muteMark.sprite = _muteNormal;
        _pathMark.sprite = _pathNormal;
        if (button.name == "BGM_Slider") {
            _bgmMark.sprite = _bgmSelect;
        }
        else if (button.name == "SFX_Slider") {
            _sfxMark.sprite = _sfxSelect;
        }
        else if (button.name == "Mute_Toggle") {
            _muteMark.sprite = _muteSelect;
        }
        else if (button.name == "Path_Toggle") {
            _pathMark.sprite = _pathSelect;
        }

    }

    private void PlayPressSFX(GameObject button) {
        _uiPressEvent.Invoke(null, EventBase.EventType.UI_PRESS);
    }

    /// <summary>
    /// Both sliders share the UI_SLIDER sound.
    /// </summary>
    private void PlayMusicSliderSFX(GameObject button) {
        _uiSlideEvent.Invoke(null, EventBase.EventType.UI_SLIDER);
    }

    private void PlaySFXSliderSFX(GameObject button) {
        _uiSlideEvent.Invoke(null, EventBase.EventType.UI_SLIDER);
    }

}
