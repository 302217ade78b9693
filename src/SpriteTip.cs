/*
 * Shows a hint sprite that fades in while the player is inside this object's 2D trigger and fades
 * out after a delay once they leave, keeping it at the Prisoner's position plus _tipOffset. Update
 * dispatches on _tipState each frame, and SwitchState is the only way the state changes: it resets
 * _timer and runs that state's entry method. Awake enters IDLE, which makes the sprite
 * transparent, and registers HideSprite with EscapeDoor when one exists.
 */
using UnityEngine;

public class SpriteTip : MonoBehaviour
{
    [Header("提示属性配置")]
    [Tooltip("提示图片")]
    [SerializeField] protected Sprite _spriteTip;
    [Tooltip("开始消失的延迟")]
    [SerializeField] protected float _hideDelay = 1.0f;
    [Tooltip("渐入所需的时间")]
    [SerializeField] protected float _showTime = 1.0f;
    [Tooltip("渐出所需的时间")]
    [SerializeField] protected float _hideTime = 1.0f;
    [Tooltip("提示图片的位置偏移")]
    [SerializeField] protected Vector3 _tipOffset;

    [Header("Component配置")]
    [SerializeField] protected SpriteRenderer _spriteTipSR;
    [SerializeField] protected Prisoner _prisoner;

    /// <summary>
    /// Starting at NONE lets InitState's switch to IDLE pass SwitchState's same-state check, so
    /// InitIdleState runs.
    /// </summary>
    protected TipState _tipState = TipState.NONE;
    protected float _timer;

    protected enum TipState
    {
        NONE, IDLE, SHOWING, HIDING
    }

    protected void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        InitState();
        InitEvent();
    }

    protected void InitEvent()
    {
        if (EscapeDoor.GetInstance())
        {
            EscapeDoor.GetInstance().AddEvent(HideSprite);
        }
    }

    protected void InitState()
    {
        SwitchState(TipState.IDLE);
    }

    protected void Update()
    {
        switch (_tipState)
        {
            case TipState.NONE:
                NoneStateUpdate();
                break;
            case TipState.IDLE:
                IdleStateUpdate();
                break;
            case TipState.SHOWING:
                ShowingStateUpdate();
                break;
            case TipState.HIDING:
                HidingStateUpdate();
                break;
        }
    }

    protected void NoneStateUpdate()
    {

    }

    protected void IdleStateUpdate()
    {

    }

    protected void ShowingStateUpdate()
    {
        AdjustTipPosition();

        if (_spriteTipSR.color.a < 1)
        {
            // Alpha rises by deltaTime/_showTime per frame; with _showTime 1 at 60 fps each frame
            // adds about 0.0167, reaching 1 after about a second, and SetSRColorAlpha clamps any
            // overshoot.
            SetSRColorAlpha(_spriteTipSR.color.a + 1 / _showTime * Time.deltaTime);
        }
    }

    public void HideSprite()
    {
        // The state is left as it is, so if the tip is SHOWING the fade-in starts again on the
        // next frame.
        SetSRColorAlpha(0);
    }

    protected void HidingStateUpdate()
    {
        AdjustTipPosition();

        // _timer starts at 0 on entering HIDING, so the fade waits _hideDelay seconds; with
        // _hideDelay 1 and _hideTime 1 the tip is gone about 2 seconds after the player leaves,
        // then returns to IDLE.
        if (_timer < _hideDelay)
        {
            _timer += Time.deltaTime;
        }
        else if (_spriteTipSR.color.a > 0)
        {
            SetSRColorAlpha(_spriteTipSR.color.a - 1 / _hideTime * Time.deltaTime);
        }
        else 
        {
            SwitchState(TipState.IDLE);
        }
    }


    protected void SwitchState(TipState tipState)
    {
        // Re-entering the current state is ignored, so _timer is not reset and the entry method
        // does not run again.
        if (_tipState == tipState)
        {
            return;
        }

        _tipState = tipState;
        _timer = 0;

        switch (_tipState)
        {
            case TipState.NONE:
                InitNoneState();
                break;
            case TipState.IDLE:
                InitIdleState();
                break;
            case TipState.SHOWING:
                InitShowingState();
                break;
            case TipState.HIDING:
                InitHidingState();
                break;
        }
    }

    protected void InitNoneState()
    {

    }

    protected void InitIdleState()
    {
        // Entering IDLE always leaves the sprite fully transparent.
        if (!_spriteTipSR.color.a.Equals(0))
        {
            SetSRColorAlpha(0);
        }
    }

    protected virtual void InitShowingState()
    {
        if (_spriteTipSR.sprite != _spriteTip)
        {
            _spriteTipSR.sprite = _spriteTip;
        }
    }

    protected virtual void InitHidingState()
    {

    }


    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // The Prisoner is looked up the first time the player enters if none was assigned;
            // AdjustTipPosition does nothing without it.
            if (!_prisoner)
            {
                _prisoner = FindObjectOfType<Prisoner>();
            }

            SwitchState(TipState.SHOWING);
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // Re-entering during HIDING switches back to SHOWING, and the fade-in continues from
            // the current alpha.
            SwitchState(TipState.HIDING);
        }
    }


    /// <summary>
    /// An alpha outside 0..1 is clamped to that range, and an unchanged value skips the color
    /// write.
    /// </summary>
    protected void SetSRColorAlpha(float a)
    {
        a = Mathf.Clamp01(a);
        if (_spriteTipSR && !_spriteTipSR.color.a.Equals(a))
        {
            Color tempColor = _spriteTipSR.color;
            tempColor.a = a;
            _spriteTipSR.color = tempColor;
        }
    }

    protected virtual void AdjustTipPosition()
    {
        if (!_prisoner)
        {
            return;
        }

        // Runs every frame in SHOWING and HIDING, so the tip follows the Prisoner while it is
        // visible.
        if (!_spriteTipSR.transform.position.Equals(_prisoner.transform.position + _tipOffset))
        {
            _spriteTipSR.transform.position = _prisoner.transform.position + _tipOffset;
        }
    }
}
