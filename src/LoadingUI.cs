/*
 * Runs the loading screen as a small state machine: NONE, then SHOWING, then READY_ENTER, then
 * ENTER. Each state plays an Animator state when entered. Showing also picks a random photo from
 * three lists and lights the matching notebook bookmarks. The move to READY_ENTER needs both the
 * show animation to have ended and the load to be reported ready; these can happen in either
 * order, so both OnLoadReady and the animation-end event try the move. In READY_ENTER any key
 * press moves on to ENTER.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour
{
    public enum LoadingUIState
    {
        NONE,
        SHOWING,
        READY_ENTER,
        ENTER
    }

    public enum NotePart
    {
        PARTNER,
        CREATURE,
        COLLECTION
    }

    public static LoadingUI instance;

    [Header("动画配置")]
    [SerializeField]
    private string _showAnimName = "ShowIntro";
    [SerializeField]
    private string _readyEnterAnimName = "ReadyEnter";
    [SerializeField]
    private string _enterAnimName = "Enter";
    [Header("UI配置")]
    [SerializeField]
    private Image _background;
    [SerializeField]
    private Image _partnerBookmarkL;
    [SerializeField]
    private Image _creatureBookmarkL;
    [SerializeField]
    private Image _collectionBookmarkL;
    [SerializeField]
    private Image _partnerBookmarkR;
    [SerializeField]
    private Image _creatureBookmarkR;
    [SerializeField]
    private Image _collectionBookmarkR;
    [SerializeField]
    private Image _photoImage;
    [Header("素材配置")]
    [SerializeField]
    private List<Sprite> _partnerPhotoList = new List<Sprite>();
    [SerializeField]
    private List<Sprite> _creaturePhotoList = new List<Sprite>();
    [SerializeField]
    private List<Sprite> _collectionPhotoList = new List<Sprite>();
    [SerializeField]
    private Sprite _normalPartnerBookmark;
    [SerializeField]
    private Sprite _selectPartnerBookmark;
    [SerializeField]
    private Sprite _normalCreatureBookmark;
    [SerializeField]
    private Sprite _selectCreatureBookmark;
    [SerializeField]
    private Sprite _normalCollectionBookmark;
    [SerializeField]
    private Sprite _selectCollectionBookmark;

    /// <summary>
    /// Set by OnLoadReady and never cleared here; OnShowIntroAnimEnd reads it.
    /// </summary>
    private bool _loadReady = false;

    private Animator _animator;

    private LoadingUIState _loadingState;

    private NotePart _notePart;

    /***********************************Unity API***********************************/
    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        InitInstance();
        InitVariable();
    }

    private void InitInstance()
    {
        instance = this;
    }

    private void InitVariable()
    {
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Only READY_ENTER does per-frame work, which is polling input.
    /// </summary>
    private void Update()
    {
        switch(_loadingState)
        {
            case LoadingUIState.NONE:
                break;

            case LoadingUIState.SHOWING:
                break;

            case LoadingUIState.READY_ENTER:
                ReadyEnterUpdate();
                break;

            case LoadingUIState.ENTER:
                break;

            default:
                break;
        }
    }

    private void ReadyEnterUpdate()
    {
        if (Input.anyKeyDown)
        {
            SwitchState(LoadingUIState.ENTER);
        }
    }

    /// <summary>
    /// Asking for the current state again does nothing, so a repeated ShowLoadingUI does not
    /// restart the animation or pick a new photo.
    /// </summary>
    private void SwitchState(LoadingUIState state)
    {
        if (state == _loadingState)
        {
            return;
        }

        _loadingState = state;
        switch (_loadingState)
        {
            case LoadingUIState.NONE:
                break;

            case LoadingUIState.SHOWING:
                InitShowing();
                break;

            case LoadingUIState.READY_ENTER:
                InitReadyEnter();
                break;

            case LoadingUIState.ENTER:
                InitEnter();
                break;

            default:
                break;
        }
    }

    private void InitShowing()
    {
        _animator.Play(_showAnimName);
        SelectToShow();
    }

    private void InitReadyEnter()
    {
        _animator.Play(_readyEnterAnimName);
    }

    private void InitEnter()
    {
        _animator.Play(_enterAnimName);
    }

    public void ShowLoadingUI()
    {
        SwitchState(LoadingUIState.SHOWING);
    }

    private void ShowEnterTip()
    {
        // Only advances from SHOWING, so whichever of the two callers comes second has no effect.
        if (_loadingState == LoadingUIState.SHOWING)
        {
            SwitchState(LoadingUIState.READY_ENTER);
        }
    }

    private void EnterNextScene()
    {
        TransitionScene.GetInstance().EnterNextScene();
    }

    /// <summary>
    /// Index 0 of each list is never picked. One slot per list is subtracted and each branch adds
    /// an offset back. With 3 photos in each list, selectLength is 6 and Random.Range returns 0 to
    /// 5. Values 0 and 1 give partner 1 and 2, values 2 and 3 give creature 1 and 2, and values 4
    /// and 5 give collection 1 and 2.
    /// </summary>
    private void SelectToShow()
    {
        int selectLength = _partnerPhotoList.Count + _creaturePhotoList.Count + _collectionPhotoList.Count;
        selectLength -= 3;
        int randomSelected = Random.Range(0, selectLength);

        if (randomSelected < _partnerPhotoList.Count - 1)
        {
            ShowPhoto(NotePart.PARTNER, randomSelected + 1);
        }
        else if (randomSelected < _partnerPhotoList.Count + _creaturePhotoList.Count - 2)
        {
            ShowPhoto(NotePart.CREATURE, randomSelected - _partnerPhotoList.Count + 2);
        }
        else
        {
            ShowPhoto(NotePart.COLLECTION, randomSelected - _partnerPhotoList.Count - _creaturePhotoList.Count + 3);
        }
    }

    /// <summary>
    /// The left side shows the tabs up to and including the chosen part, with the chosen tab using
    /// its selected sprite. The right side shows the tabs after it, so PARTNER shows creature and
    /// collection on the right, and COLLECTION shows all three on the left.
    /// </summary>
    private void ShowPhoto(NotePart notePart, int index)
    {
        _notePart = notePart;
        ResetBookMark();
        switch (_notePart)
        {
            case NotePart.PARTNER:
                _partnerBookmarkL.enabled = true;
                _partnerBookmarkL.sprite = _selectPartnerBookmark;
                _creatureBookmarkR.enabled = true;
                _collectionBookmarkR.enabled = true;
                _photoImage.sprite = _partnerPhotoList[index];
                break;

            case NotePart.CREATURE:
                _partnerBookmarkL.enabled = true;
                _creatureBookmarkL.enabled = true;
                _creatureBookmarkL.sprite = _selectCreatureBookmark;
                _collectionBookmarkR.enabled = true;
                _photoImage.sprite = _creaturePhotoList[index];
                break;

            case NotePart.COLLECTION:
                _partnerBookmarkL.enabled = true;
                _creatureBookmarkL.enabled = true;
                _collectionBookmarkL.enabled = true;
                _collectionBookmarkL.sprite = _selectCollectionBookmark;
                _photoImage.sprite = _collectionPhotoList[index];
                break;
        }
    }

    /// <summary>
    /// Hides all six bookmarks and restores the normal sprites, so no earlier selection stays
    /// visible.
    /// </summary>
    private void ResetBookMark()
    {
        _partnerBookmarkL.sprite = _normalPartnerBookmark;
        _creatureBookmarkL.sprite = _normalCreatureBookmark;
        _collectionBookmarkL.sprite = _normalCollectionBookmark;

        _partnerBookmarkL.enabled = false;
        _creatureBookmarkL.enabled = false;
        _collectionBookmarkL.enabled = false;
        _partnerBookmarkR.enabled = false;
        _creatureBookmarkR.enabled = false;
        _collectionBookmarkR.enabled = false;
    }

    /*************************************Public*************************************/
    public void OnLoadReady()
    {
        _loadReady = true;

        // Covers loading that finishes after the show animation: if layer 0 is still in the show
        // state and has played to its end, the enter tip is shown at once. Otherwise the
        // animation-end event handles it.
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_showAnimName))
        {
            if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                ShowEnterTip();
            }
        }
    }

    /*************************************Call by Animation Event*************************************/
    private void OnShowIntroAnimEnd()
    {
        // Covers loading that finished before the animation ended; without a ready load, the
        // screen stays in SHOWING until OnLoadReady is called.
        if (_loadReady)
        {
            ShowEnterTip();
        }
    }
}
