/*
 * Runs an NPC who sleeps or draws until the player, standing in her trigger, presses down. She
 * then stands up, player control is turned off, and a notebook UI shows photo pages split into
 * partner, creature and collection parts. While she stands, arrow or WASD keys page through the
 * current part or switch parts, and Cancel hides the UI. The moves from STAND_UP, hiding and
 * SIT_DOWN happen only through OnStandUpAnimEnd, OnHideUIAnimEnd and OnSitDownAnimEnd. Nothing in
 * this class calls these, so the return to DRAW depends on an outside caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class Note : MonoBehaviour
{
    public enum GirlState
    {
        NONE,
        SLEEP,
        DRAW,
        STAND,
        STAND_UP,
        SIT_DOWN
    }

    public enum NotePart
    {
        PARTNER,
        CREATURE,
        COLLECTION
    }

    /// <summary>
    /// Set in Awake, so it holds the Note that woke last.
    /// </summary>
    public static Note instance;

    [Header("UI配置")]
    [SerializeField] private Button _partnerButtonL;
    [SerializeField] private Button _creatureButtonL;
    [SerializeField] private Button _collectionButtonL;
    [SerializeField] private Button _partnerButtonR;
    [SerializeField] private Button _creatureButtonR;
    [SerializeField] private Button _collectionButtonR;
    [SerializeField] private Image _photoImage;

    [Header("组件配置")]
    [SerializeField] private Animator _animator;

    private bool _loadReady = false;

    private Control_LvRoom _control;

    private NotePart _notePart;
    private int _notePage;
    /// <summary>
    /// Starts as NONE, so the first SwitchState in InitState always takes effect.
    /// </summary>
    private GirlState _girlState;
    /// <summary>
    /// True while a collider tagged Player is inside this object's trigger.
    /// </summary>
    private bool _inRange;

    [Header("初始化配置")]
    [SerializeField] private float _sleepProb = 0.5f;

    [Header("动画配置")]
    [SerializeField] private string _sleepAnimName = "Sleep";
    [SerializeField] private string _wakeUpAnimName = "Wake Up";
    [SerializeField] private string _drawAnimName = "Draw";
    [SerializeField] private string _standUpAnimName = "Stand Up";
    [SerializeField] private string _sitDownAnimName = "Sit Down";
    [SerializeField] private string _showUIAnimName = "Show UI";
    [SerializeField] private string _hideUIAnimName = "Hide UI";
   
    [Header("素材配置")]
    [SerializeField] private List<Sprite> _partnerPhotoList = new List<Sprite>();
    [SerializeField] private List<Sprite> _creaturePhotoList = new List<Sprite>();
    [SerializeField] private List<Sprite> _collectionPhotoList = new List<Sprite>();
    
    /// <summary>
    /// True while the notebook UI is hidden or being hidden; StandStateUpdate ignores input while
    /// it is set.
    /// </summary>
    private bool _hideUI = true;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        InitInstance();
        // Components are found before InitState runs, because entering SLEEP or DRAW calls
        // _control.
        InitComponent();
        InitState();
        InitButton();
    }

    private void InitInstance()
    {
        instance = this;
    }

    private void InitComponent()
    {
        _control = FindObjectOfType<Control_LvRoom>();
    }

    private void InitState()
    {
        float randomP = Random.Range(0f, 1f);
        GirlState nextState = GirlState.NONE;
        // Example: with a probability of 0.5, a roll of 0.3 starts asleep and a roll of 0.7 starts
        // drawing.
        if (randomP < _sleepProb)
        {
            nextState = GirlState.SLEEP;
        }
        else
        {
            nextState = GirlState.DRAW;
        }
        SwitchState(nextState);
    }

    private void InitButton()
    {

    }

    private void Update()
    {
        switch (_girlState)
        {
            case GirlState.SLEEP:
                SleepStateUpdate();
                break;
            case GirlState.DRAW:
                DrawStateUpdate();
                break;
            case GirlState.STAND:
                StandStateUpdate();
                break;
            case GirlState.STAND_UP:
                StandUpStateUpdate();
                break;
            case GirlState.SIT_DOWN:
                SitDownStateUpdate();
                break;
        }
    }

    private void SleepStateUpdate()
    {
        if (!_inRange)
            return;

        // Any negative vertical axis, such as pressing down, starts standing up, but only while
        // the player is in range.
        if (CrossPlatformInputManager.GetAxis("Vertical") < 0)
        {
            SwitchState(GirlState.STAND_UP);
        }
    }

    private void DrawStateUpdate()
    {
        if (!_inRange)
            return;

        if (CrossPlatformInputManager.GetAxis("Vertical") < 0)
        {
            SwitchState(GirlState.STAND_UP);
        }
    }

    private void StandStateUpdate()
    {
        if (_hideUI)
            return;

        // Cancel plays the hide clip. The state stays STAND until OnHideUIAnimEnd switches to
        // SIT_DOWN.
        if (CrossPlatformInputManager.GetButtonDown("Cancel"))
        {
            _animator.Play(_hideUIAnimName);
            _hideUI = true;
            return;
        }

        // Any mouse click reapplies the current tab's selection and navigation.
        if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
        {
            InitUISelect();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            int length = 0;
            switch (_notePart)
            {
                case NotePart.PARTNER:
                    length = _partnerPhotoList.Count;
                    break;
                case NotePart.CREATURE:
                    length = _creaturePhotoList.Count;
                    break;
                case NotePart.COLLECTION:
                    length = _collectionPhotoList.Count;
                    break;
            }
            // Paging stops at the last photo; e.g. with three partner photos, page 2 is the end.
            if(_notePage < length - 1)
            {
                ShowPhoto(_notePart, ++_notePage);
            }
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            if (_notePage > 0)
            {
                ShowPhoto(_notePart, --_notePage);
            }
        }

        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
        {
            // Parts follow enum order PARTNER, CREATURE, COLLECTION. Up moves one part back, down
            // moves one forward, and each switch opens page 0.
            if (_notePart != NotePart.PARTNER)
            {
                ShowPhoto(_notePart = (NotePart)((int)_notePart - 1), 0);
            }
        }
        
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
        {
            if (_notePart != NotePart.COLLECTION)
            {
                ShowPhoto(_notePart = (NotePart)((int)_notePart + 1), 0);
            }
        }
    }

    /// <summary>
    /// STAND_UP and SIT_DOWN wait for their animation-end handlers and do nothing per frame.
    /// </summary>
    private void StandUpStateUpdate()
    {

    }

    private void SitDownStateUpdate()
    {
 
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            _inRange = true;
        }
    }

    private void OnTriggerStay2D(Collider2D collider)
    {

    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            _inRange = false;
        }
    }

    private void SwitchState(GirlState girlState)
    {
        if (_girlState == girlState)
            return;

        // preState lets InitStandUpState choose the wake-up clip when leaving SLEEP.
        GirlState preState = _girlState;
        _girlState = girlState;
        switch (_girlState)
        {
            case GirlState.SLEEP:
                InitSleepState();
                break;
            case GirlState.DRAW:
                InitDrawState();
                break;
            case GirlState.STAND:
                InitStandState();
                break;
            case GirlState.STAND_UP:
                InitStandUpState(preState);
                break;
            case GirlState.SIT_DOWN:
                InitSitDownState();
                break;
        }
    }

    private void InitSleepState()
    {
        // Both idle states restart their clip on layer 0 from the beginning and give control back
        // to the player.
        _animator.Play(_sleepAnimName, 0, 0f);
        _control.ActiveControl();
    }

    private void InitDrawState()
    {
        _animator.Play(_drawAnimName, 0, 0f);
        _control.ActiveControl();
    }

    private void InitStandState()
    {
        InitUI();
        // The UI clip plays on layer 1, while the body clips use layer 0.
        _animator.Play(_showUIAnimName, 1, 0f);
        _hideUI = false;
        _control.DisactiveControl();
    }

    private void InitStandUpState(GirlState preState)
    {
        // The notebook reopens at partner page 0 every time she stands up.
        InitUI();
        if (preState == GirlState.SLEEP)
        {
            _animator.Play(_wakeUpAnimName, 0);
        }
        else
        {
            _animator.Play(_standUpAnimName, 0);
        }
        _control.DisactiveControl();
    }

    private void InitSitDownState()
    {
        _animator.Play(_sitDownAnimName, 0);
        _control.ActiveControl();
    }

    private void InitUI()
    {
        // Each photo list needs at least one sprite, because entering a part always shows index 0.
        ShowPhoto(NotePart.PARTNER, 0);
    }

    private void InitUISelect()
    {
        // Navigation is a struct, so the three values are built here and then assigned back to the
        // buttons.
        Navigation ln = new Navigation();
        Navigation rn = new Navigation();
        Navigation cn = new Navigation();

        ln.mode = Navigation.Mode.None;
        rn.mode = Navigation.Mode.None;
        cn.mode = Navigation.Mode.None;

        switch (_notePart)
        {
            case NotePart.PARTNER:
                // Selecting another tab first means that selecting the current tab is a change,
                // even if it was already selected.
                _creatureButtonL.Select();
                _partnerButtonL.Select();
                // The three visible tabs are chained into a loop: down steps through them and up
                // goes in reverse. For this part the loop is partnerL to creatureR to collectionR
                // and back to partnerL.
                ln.selectOnDown = _creatureButtonR;
                ln.selectOnUp = _collectionButtonR;
                rn.selectOnDown = _collectionButtonR;
                rn.selectOnUp = _partnerButtonL;
                cn.selectOnDown = _partnerButtonL;
                cn.selectOnUp = _creatureButtonR;
                _partnerButtonL.navigation = ln;
                _creatureButtonR.navigation = rn;
                _collectionButtonR.navigation = cn;
                break;
            case NotePart.CREATURE:
                _partnerButtonR.Select();
                _creatureButtonL.Select();
                ln.selectOnDown = _creatureButtonL;
                ln.selectOnUp = _collectionButtonR;
                rn.selectOnDown = _collectionButtonR;
                rn.selectOnUp = _partnerButtonL;
                cn.selectOnDown = _partnerButtonL;
                cn.selectOnUp = _creatureButtonL;
                _partnerButtonL.navigation = ln;
                _creatureButtonL.navigation = rn;
                _collectionButtonR.navigation = cn;
                break;
            case NotePart.COLLECTION:
                _creatureButtonR.Select();
                _collectionButtonL.Select();
                ln.selectOnDown = _creatureButtonL;
                ln.selectOnUp = _collectionButtonL;
                rn.selectOnDown = _collectionButtonL;
                rn.selectOnUp = _partnerButtonL;
                cn.selectOnDown = _partnerButtonL;
                cn.selectOnUp = _creatureButtonL;
                _partnerButtonL.navigation = ln;
                _creatureButtonL.navigation = rn;
                _collectionButtonL.navigation = cn;
                break;
        }
    }

    private void ShowPhoto(NotePart notePart, int index)
    {
        _notePart = notePart;
        _notePage = index;
        // All six tabs are hidden first, then this part's three are shown. Parts up to and
        // including the current one appear as left tabs, and later parts as right tabs.
        ResetBookMark();
        switch (_notePart)
        {
            case NotePart.PARTNER:
                _partnerButtonL.gameObject.SetActive(true);
                _creatureButtonR.gameObject.SetActive(true);
                _collectionButtonR.gameObject.SetActive(true);
                // index is not checked here; callers keep it within the list's range.
                _photoImage.sprite = _partnerPhotoList[index];
                break;
            case NotePart.CREATURE:
                _partnerButtonL.gameObject.SetActive(true);
                _creatureButtonL.gameObject.SetActive(true);
                _collectionButtonR.gameObject.SetActive(true);
                _photoImage.sprite = _creaturePhotoList[index];
                break;
            case NotePart.COLLECTION:
                _partnerButtonL.gameObject.SetActive(true);
                _creatureButtonL.gameObject.SetActive(true);
                _collectionButtonL.gameObject.SetActive(true);
                _photoImage.sprite = _collectionPhotoList[index];
                break;
        }

        // Selection and navigation are rebuilt after every page or part change.
        InitUISelect();
    }

    private void ResetBookMark()
    {
        _partnerButtonL.gameObject.SetActive(false);
        _partnerButtonR.gameObject.SetActive(false);
        _creatureButtonL.gameObject.SetActive(false);
        _creatureButtonR.gameObject.SetActive(false);
        _collectionButtonL.gameObject.SetActive(false);
        _collectionButtonR.gameObject.SetActive(false);
    }

    private void OnButtonSelect(GameObject button)
    {

    }

    public void OnButtonDown(int n)
    {

    }

    /// <summary>
    /// After standing up, she moves to STAND and the UI shows.
    /// </summary>
    private void OnStandUpAnimEnd()
    {
        SwitchState(GirlState.STAND);
    }

    private void OnSitDownAnimEnd()
    {
        SwitchState(GirlState.DRAW);
    }

    /// <summary>
    /// After the UI hides she sits down, and after sitting she returns to DRAW, never to SLEEP.
    /// </summary>
    private void OnHideUIAnimEnd()
    {
        SwitchState(GirlState.SIT_DOWN);
    }
}
